/*
 * Tests the calculator's display settings from start to finish. Most tests build a form through
 * the Calc helpers and drive it with digits, menu handlers or named functions. They then check the
 * top of the stack, the menu check marks and the static display flags. Several of these flags are
 * static and shared between forms, so tests put them back when they finish. The last two tests
 * paint into bitmaps and check pixels or measured sizes.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace SmartSciCalc.Tests
{
	public class VistaTests
	{
		[Fact]
		public void ViewMenuRedrawsNumbersAndTicksTheNewState()
		{
			FormCalc f = Calc.Nueva();
			Calc.Numero(f, "255");
			Calc.Menu(f, "menuItemHex_Click");
			// 255 shown in hex is FF, and only the Hex item is ticked.
			Assert.Equal("FF", Calc.Cima(f));
			Assert.True(Calc.Marcado(f, "menuItemHex"));
			Assert.False(Calc.Marcado(f, "menuItemDec"));
			Calc.Menu(f, "menuItemDec_Click");
			Calc.Numero(f, "1");
			Calc.Numero(f, "3");
			Calc.Funcion(f, "Op", "/");
			Calc.Menu(f, "menuItemFractions_Click");
			// In decimal, 1 then 3 then / leaves one third, which shows as 1/3 once fractions are
			// on.
			Assert.Equal("1/3", Calc.Cima(f));
			Calc.Menu(f, "menuItemDEG_Click");
			Assert.True(Calc.Marcado(f, "menuItemDEG"));
			Assert.False(Calc.Marcado(f, "menuItemRAD"));
			Calc.Menu(f, "menuItemMathExpr_Click");
			// The static flag becomes true while the menu item becomes unticked, so the two move
			// in opposite directions.
			Assert.True(StackView.bDrawStrings);
			Assert.False(Calc.Marcado(f, "menuItemMathExpr"));
			Calc.Menu(f, "menuItemLabels_Click");
			Assert.False(FormCalc.bMostrarEtiquetas);
			// Toggling fractions, expression drawing and labels a second time puts the static
			// state back the way this test found it.
			Calc.Menu(f, "menuItemFractions_Click");
			Calc.Menu(f, "menuItemMathExpr_Click");
			Calc.Menu(f, "menuItemLabels_Click");
		}

		[Fact]
		public void SetupFormatsShowWhatTheirNamesSay()
		{
			FormCalc f = Calc.Nueva();
			Calc.Funcion(f, "Trig", "p");
			Calc.Numero(f, "3");
			Calc.Funcion(f, "More/Setup", "Precis");
			// With π on the stack, 3 Precis gives 3.14, 2 Fix gives the same text, and 2 Sci adds
			// a three-digit exponent.
			Assert.Equal("3.14", Calc.Cima(f));
			Calc.Numero(f, "2");
			Calc.Funcion(f, "More/Setup", "Fix");
			Assert.Equal("3.14", Calc.Cima(f));
			Calc.Numero(f, "2");
			Calc.Funcion(f, "More/Setup", "Sci");
			Assert.Equal("3.14E+000", Calc.Cima(f));
			Calc.Funcion(f, "More/Setup", "Std");
			Assert.Equal("3.14159265358979", Calc.Cima(f));
		}

		[Fact]
		public void SetupFunctionsUpdateTicksAndQueriesAnswerTheState()
		{
			FormCalc f = Calc.Nueva();
			Calc.Numero(f, "16");
			Calc.Funcion(f, "More/Setup", "Base");
			Assert.True(Calc.Marcado(f, "menuItemHex"));
			Calc.Funcion(f, "More/Setup", "Deg");
			Assert.True(Calc.Marcado(f, "menuItemDEG"));
			Calc.Numero(f, "1");
			Calc.Funcion(f, "More/Setup", "Fractions");
			Assert.True(Calc.Marcado(f, "menuItemFractions"));
			Calc.Numero(f, "1");
			Calc.Funcion(f, "More/Setup", "Expr");
			Assert.False(StackView.bDrawStrings);
			Calc.Funcion(f, "More/Setup", "?Expr");
			// ?Expr pushes the current setting as a number, here 1 from the previous step.
			Assert.Equal(1, f.GetReg(0).ToDouble());
			Calc.Numero(f, "0");
			Calc.Funcion(f, "More/Setup", "Expr");
			Assert.True(StackView.bDrawStrings);
			Calc.Funcion(f, "More/Setup", "Algebraic");
			// This second form must show every setting the first form changed, including algebraic
			// mode; the plain Nueva call afterwards brings the base back to 10.
			FormCalc g = Calc.Nueva(false);
			Assert.Equal(16, FormCalc.baseNumerica);
			Assert.True(Calc.Marcado(g, "menuItemHex"));
			Assert.Equal(FormCalc.ModoAngulo.ModoSexagesimal, FormCalc.modoAngulo);
			Assert.True(EntradaDouble.bMostrarFracciones);
			Assert.True(StackView.bDrawStrings);
			Assert.True(g.modoAlgebraico);
			Calc.Nueva();
			Assert.Equal(10, FormCalc.baseNumerica);
		}

		[Fact]
		public void AlgebraicModeTypesFunctionsAndEnterEvaluatesTheLine()
		{
			FormCalc f = Calc.Nueva();
			var cajas = Calc.Dialogos(f, () => {
			Calc.Menu(f, "menuItemAlg_Click");
			// Algebraic mode grows the Op group from four to seven functions, which makes ) and
			// <Enter> available.
			Assert.Equal(7, FuncionCalculadora.GetGrupo("Op").Count);
			Calc.Tecla(f, Keys.D1);
			Calc.Funcion(f, "Op", "+");
			Calc.Funcion(f, "Log", "Sq");
			Assert.Equal("1+Sq(", f.textoEntrada);
			Assert.Equal("<Enter>", f.calcEntry.LabelFunction.Text);
			Calc.Tecla(f, Keys.D3);
			Calc.Funcion(f, "Op", ")");
			Calc.Funcion(f, "Op", "<Enter>");
			});
			// Calc.Dialogos must have collected no strings while the block ran, and 1+Sq(3) must
			// evaluate to 10.
			Assert.Equal("", string.Join(";", cajas));
			Assert.Equal("10", Calc.Cima(f));
			Assert.True(f.bEntradaTerminada);
			Assert.False(f.errorFlag);
			Calc.Menu(f, "menuItemRpn_Click");
			Assert.Equal(4, FuncionCalculadora.GetGrupo("Op").Count);
			Calc.Tecla(f, Keys.Left);
			Assert.Equal("*", f.calcEntry.LabelFunction.Text);
		}

		[Fact]
		public void TheStackIsDrawnAgainWhenOnlyItsWidthChanges()
		{
			FormCalc f = Calc.Nueva();
			Calc.Numero(f, "123");
			StackView v = f.stackView;
			for ( int vez = 0; vez < 2; vez++ )
			{
				// The second pass only widens the view by 20 pixels, so the ink near the
				// bottom-right corner proves the cached bitmap was redrawn at the new width.
				if ( vez == 1 ) v.Width += 20;
				using ( Bitmap b = new Bitmap(v.Width, v.Height) )
				using ( Graphics g = Graphics.FromImage(b) )
					Calc.Invocar(v, "OnPaint", new PaintEventArgs(g, v.ClientRectangle));
			}
			Assert.NotEqual(Color.White.ToArgb(), v.bitmap.GetPixel(v.Width - 5, v.Height - 8).ToArgb());
		}

		/// <summary>
		/// Returns the drawn bitmap, and through size the measured extent, so callers can compare
		/// layouts.
		/// </summary>
		static Bitmap Dibujo(string expresion, ref SizeClip size)
		{
			EntradaExpresion e = new EntradaExpresion(expresion);
			Bitmap b = new Bitmap(200, 100);
			Graphics g = Graphics.FromImage(b);
			size = e.GetSize(g, null);
			e.Draw(g, new Rectangle(0, 0, 200, 100), size, Alineacion.AlineacionIzquierda, null, Color.White);
			return b;
		}

		[Fact]
		public void MathDrawingShrinksExponentsAndShowsUnaryMinus()
		{
			SizeClip x = null, potencia = null, menos = null;
			Dibujo("X", ref x);
			Dibujo("X^2", ref potencia);
			Assert.True(potencia.Height < 2 * x.Height);
			SizeClip antes = null, despues = null;
			Dibujo("Z^2+X^SIN(Y)", ref antes);
			Dibujo("X^SIN(Y)+Z^2", ref despues);
			// The measured width must not depend on the order of the terms.
			Assert.Equal(antes.Width, despues.Width);
			Bitmap b = Dibujo("-X", ref menos);
			int oscuros = 0;
			// Counts dark pixels in the leftmost SIZEPARENTESIS+1 columns across the bottom rows
			// the drawing spans; the minus sign must put ink there.
			for ( int i = 0; i < RenderExpresion.SIZEPARENTESIS + 1; i++ )
				for ( int j = 100 - menos.Height; j < 100; j++ )
					if ( b.GetPixel(i, j).GetBrightness() < 0.5 ) oscuros++;
			Assert.True(oscuros > 0);
		}
	}
}
