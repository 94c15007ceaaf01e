/*
 * Adapts a combo box to ICalcControl: its value is the selected index as a number, and its label
 * is the whole item list as an EntradaArray of strings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SmartSciCalc {
    public class CalcComboBox : ComboBox, ICalcControl {
			public EntradaStack Get() {
        // SelectedIndex is -1 when nothing is selected, so that is what Get returns then.
        return new EntradaDouble(SelectedIndex);
			}

			public void Set(EntradaStack s) {
				int i = (int)s.ToDouble();
				// The value is truncated toward zero, so 2.7 selects the third item. Indices
				// outside the list, including negatives, are ignored and leave the selection as it
				// was.
				if (i >= 0 && i < Items.Count) SelectedIndex = i;
			}

			public EntradaStack GetLabel() {
				EntradaArray a = new EntradaArray();
				foreach (String s in Items) {
					a.Add(new EntradaString(s));
				}
				return a;
			}

			public void SetLabel(EntradaStack s) {
				// A value that is not an EntradaArray makes the cast throw. Otherwise every item
				// is replaced by the user string of each element, in order.
				EntradaArray a = (EntradaArray)s;
				Items.Clear();
				foreach (EntradaStack stack in a) {
					Items.Add(stack.ToUserString());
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
