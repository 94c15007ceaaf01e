/*
 * Checks the stack commands, undo and redo through the menu handlers, StackNth, the stack-empty
 * message, and how the stack viewer takes and returns keyboard focus.
 */
using Xunit;

namespace SmartSciCalc.Tests
{
	public class PilaTests
	{
		[Fact]
		public void StackFunctionsUndoAndRedo()
		{
			FormCalc f = Calc.Nueva();
			Calc.Numero(f, "1");
			Calc.Numero(f, "2");
			// Trace: 1 2 Swap leaves 1 on top. Dup then + gives 2 over 2. Undo restores 3 entries,
			// Redo gives 2 again, and two Undos go back to 2 under 1. Depth then pushes 2.
			Calc.Funcion(f, "Stack", "Swap");
			Assert.Equal("1", Calc.Cima(f));
			Calc.Funcion(f, "Stack", "Dup");
			Calc.Funcion(f, "Op", "+");
			Assert.Equal("2", Calc.Cima(f));
			Calc.Funcion(f, "Stack", "Undo");
			Assert.Equal(3, f.SizeStack());
			Calc.Menu(f, "menuItemRedo_Click");
			Assert.Equal(2, f.SizeStack());
			Assert.Equal("2", Calc.Cima(f));
			Calc.Menu(f, "menuItemUndo_Click");
			Calc.Menu(f, "menuItemUndo_Click");
			Assert.Equal(2, f.SizeStack());
			Assert.Equal("1", Calc.Cima(f));
			Calc.Funcion(f, "Stack", "Depth");
			Assert.Equal("2", Calc.Cima(f));
		}

		[Fact]
		public void StackNthCountsFromTheEntryBelowTheIndex()
		{
			FormCalc f = Calc.Nueva();
			Calc.Numero(f, "10");
			Calc.Numero(f, "20");
			Calc.Numero(f, "30");
			Calc.Numero(f, "1");
			// The index 1 is popped first, and then it counts down from 30, so it copies 20. The
			// original 20 keeps no label.
			Calc.Funcion(f, "Stack", "StackNth");
			Assert.Equal("20", Calc.Cima(f));
			Assert.Null(f.GetReg(2).label);
		}

		[Fact]
		public void SwapOfOneEntryShowsStackEmpty()
		{
			FormCalc f = Calc.Nueva();
			Calc.Numero(f, "4");
			// Swap with one entry shows Stack empty and leaves the 4 alone.
			var cajas = Calc.Dialogos(f, () => Calc.Funcion(f, "Stack", "Swap"));
			Assert.Contains(cajas, c => c.Contains("Stack empty"));
			Assert.Equal(1, f.SizeStack());
			Assert.Equal("4", Calc.Cima(f));
		}

		[Fact]
		public void ViewStackTakesTheArrowsUntilEscape()
		{
			FormCalc f = Calc.Nueva();
			Calc.Numero(f, "1");
			Calc.Menu(f, "menuItemViewStack_Click");
			// The viewer takes focus and Up scrolls offsetY above 0. Escape (char 27) gives focus
			// back to the entry and resets the scroll.
			Assert.Same(f.stackView, f.focusControl);
			f.stackView._OnKeyDown(new System.Windows.Forms.KeyEventArgs(System.Windows.Forms.Keys.Up));
			Assert.True(f.stackView.offsetY > 0);
			f.stackView.OnKeyPress(f, f, new System.Windows.Forms.KeyPressEventArgs((char)27));
			Assert.Same(f.calcEntry, f.focusControl);
			Assert.Equal(0, f.stackView.offsetY);
		}
	}
}
