/*
 * Drives the calculator's entry line through simulated keys and typed numbers, and checks what
 * ends up on the stack. It covers numeric entry and division, the F8 and Escape keys, the
 * stack-empty message, and letter mode with its multi-tap cycle and timers. It also covers the
 * parsing of quoted expressions, programs, strings, lists, vectors, complex literals and hex
 * literals. Each test starts from a fresh FormCalc made by Calc.Nueva. CalcEntry.lastMultiKey is
 * static, though, and Tocar rewrites it. Tocar closes each tap group by backdating that field and
 * running the refresh by hand, so no test waits for a real pause.
 */
using System.Windows.Forms;
using Xunit;

namespace SmartSciCalc.Tests
{
	public class EntradaTests
	{
		[Fact]
		public void NumbersAreTypedPushedAndDivided()
		{
			FormCalc f = Calc.Nueva();
			Calc.Numero(f, "12");
			Calc.Numero(f, "3");
			// Division takes the entry below the top as the dividend: 12 then 3 gives 4, and the
			// label records the operation as 12/3.
			Calc.Funcion(f, "Op", "/");
			Assert.Equal("4", Calc.Cima(f));
			Assert.Equal("12/3", f.GetReg(0).label);
		}

		[Fact]
		public void F8TypesThePointThenChangesTheSign()
		{
			FormCalc f = Calc.Nueva();
			// The keys 1, F8, 5, F8, Enter must give -1.5. The first F8 in the middle of a number
			// types the point, and the second flips the sign.
			foreach ( Keys k in new Keys[] { Keys.D1, Keys.F8, Keys.D5, Keys.F8, Keys.Enter } )
				Calc.Tecla(f, k);
			Assert.Equal(-1.5, f.GetReg(0).ToDouble());
		}

		[Fact]
		public void EscapeDeletesATypedCharacterOrDropsX()
		{
			FormCalc f = Calc.Nueva();
			Calc.Numero(f, "7");
			Calc.Tecla(f, Keys.D1);
			Calc.Tecla(f, Keys.D2);
			// The 7 is pushed, and 1 then 2 are typed into the entry. Escape deletes the 2, so
			// Enter pushes 1. A second Escape on an empty entry drops that 1 and leaves only the
			// 7.
			Calc.Escape(f);
			Calc.Tecla(f, Keys.Enter);
			Assert.Equal("1", Calc.Cima(f));
			Calc.Escape(f);
			Assert.Equal("7", Calc.Cima(f));
			Assert.Equal(1, f.SizeStack());
		}

		[Fact]
		public void TooFewArgumentsShowStackEmptyAndPutTheStackBack()
		{
			FormCalc f = Calc.Nueva();
			Calc.Numero(f, "5");
			// Addition with one entry fails. The message text contains Stack empty, and the 5 is
			// put back, so the depth is still 1.
			var cajas = Calc.Dialogos(f, () => Calc.Funcion(f, "Op", "+"));
			Assert.Contains(cajas, c => c.Contains("Stack empty"));
			Assert.Equal(1, f.SizeStack());
			Assert.Equal("5", Calc.Cima(f));
		}

		[Fact]
		public void LetterEntryMultiTapsAName()
		{
			FormCalc f = Calc.Nueva();
			Calc.Letras(f);
			Assert.True(f.IsEntradaAlpha());
			// In letter mode, two taps of 2 within one cycle give B. Enter pushes it as an
			// EntradaNombre, not as a number.
			Calc.Tecla(f, Keys.D2);
			Calc.Tecla(f, Keys.D2);
			Calc.Tecla(f, Keys.Enter);
			Assert.IsType<EntradaNombre>(f.GetReg(0));
			Assert.Equal("B", Calc.Cima(f));
		}

		/// <summary>
		/// Taps digit keys; each group of one key ends as the pause after it would end it.
		/// </summary>
		static void Tocar(FormCalc f, string grupos)
		{
			foreach ( string g in grupos.Split(' ') )
			{
				foreach ( char c in g )
					Calc.Tecla(f, Keys.D0 + (c - '0'));
				// Moving lastMultiKey back by TIEMPOMULTIKEY milliseconds makes the refresh treat
				// the pause as over. That closes the current character, so the next group starts a
				// new one.
				CalcEntry.lastMultiKey = System.DateTime.Now.AddMilliseconds(-CalcEntry.TIEMPOMULTIKEY);
				CalcEntry.TimerRefresh(f.calcEntry);
			}
		}

		[Fact]
		public void TheTimersWorkOnTheWindowsThreadAndAStaleOneLeavesTheTapCycle()
		{
			FormCalc f = Calc.Nueva();
			// Reading Handle creates the control's window. This test needs it so that work from
			// another thread can be queued to that window.
			Assert.NotEqual(System.IntPtr.Zero, f.calcEntry.Handle);
			f.calcEntry._OnKeyDown(new KeyEventArgs(Keys.F9));
			// After TimerAlpha runs on a worker thread, the mode is still unchanged. Only when
			// Application.DoEvents pumps the queued message does letter mode switch on.
			System.Threading.Thread t = new System.Threading.Thread(() => CalcEntry.TimerAlpha(f.calcEntry));
			t.Start();
			t.Join();
			Assert.False(f.IsEntradaAlpha());
			Application.DoEvents();
			Assert.True(f.IsEntradaAlpha());
			f.calcEntry._OnKeyUp(new KeyEventArgs(Keys.F9));
			Calc.Tecla(f, Keys.D2);
			// This refresh comes before the pause has run out, so it does not end the cycle. The
			// two taps of 2 still give a single B.
			CalcEntry.TimerRefresh(f.calcEntry);
			Calc.Tecla(f, Keys.D2);
			Assert.Equal("B", f.textoEntrada);
		}

