/*
 * Provides a custom-painted number entry box. Digit keys handled in OnKeyDown are inserted into
 * Text at cursorPos, and OnPaint draws the text right-aligned from the bottom-right corner,
 * wrapping upward. bBorrar marks the shown value as replaceable: focus and Set raise it, and the
 * next non-arrow key empties the text before inserting. Up and Down move focus among the sibling
 * controls, which are all cast to ICalcControl. A KeyPress with character code 27 deletes the
 * character before the cursor.
 */
namespace SmartSciCalc
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	
    public class CalcNumberBox : Control, ICalcControl {
		/// <summary>
		/// When true, the next key in OnKeyDown other than an arrow empties the text first, so a
		/// value shown by Set or on focus is typed over rather than edited.
		/// </summary>
		public bool bBorrar;

		/// <summary>
		/// Row height in pixels, used by OnPaint both for text rows and for the height of the
		/// cursor line.
		/// </summary>
		public const int SIZECHARY = 12;
		public Font font;
		/// <summary>
		/// Insertion point as a character index into Text, kept between 0 and Text.Length by the
		/// arrow keys; the cursor is drawn after character cursorPos-1.
		/// </summary>
		public int cursorPos;
		public static Pen blackPen = new Pen(Color.Black);
		public Brush brushTexto = new SolidBrush(Color.Red);

		public CalcNumberBox() {
			bBorrar = false;
			font = new Font("Nina", 9, FontStyle.Regular);
			cursorPos = this.Text.Length;
			this.GotFocus += new EventHandler(this.CalcNumberBox_GotFocus);
			this.LostFocus += new EventHandler(this.CalcNumberBox_LostFocus);
            this.KeyPress += new KeyPressEventHandler(this.KeyHandler);
        }

    public void SetBackground(int c) {
      BackColor = System.Drawing.Color.FromArgb(c);
    }
    public void SetColor(int c) {
      ForeColor = System.Drawing.Color.FromArgb(c);
      // OnPaint draws the text with brushTexto rather than ForeColor, so the brush is rebuilt to
      // follow the new color.
      brushTexto = new SolidBrush(ForeColor);
    }

    // The box paints with font, so the new font goes there too.
    public void SetFont(int size, int style) {
      Font = font = new System.Drawing.Font("Nina", size, (System.Drawing.FontStyle)style);
    }

    public void Show(int flag) {
      Visible = flag != 0;
    }

        void KeyHandler(object sender, KeyPressEventArgs e) {
			char key = (char)e.KeyChar;
            if (key == 27) {
                // At position 0 there is no character before the cursor, so the key is left
                // unhandled.
                if (this.cursorPos > 0) {
                    if (this.cursorPos == -1 || this.cursorPos > this.Text.Length)
                        this.cursorPos = this.Text.Length;
                    // Removes the character just before the cursor. For example, Text "123" with
                    // cursorPos 2 becomes "13", and the cursor moves to 1.
                    this.Text = this.Text.Substring(0, this.cursorPos - 1) +
                        ((this.cursorPos < this.Text.Length) ? this.Text.Substring(this.cursorPos) : "");
                    this.cursorPos--;
                    e.Handled = true;
                    this.Refresh();
                }
            }
        }

        public EntradaStack Get() {
            return new EntradaString(this.Text);
        }
        public void Set(EntradaStack s) {
            // bBorrar is raised so that typing after a value set by a script replaces it. The
            // cursor goes to the end of the new text.
            this.bBorrar = true; this.Text = s.ToUserString();
            this.cursorPos = this.Text.Length;
            this.Refresh();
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

        protected override void OnPaint(PaintEventArgs e) {
            Graphics g = e.Graphics;
            // Drawing starts 2 pixels inside the right edge, with the bottom row placed one row
            // height plus 2 pixels above the bottom.
            int x = Width - 2;
            int y = Height - SIZECHARY - 2;
            if (this.Focused)
                g.DrawRectangle(blackPen, ClientRectangle.Left, ClientRectangle.Top,
                    ClientRectangle.Width - 1, ClientRectangle.Height - 1);
            // Characters are drawn from last to first, moving left. When x would fall below 2 the
            // character goes to the row above, ending at the right edge.
            for (int i = Text.Length - 1; i >= 0; i--) {
                String c = this.Text.Substring(i, 1);
                Size tam = g.MeasureString(c, font).ToSize();
                // While focused, the cursor is drawn as a vertical line at the right edge of
                // character cursorPos-1, before x moves past it. With cursorPos 0 no line is
                // drawn.
                if (this.Focused && i == this.cursorPos - 1)
                    g.DrawLine(
                        blackPen,
                        x,
                        y,
                        x,
                        y + SIZECHARY);
                x -= tam.Width;
                if (x < 2) {
                    x = Width - 2 - tam.Width;
                    y -= SIZECHARY;
                }
                g.DrawString(c, font, brushTexto, x, y);
            }
            base.OnPaint (e);
        }

		/// <summary>
		/// Returns this control's index in Parent.Controls, or -1 if it is not found; a Parent is
		/// required.
		/// </summary>
		int IdxControl() {
			for (int i = 0; i < this.Parent.Controls.Count; i++) {
				if (this.Parent.Controls[i] == this) return i;
			}
			return -1;
		}

        /// <summary>
        /// Steps forward through the siblings, wrapping to the first, until one accepts focus
        /// through SetFocus. Each visited sibling is cast to ICalcControl, so a sibling of another
        /// type makes the cast throw. This box itself accepts focus, so the loop ends no later than
        /// one full turn.
        /// </summary>
        public void NextControl() {
            int i = IdxControl();
            do {
                i++;
                if (i >= this.Parent.Controls.Count)
                    i = 0;
            } while (!((ICalcControl)this.Parent.Controls[i]).SetFocus());
        }

        /// <summary>
        /// Same walk as NextControl, but backward, wrapping from the first control to the last.
        /// </summary>
        public void PrevControl() {
            int i = IdxControl();
            do {
                i--;
                if (i < 0)
                    i = this.Parent.Controls.Count - 1;
            } while (!((ICalcControl)this.Parent.Controls[i]).SetFocus());
        }

        /** Con todo el asco de teclado que tenemos estamos obligados a captar KeyDown debido a los cursores.
         * 	Ayudaría tener un formato preciso de los códigos de las teclas, ir a MSDN y usar constantes en vez
         * 	de los códigos con los que estoy jugando.
         */ 

        protected override void OnKeyDown(KeyEventArgs arg) {
			char c = '\0';
			// The base handler runs first, so KeyDown subscribers see the key before the editing
			// below.
			base.OnKeyDown (arg);
            switch (arg.KeyData) {
				case Keys.Left:
					// Left and Right move the cursor one step, clamped to the range 0 to
					// Text.Length.
					cursorPos = System.Math.Max(0, cursorPos = cursorPos - 1);
					this.Refresh();
					break;
				case Keys.Right:
					cursorPos = System.Math.Min(this.Text.Length, cursorPos = cursorPos + 1);
					this.Refresh();
					break;
                case Keys.Up:
					PrevControl();
					break;
                case Keys.Down:
					NextControl();
					break;
				default:
					// Any other key wipes replaceable text, including a key that then inserts
					// nothing.
					if (bBorrar) {
						this.cursorPos = 0;
						this.Text = "";
					}
					// Top-row digit keys map to '0' through '9' by their offset from Keys.D0.
					// KeyData includes modifiers, so a digit pressed with Shift held does not
					// match.
					if ((int)arg.KeyData >= (int)Keys.D0 && (int)arg.KeyData <= (int)Keys.D9)
						c = (char)((int)arg.KeyData - (int)Keys.D0 + (int)'0');
					// F8 inserts a decimal point while the text has none. Once a point is present,
					// it instead toggles a leading '-' and moves the cursor by one so it stays
					// beside the same character.
					if (arg.KeyData == Keys.F8) {
						bool bPoint = false;
						for (int i = 0; i < this.Text.Length; i++) {
							if (this.Text[i] == '.') bPoint = true;
						}
						if (bPoint) {
							if (Text.Length > 0 && Text[0] == '-') {
								Text = Text.Substring(1);
								cursorPos = System.Math.Max(0, cursorPos - 1);
							} else {
								Text = "-" + Text;
								cursorPos++;
							}
							Refresh();
						} else c = '.';
					}
					// c stays '\0' when no digit or point was chosen, so nothing is inserted.
					if (c > '\0') {
						string s = "" + c;
						this.Text = this.Text.Insert(cursorPos, s);
						cursorPos++;
						this.Refresh();
					}
					break;
			}
			// Cleared after every key, so only the first key after focus or Set can wipe the text;
			// an arrow key clears it without wiping, which switches to editing.
			bBorrar = false;
		}

        public bool SetFocus() {
            this.Focus(); return true;
        }

        // The arrows are the box's own keys, not the form's focus moves.
        protected override bool IsInputKey(Keys keyData) {
            return keyData == Keys.Left || keyData == Keys.Right || keyData == Keys.Up || keyData == Keys.Down || base.IsInputKey(keyData);
        }

		protected void CalcNumberBox_GotFocus(object sender, System.EventArgs e) {
			// Gaining focus makes the current text replaceable and repaints to show the border and
			// cursor.
			bBorrar = true;
			Refresh();
		}
		
		protected void CalcNumberBox_LostFocus(object sender, System.EventArgs e) {
			// The border and cursor are drawn only while focused, so a repaint removes them.
			Refresh();
		}

    }

}
