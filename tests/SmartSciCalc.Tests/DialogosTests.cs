/*
 * Drives the dialogs that the menu opens, History, Catalog, Edit, View and About, plus the timer,
 * sleep, beep and alert functions. Each dialog is handled inside Calc.Dialogos. Its callback gets
 * the open form, picks a row or sets text through the form's private fields, and presses Done by
 * calling the handler. The dialog texts that come back let a case look for error boxes.
 */
using System.Windows.Forms;
using Xunit;

namespace SmartSciCalc.Tests
{
	public class DialogosTests
	{
		/// <summary>
		/// Focuses the row whose first column is texto and presses Done.
		/// </summary>
		static void Elegir(Form d, string lista, string texto)
		{
			ListView l = (ListView)Calc.Campo(d, lista);
			foreach ( ListViewItem i in l.Items )
				if ( i.Text == texto )
					i.Focused = true;
			Calc.Invocar(d, "menuItem1_Click");
		}

		[Fact]
		public void HistoryRunsAPastOperationAgain()
		{
			FormCalc f = Calc.Nueva();
			Calc.Numero(f, "1");
			Calc.Numero(f, "2");
			Calc.Funcion(f, "Op", "+");
			Calc.Numero(f, "4");
			// Picking the + line runs + again: 1+2 left 3, and with 4 pushed this gives 7. It also
			// sets the function label to +.
			Calc.Dialogos(f, () => Calc.Menu(f, "menuItem4_Click"), d => Elegir(d, "listViewLog", "+"));
			Assert.Equal("7", Calc.Cima(f));
			Assert.Equal("+", f.calcEntry.LabelFunction.Text);
			// Picking an entry line pushes that entry again, still as an EntradaDouble.
			Calc.Dialogos(f, () => Calc.Menu(f, "menuItem4_Click"), d => Elegir(d, "listViewLog", "4"));
			Assert.IsType<EntradaDouble>(f.GetReg(0));
			Assert.Equal("4", Calc.Cima(f));
			Calc.Funcion(f, "Stack", "Drop");
			Calc.Funcion(f, "Stack", "Drop");
			Calc.Numero(f, "9");
			// With only 9 on the stack, + cannot run. The Stack empty box is caught and closed,
			// and 9 stays as the only entry.
			var cajas = Calc.Dialogos(f, () => Calc.Menu(f, "menuItem4_Click"), d => { if ( d is BrowseLog ) Elegir(d, "listViewLog", "+"); else d.Close(); });
			Assert.Contains(cajas, c => c.Contains("Stack empty"));
			Assert.Equal(1, f.SizeStack());
			Assert.Equal("9", Calc.Cima(f));
		}

		[Fact]
		public void CatalogChoosesTheFunctionThatEnterApplies()
		{
			FormCalc f = Calc.Nueva();
			Calc.Numero(f, "16");
			// The catalog only chooses the current function. Enter then applies it, and sqrt 16 =
			// 4.
			Calc.Dialogos(f, () => Calc.Menu(f, "menuItem3_Click"), d => Elegir(d, "listViewCatalogo", "Sqrt"));
			Assert.Equal("Sqrt", f.calcEntry.LabelFunction.Text);
			Calc.Tecla(f, Keys.Enter);
			Assert.Equal("4", Calc.Cima(f));
		}

		[Fact]
		public void EditPutsTheChangedEntryBackAndShowLeavesTheStack()
		{
			FormCalc f = Calc.Nueva();
			Calc.Linea(f, "{1,2}");
			// Edit shows the top entry as text. New text plus Done replaces the top with the
			// parsed {1,2,3}.
			Calc.Dialogos(f, () => Calc.Menu(f, "menuItemEdit_Click"), d =>
			{
				Assert.Equal("{1,2}", ((TextBox)Calc.Campo(d, "textBoxEdit")).Text);
				((TextBox)Calc.Campo(d, "textBoxEdit")).Text = "{1,2,3}";
				Calc.Invocar(d, "menuItem1_Click");
			});
			Assert.Equal("{1,2,3}", Calc.Cima(f));
			// With no callback the guard closes Edit, and the entry stays as it was.
			Calc.Dialogos(f, () => Calc.Menu(f, "menuItemEdit_Click"));
			Assert.Equal("{1,2,3}", Calc.Cima(f));
			Calc.Dialogos(f, () => Calc.Menu(f, "menuItemEdit_Click"), d =>
			{
				if ( !(d is Edit) ) { d.Close(); return; }
				((TextBox)Calc.Campo(d, "textBoxEdit")).Text = "(1+";
				Calc.Invocar(d, "menuItem1_Click");
			});
			Assert.Equal("{1,2,3}", Calc.Cima(f));
			// View opens exactly one dialog and removes nothing from the stack.
			var cajas = Calc.Dialogos(f, () => Calc.Menu(f, "menuItemView_Click"));
			Assert.Single(cajas);
			Assert.Equal(1, f.SizeStack());
			cajas = Calc.Dialogos(f, () => Calc.Menu(f, "menuAbout_Click"));
			Assert.Contains(cajas, c => c.Contains("Reverse polish notation"));
		}

