/*
 * Builds a dialog from a calculator program, then checks its controls, its menu and its focus as
 * driven from the stack. Crear parses and evaluates Programa, then pops the UIForm that the
 * program leaves. Leer pushes the form and a quoted control name, then runs Matrix/Get to read
 * that control's value back as text. Tests set control state directly through controlesPorNombre
 * and compare it with what the calculator reads. The last test drives a CalcNumberBox alone by
 * invoking its key and paint handlers.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace SmartSciCalc.Tests
{
	public class FormularioTests
	{
		/// <summary>
		/// Each control takes a quoted name, x, y, width, height and the form, followed by a type
		/// word. SETCAPTION, BACKGROUND and SETFONT take their values first and the form last. The
		/// menu action runs 1 SWAP ENDDIALOG, which the modal test sees as 1 left on the stack.
		/// </summary>
		const string Programa = "« FORM -> F 'T1' 5 5 150 20 F TEXTBOX 'C1' 5 30 150 20 F CHECKBOX 'L1' 5 55 150 20 F LABEL "
			+ "'B1' 5 80 150 45 F LISTBOX 'K1' 5 130 150 20 F COMBOBOX 'N1' 5 155 60 30 F NUMBERBOX "
			+ "\"Check me\" 'C1' F SETCAPTION \"one\" \"two\" \"three\" 3 ->ARRAY 'B1' F SETCAPTION \"red\" \"green\" 2 ->ARRAY 'K1' F SETCAPTION "
			+ "-16711936 'L1' F BACKGROUND 12 1 'T1' F SETFONT \"Go\" « 1 SWAP ENDDIALOG » F CREATEMENU SETACTION F »";

		static UIForm Crear(FormCalc f)
		{
			Assert.True(Calc.Linea(f, Programa));
			Calc.Funcion(f, "Alg", "Eval");
			return (UIForm)f.popStack();
		}

		static string Leer(FormCalc f, UIForm u, string nombre)
		{
			// Get expects the form below the quoted name, so the form is pushed first.
			f.pushStack(u);
			Calc.Linea(f, "'" + nombre + "'");
			Calc.Funcion(f, "Matrix", "Get");
			return f.popStack().ToString();
		}

		[Fact]
		public void AFormMadeByAProgramReadsBackWhatWasTypedOrChosen()
		{
			FormCalc f = Calc.Nueva();
			UIForm u = Crear(f);
			((TextBox)u.controlesPorNombre["T1"]).Text = "hello";
			((CheckBox)u.controlesPorNombre["C1"]).Checked = true;
			((ListView)u.controlesPorNombre["B1"]).Items[2].Selected = true;
			((ComboBox)u.controlesPorNombre["K1"]).SelectedIndex = 1;
			// Values come back by kind. A text box gives a quoted string and a checked box gives
			// 1. A list gives the zero-based index of its selected row, 2 for three, and a combo
			// gives its selected index.
			Assert.Equal("\"hello\"", Leer(f, u, "T1"));
			Assert.Equal("1", Leer(f, u, "C1"));
			Assert.Equal("2", Leer(f, u, "B1"));
			Assert.Equal("1", Leer(f, u, "K1"));
			Assert.Equal("Check me", ((Control)u.controlesPorNombre["C1"]).Text);
			Assert.Equal(Color.Lime.ToArgb(), ((Control)u.controlesPorNombre["L1"]).BackColor.ToArgb());
			Assert.Equal(12, (int)((Control)u.controlesPorNombre["T1"]).Font.Size);
			Calc.Numero(f, "5");
			Calc.Linea(f, "\"X\"");
			f.pushStack(u);
			// STO and RCL accept the form as their target, so the 5 stored as X into it comes back
			// as 5.
			f.EvalFunction("STO");
			Calc.Linea(f, "\"X\"");
			f.pushStack(u);
			f.EvalFunction("RCL");
			Assert.Equal("5", Calc.Cima(f));
		}

		[Fact]
		public void ModalOpensUntilEndDialogAndOpensAgain()
		{
			FormCalc f = Calc.Nueva();
			UIForm u = Crear(f);
			for ( int vez = 0; vez < 2; vez++ )
			{
				f.pushStack(u);
				// Each MODAL call blocks until the callback clicks the first menu item. The action
				// leaves 1, and the second pass shows that the form reopens after ENDDIALOG.
				Calc.Dialogos(f, () => f.EvalFunction("MODAL"), d => ((MenuItem)u.uiMenu.menu.MenuItems[0]).PerformClick());
				Assert.Equal("1", Calc.Cima(f));
			}
			Calc.Linea(f, "\"OK\"");
			f.pushStack(u.uiMenu);
			// The menu words take the menu object last. SETACTIONTEXT renames item 0, SETPOPUP
			// adds a More submenu, and ADDITEM puts Item into that submenu.
			f.EvalFunction("SETACTIONTEXT");
			Calc.Linea(f, "\"More\"");
			Calc.Linea(f, "« »");
			f.pushStack(u.uiMenu);
			f.EvalFunction("SETPOPUP");
			Calc.Linea(f, "\"Item\"");
			Calc.Linea(f, "« »");
			f.pushStack(u.uiMenu);
			f.EvalFunction("ADDITEM");
			Assert.Equal("OK", u.uiMenu.menu.MenuItems[0].Text);
			Assert.Equal("Item", u.uiMenu.menu.MenuItems[1].MenuItems[0].Text);
		}

		[Fact]
		public void ShowFocusAndVisibility()
		{
			FormCalc f = Calc.Nueva();
			UIForm u = Crear(f);
			f.pushStack(u);
			f.EvalFunction("SHOW");
			Assert.True(u.formulario.Visible);
			Calc.Linea(f, "'C1'");
			Assert.Null(f.GetReg(0).label);
			f.pushStack(u);
			// SETFOCUS takes the name and the form without any message box, which leaves the stack
			// empty. GETFOCUS then pushes one value.
			var cajas = Calc.Dialogos(f, () => f.EvalFunction("SETFOCUS"));
			Assert.Empty(cajas);
			Assert.Equal(0, f.SizeStack());
			f.pushStack(u);
			f.EvalFunction("GETFOCUS");
			Assert.Equal(1, f.SizeStack());
			Calc.Numero(f, "0");
			Calc.Linea(f, "'T1'");
			f.pushStack(u);
			// A 0 with the name T1 makes SHOWCONTROL hide that control.
			f.EvalFunction("SHOWCONTROL");
			Assert.False(((Control)u.controlesPorNombre["T1"]).Visible);
			CalcNumberBox n = (CalcNumberBox)u.controlesPorNombre["N1"];
			n.Focus();
			// 0x100 is WM_KEYDOWN. A Left key sent through PreProcessMessage is not taken there,
			// and focus stays in the number box.
			Message m = Message.Create(n.Handle, 0x100, (System.IntPtr)Keys.Left, System.IntPtr.Zero);
			Assert.False(n.PreProcessMessage(ref m));
			Assert.True(n.Focused);
			u.formulario.Close();
		}

		[Fact]
		public void NumberBoxKeepsItsCursorInItsTextAndDrawsInside()
		{
			CalcNumberBox n = new CalcNumberBox();
			n.Set(new EntradaString("-1.5"));
			// From -1.5, four Left presses put the cursor at the start. F8 there flips the sign
			// and drops the minus, then 2 is inserted, giving 21.5.
			foreach ( Keys k in new Keys[] { Keys.Left, Keys.Left, Keys.Left, Keys.Left, Keys.F8, Keys.D2 } )
				Calc.Invocar(n, "OnKeyDown", new KeyEventArgs(k));
			Assert.Equal("21.5", n.Text);
			n.Size = new Size(40, 40);
			n.Set(new EntradaString("123456789012"));
			// Set places the cursor after the last of the 12 characters.
			Assert.Equal(12, n.cursorPos);
			Bitmap b = new Bitmap(80, 40);
			Graphics g = Graphics.FromImage(b);
			g.Clear(Color.White);
			Calc.Invocar(n, "OnPaint", new PaintEventArgs(g, new Rectangle(0, 0, 80, 40)));
			// The bitmap is twice the box's width, and every pixel to the right of the box must
			// stay white. So painting a long text stays within the box.
			for ( int x = n.Width; x < b.Width; x++ )
				for ( int y = 0; y < b.Height; y++ )
					Assert.Equal(Color.White.ToArgb(), b.GetPixel(x, y).ToArgb());
		}
	}
}
