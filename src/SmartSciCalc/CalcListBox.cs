/*
 * Adapts a ListView shown in List view to ICalcControl. The value is the position of the selected
 * item, and the label is the item texts as an EntradaArray.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SmartSciCalc {
  public class CalcListBox : ListView, ICalcControl {

    public CalcListBox() {
      View = System.Windows.Forms.View.List;
    }
    /// <summary>
    /// Returns the index of the first selected item, or -1 when none is selected.
    /// </summary>
    public EntradaStack Get() {
      int i = 0;
      foreach (ListViewItem o in Items) {
        if (o.Selected) {
          return new EntradaDouble(i);
        }
        i++;
      }
      return new EntradaDouble(-1);
    }

    /// <summary>
    /// i is counted down once per item, so only the item at position i stays selected and every
    /// other item is cleared. For example, 2 selects the third item, while a negative or too-large
    /// value clears all of them.
    /// </summary>
    public void Set(EntradaStack s) {
      int i = (int)s.ToDouble();
      foreach (ListViewItem o in Items) {
        o.Selected = (i == 0);
        i--;
      }
    }

    public EntradaStack GetLabel() {
      EntradaArray a = new EntradaArray();
      foreach (ListViewItem o in Items) {
        a.Add(new EntradaString(o.Text));
      }
      return a;
    }

    public void SetLabel(EntradaStack s) {
      // Replaces every item with the user strings of the array's elements, read by position
      // through Count and GetAt.
      EntradaArray a = (EntradaArray)s;
      Items.Clear();
      for (int i = 0; i < a.Count(); i++) {
        Items.Add(new ListViewItem(a.GetAt(i).ToUserString()));
      }
    }

    public void SetStyle(string s) {
    }

    public string GetStyle() {
      return "";
    }

    public bool SetFocus() {
      Focus(); return true;
    }

    public void SetBackground(int c) {
      BackColor = System.Drawing.Color.FromArgb(c);
    }

    public void SetColor(int c) {
      ForeColor = System.Drawing.Color.FromArgb(c);
    }

        public void Show(int flag) {
            Visible = flag != 0;
        }

        public void SetFont(int size, int style) {
            this.Font = new System.Drawing.Font("Nina", size, (System.Drawing.FontStyle)style);
        }

    }

}