		[Fact]
		public void TimerRunsItsCodeUntilDisabledAndKeepsOneTimer()
		{
			FormCalc f = Calc.Nueva();
			// The code drops the top and pushes 7, and 20 is the interval, so the code must have
			// run within the 300 ms wait.
			Calc.Linea(f, "« DROP 7 »");
			Calc.Numero(f, "20");
			Calc.Funcion(f, "Func", "Timer");
			EntradaTimer t = (EntradaTimer)f.GetReg(0);
			Esperar(300);
			Assert.Equal("7", Calc.Cima(f));
			// The first inner Timer is kept to check that enabling again stops it, so only one
			// timer ticks.
			object primero = Calc.Campo(t, "timer");
			f.pushStack(t);
			Calc.Numero(f, "1");
			Calc.Funcion(f, "Stack", "Swap");
			// After Swap the flag 1 is below and the timer on top, the same order the later
			// ENABLED calls build directly.
			Calc.Funcion(f, "Object", "Enabled");
			Assert.False(((Timer)primero).Enabled);
			Calc.Numero(f, "0");
			f.pushStack(t);
			f.EvalFunction("ENABLED");
			Calc.Numero(f, "500");
			f.pushStack(t);
			// Setting the interval while disabled must open no dialog, and the next enable uses
			// the new 500 ms.
			var cajas = Calc.Dialogos(f, () => f.EvalFunction("INTERVAL"));
			Assert.Empty(cajas);
			Calc.Numero(f, "1");
			f.pushStack(t);
			f.EvalFunction("ENABLED");
			Assert.Equal(500, ((Timer)Calc.Campo(t, "timer")).Interval);
			Calc.Numero(f, "0");
			f.pushStack(t);
			f.EvalFunction("ENABLED");
			// Once disabled, the stack size must not change while messages are pumped for 100 ms.
			int n = f.SizeStack();
			Esperar(100);
			Assert.Equal(n, f.SizeStack());
		}

		/// <summary>
		/// Waits ms milliseconds while processing window messages every 10 ms, so timers and
		/// dialogs can act during the wait.
		/// </summary>
		static void Esperar(int ms)
		{
			System.DateTime fin = System.DateTime.Now.AddMilliseconds(ms);
			while ( System.DateTime.Now < fin )
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
		}

		[Fact]
		public void SleepAlertAndWhatVersionPathAndGetTypeName()
		{
			FormCalc f = Calc.Nueva();
			Calc.Numero(f, "200");
			System.DateTime antes = System.DateTime.Now;
			Calc.Funcion(f, "Func", "Sleep");
			// Sleep 200 is checked with 10 ms of slack.
			Assert.True((System.DateTime.Now - antes).TotalMilliseconds >= 190);
			Calc.Funcion(f, "Func", "Beep");
			Calc.Linea(f, "\"hi there\"");
			// Alert shows the string in a box. The guard closes the box, and its text is returned.
			var cajas = Calc.Dialogos(f, () => f.EvalFunction("Alert"));
			Assert.Contains(cajas, c => c.Contains("hi there"));
			Calc.Funcion(f, "Func", "Version");
			Assert.Contains("version", Calc.Cima(f));
			f.EvalFunction("Path");
			// ToUserString gives the path without the quotes that an EntradaString shows.
			Assert.Equal(FormCalc.GetPath(), f.GetReg(0).ToUserString());
			Calc.Funcion(f, "More/Memory", "GetType");
			// GetType names the class of the top entry, here the path string, as a quoted string.
			Assert.Equal("\"EntradaString\"", Calc.Cima(f));
		}
	}
}
