/*
 * Adapts a text box to ICalcControl. The value and the label both map to Text, so each
 * Get/GetLabel and Set/SetLabel pair behaves the same, and values are shown as their user strings.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SmartSciCalc {
    public class CalcTextBox : TextBox, ICalcControl {
			public EntradaStack Get() {
				return new EntradaString(Text);
			}

			public void Set(EntradaStack s) {
				this.Text = s.ToUserString();
			}

      public EntradaStack GetLabel() {
        return Get();
      }

      public void SetLabel(EntradaStack s) {
        Set(s);
      }

			public void SetStyle(string s) {
			}

			public string GetStyle() {
				return "";
			}

      /// <summary>
      /// Returning true lets CalcNumberBox's up and down navigation stop on this box.
      /// </summary>
      public bool SetFocus() {
        Focus(); return true;
      }

      public void SetBackground(int c) {
        BackColor = System.Drawing.Color.FromArgb(c);
      }

      public void SetColor(int c) {
        ForeColor = System.Drawing.Color.FromArgb(c);
      }

      public void SetFont(int size, int style) {
        Font = new System.Drawing.Font("Nina", size, (System.Drawing.FontStyle)style);
      }

      public void Show(int flag) {
        Visible = flag != 0;
      }

    }
}
