/*
 * Wraps a check box as an ICalcControl, so scripts read and write its checked state as a number
 * and its caption as a string. Style calls do nothing, and colors, font and visibility map onto
 * the control's own properties.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SmartSciCalc {
  public class CalcCheckBox : CheckBox, ICalcControl {
			public EntradaStack Get() {
        // A checked box reads as 1 and an unchecked box as 0.
        return new EntradaDouble(Checked ? 1 : 0);
			}
			
			public void Set(EntradaStack s) {
        // Any nonzero value checks the box and zero unchecks it, so 0.5 and -3 both check it.
        Checked = (s.ToDouble() != 0 ? 1 : 0) != 0;
			}
			
			public EntradaStack GetLabel() {
				return new EntradaString(this.Text);
			}

			public void SetLabel(EntradaStack s) {
				this.Text = s.ToUserString();
			}

			public void SetStyle(string s){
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