		[Fact]
		public void EnterASeparatorAndClearingEndTheTapCycle()
		{
			FormCalc f = Calc.Nueva();
			Calc.Letras(f);
			// Escape after one tap and Enter each end the cycle, and no message box appears. The
			// final group of three taps of 2 pushes C.
			var cajas = Calc.Dialogos(f, () =>
			{
				Calc.Tecla(f, Keys.D2);
				Calc.Escape(f);
				Calc.Tecla(f, Keys.D2);
				Calc.Escape(f);
				foreach ( Keys k in new Keys[] { Keys.D2, Keys.D2, Keys.Enter, Keys.D2, Keys.D2, Keys.D2, Keys.Enter } )
					Calc.Tecla(f, k);
			});
			Assert.Empty(cajas);
			Assert.Equal("C", Calc.Cima(f));
			Tocar(f, "11");
			Calc.Tecla(f, Keys.D5);
			// F9 ends the running cycle with the separator that is visible in the asserted text.
			// The next tap of 5 then starts a new character.
			Calc.Tecla(f, Keys.F9);
			Calc.Tecla(f, Keys.D5);
			Assert.Equal("«J  J", f.textoEntrada);
		}

		[Fact]
		public void AQuotedExpressionWithAMinusIsTypedAndPushed()
		{
			FormCalc f = Calc.Nueva();
			Calc.Letras(f);
			Calc.Tecla(f, Keys.F8);
			// Each space-separated group is one character. After F8, the groups must spell
			// '10-3-2', minus signs included, without setting the error flag. Evaluating it gives
			// 10-3-2 = 5.
			Tocar(f, "11111 1 0 000 3 000 2 11111");
			Assert.Equal("'10-3-2'", f.textoEntrada);
			Assert.False(f.errorFlag);
			Calc.Tecla(f, Keys.Enter);
			Calc.Letras(f);
			Calc.Funcion(f, "Alg", "Eval");
			Assert.Equal("5", Calc.Cima(f));
		}

		[Fact]
		public void AComplexLiteralIsTypedWithoutABoxAndPushed()
		{
			FormCalc f = Calc.Nueva();
			Calc.Letras(f);
			// The complex literal is typed wholly by taps, and no message box appears. Enter
			// parses (0,1) into a Complex.
			var cajas = Calc.Dialogos(f, () => Tocar(f, "111111 0000000000 11111 111111111111 1111111"));
			Assert.Empty(cajas);
			Assert.Equal("(0,1)", f.textoEntrada);
			Calc.Tecla(f, Keys.Enter);
			Assert.IsType<Complex>(f.GetReg(0));
			Assert.Equal("(0,1)", Calc.Cima(f));
		}

		[Fact]
		public void AnErrorIsFlaggedWhileTypingAndMarkedOnEnter()
		{
			FormCalc f = Calc.Nueva();
			Calc.Letras(f);
			Calc.Tecla(f, Keys.F8);
			Tocar(f, "111111111 1 111111 2");
			Calc.Tecla(f, Keys.F9);
			Tocar(f, "3 111111 4 1111111111");
			// While typing an unbalanced entry, the error flag is set and the cursor stays at the
			// end of the 10 characters. On Enter the cursor moves to 8, the 4, to mark where
			// parsing stopped.
			Assert.True(f.errorFlag);
			Assert.Equal("[1,2  3,4]", f.textoEntrada);
			Assert.Equal(f.textoEntrada.Length, f.cursorPos);
			Calc.Tecla(f, Keys.Enter);
			Assert.Equal(8, f.cursorPos);
		}

		[Fact]
		public void EveryKindOfLineIsReadByFromString()
		{
			FormCalc f = Calc.Nueva();
			// Linea returns true when the line parses, and each kind gets its own entry type. A
			// double-quoted string is shown without its quotes, and #FF_H reads as 255.
			Assert.True(Calc.Linea(f, "'X+1'"));
			Assert.IsType<EntradaExpresion>(f.GetReg(0));
			Assert.True(Calc.Linea(f, "«1 2 +»"));
			Assert.IsType<EntradaScript>(f.GetReg(0));
			Assert.True(Calc.Linea(f, "\"text\""));
			Assert.Equal("text", f.GetReg(0).ToUserString());
			Assert.True(Calc.Linea(f, "{1,2,3}"));
			Assert.Equal("{1,2,3}", Calc.Cima(f));
			Assert.True(Calc.Linea(f, "[1,2,3]"));
			Assert.IsType<Vector>(f.GetReg(0));
			Assert.True(Calc.Linea(f, "#FF_H"));
			Assert.Equal(255, f.GetReg(0).ToDouble());
		}

		[Fact]
		public void AParseErrorMarksItsTokenAndKeepsTheLine()
		{
			FormCalc f = Calc.Nueva();
			// A failed parse keeps the text in the entry. The cursor marks the error, at 15 (the
			// closing » of the first line) and at 11 for the second.
			Assert.False(Calc.Linea(f, "«1 2 FOR 3 NEXT»"));
			Assert.True(f.errorFlag);
			Assert.Equal("«1 2 FOR 3 NEXT»", f.textoEntrada);
			Assert.Equal(15, f.cursorPos);
			Assert.False(Calc.Linea(f, "« 1 NEXT -5 »"));
			Assert.Equal(11, f.cursorPos);
		}
	}
}
