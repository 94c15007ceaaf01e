/*
 * Adapts a label to ICalcControl. The value and the label are both the displayed text, so Get and
 * GetLabel, and Set and SetLabel, behave the same.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SmartSciCalc {
    public class CalcLabel : Label, ICalcControl {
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
      /// Returns false because a label takes no focus, which makes CalcNumberBox's up and down
      /// navigation pass over it.
      /// </summary>
      public bool SetFocus() {
        return false;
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
