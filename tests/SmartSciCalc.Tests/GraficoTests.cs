/*
 * Covers drawing. It plots an expression in the Graph dialog, adds figures through the graph menu,
 * zooms, and keeps the cursor inside the box. It also checks saving and reading back figures and
 * pictures, the pixel size of a circle, the numeric derivative and integral of a Func, and packing
 * colours. Tinta counts the pixels of one exact colour, to show that a curve was painted. Graph
 * checks run inside the callback given to Calc.Dialogos, which receives the open dialog.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace SmartSciCalc.Tests
{
	public class GraficoTests
	{
		/// <summary>
		/// Compares through ToArgb, so alpha must match as well. Each call reads width times height
		/// pixels.
		/// </summary>
		static int Tinta(Bitmap b, Color c)
		{
			int n = 0;
			for ( int x = 0; x < b.Width; x++ )
				for ( int y = 0; y < b.Height; y++ )
					if ( b.GetPixel(x, y).ToArgb() == c.ToArgb() ) n++;
			return n;
		}

		[Fact]
		public void DrawXPlotsTheCurveAndTheGraphMenuAddsFiguresAndZooms()
		{
			FormCalc f = Calc.Nueva();
			Calc.Linea(f, "'SIN(X)'");
			int curva = 0, figuras = 0;
			double ancho = 0;
			Calc.Dialogos(f, () => Calc.Funcion(f, "Alg", "DrawX"), d =>
			{
				Graph g = (Graph)d;
				// Rendering by hand before counting puts the sine curve into the bitmap. More than
				// 100 blue pixels count as drawn.
				g.picture.Render(f, g);
				curva = Tinta(g.picture.image, Color.Blue);
				// The line tool is chosen with the cursor at one point, then Enter is pressed
				// twice at another. After that the picture must hold 2 objects.
				g.pictureBoxGraph.SetCursor(new Point(88, 80));
				Calc.Invocar(g, "menuItemLine_Click");
				g.pictureBoxGraph.SetCursor(new Point(120, 40));
				g.DoEnter();
				g.DoEnter();
				figuras = g.picture.objetos.Count();
				Calc.Invocar(g, "menuItemX2_Click");
				ancho = g.picture.view.Width;
				// Pressing Right on the last pixel column must not move the cursor past the box's
				// width.
				g.pictureBoxGraph.SetCursor(new Point(g.pictureBoxGraph.Width - 1, 40));
				Calc.Invocar(g, "OnKeyDown", new KeyEventArgs(Keys.Right));
				Assert.True(g.pictureBoxGraph.cursorPos.X < g.pictureBoxGraph.Width);
				Calc.Invocar(g, "menuItem1_Click");
			});
			// After the dialog closes, the stack holds a Complex on top with the Picture below it.
			Assert.True(curva > 100);
			Assert.Equal(2, figuras);
			Assert.Equal(40, ancho);
			Assert.IsType<Complex>(f.GetReg(0));
			Assert.IsType<Picture>(f.GetReg(1));
		}

		[Fact]
		public void FiguresAndPicturesComeBackFromTheirSavedText()
		{
			FormCalc f = Calc.Nueva();
			string[] figuras = { "Line", "Box", "Circle" };
			foreach ( string fig in figuras )
			{
				// Each figure takes two points. Its recoverable text goes back through
				// EntradaStack.FromString to the same figure, whose fin has x 0, the point pushed
				// first.
				Calc.Linea(f, "(0,0)");
				Calc.Linea(f, "(1,0)");
				Calc.Funcion(f, "Draw", fig);
				Assert.Equal(fig, Calc.Cima(f));
				EntradaStack e = EntradaStack.FromString(f.GetReg(0).ToStringRecoverable());
				Assert.Equal(fig, e.ToString());
				Assert.Equal(0, ((Entrada2Primitive)e).fin.x);
			}
			Calc.Numero(f, "3");
			// 3 ->Array gathers the three figures into one array, which becomes the picture's
			// objects. The picture's saved text reads back with all three.
			Calc.Funcion(f, "Array", "->Array");
			Picture p = new Picture();
			p.objetos = (EntradaArray)f.popStack();
			Picture q = (Picture)EntradaStack.FromString(p.ToStringRecoverable());
			Assert.Equal("{Line,Box,Circle}", q.objetos.ToString());
			f.pushStack(q);
			// RemoveNth takes the object on top and the index below it, so the 0 is swapped under
			// the picture. It removes entry 0 in place, which leaves the same picture with 2
			// figures.
			Calc.Numero(f, "0");
			Calc.Funcion(f, "Stack", "Swap");
			f.EvalFunction("RemoveNth");
			Assert.Same(q, f.GetReg(0));
			Assert.Equal(2, q.objetos.Count());
		}

		[Fact]
		public void ACircleIsDrawnWithItsWorldRadius()
		{
			Picture p = new Picture();
			p.CreateBitmap(176, 160);
			Graphics g = Graphics.FromImage(p.image);
			g.Clear(Color.White);
			// With points 1 apart on a 176 by 160 bitmap, the circle's dark pixels (brightness
			// below 0.5) must span 15 to 19 columns.
			new EntradaCircle(new Complex(1, 0), new Complex(0, 0)).Render2D(null, 0, p, g, Pens.Black, null);
			int izquierda = p.image.Width, derecha = 0;
			for ( int x = 0; x < p.image.Width; x++ )
				for ( int y = 0; y < p.image.Height; y++ )
					if ( p.image.GetPixel(x, y).GetBrightness() < 0.5 )
					{
						izquierda = System.Math.Min(izquierda, x);
						derecha = System.Math.Max(derecha, x);
					}
			Assert.InRange(derecha - izquierda, 15, 19);
		}

		[Fact]
		public void FunctionMethodsGiveTheRightNumbers()
		{
			FormCalc f = Calc.Nueva();
			Calc.Linea(f, "'X^2'");
			Calc.Linea(f, "'X'");
			// Func makes a function of X. With 10 swapped below it, DERVAPPROX gives about 20,
			// that is 2·10, to 5 decimals.
			Calc.Funcion(f, "Alg", "Func");
			Calc.Funcion(f, "Stack", "Dup");
			Calc.Numero(f, "10");
			Calc.Funcion(f, "Stack", "Swap");
			f.EvalFunction("DERVAPPROX");
			Assert.Equal(20, f.GetReg(0).ToDouble(), 5);
			Calc.Funcion(f, "Stack", "Drop");
			Calc.Funcion(f, "Stack", "Dup");
			Calc.Numero(f, "3");
			Calc.Funcion(f, "Stack", "Swap");
			// EVAL with 3 below the function gives 9.
			f.EvalFunction("EVAL");
			Assert.Equal("9", Calc.Cima(f));
			Calc.Funcion(f, "Stack", "Drop");
			foreach ( string n in new[] { "0", "3", "10" } )
				Calc.Numero(f, n);
			Calc.Linea(f, "'X^2'");
			Calc.Linea(f, "'X'");
			Calc.Funcion(f, "Alg", "Func");
			// With 0, 3 and 10 below the function, INTAPPROX must give 9, which is 3³/3, the
			// integral of X^2 from 0 to 3.
			f.EvalFunction("INTAPPROX");
			Assert.Equal(9, f.GetReg(0).ToDouble(), 9);
		}

		[Fact]
		public void ColoursArePackedAndUnpacked()
		{
			FormCalc f = Calc.Nueva();
			foreach ( string n in new[] { "255", "128", "1" } )
				Calc.Numero(f, n);
			// ->rgb packs red 255, green 128 and blue 1 into the same integer as Color.FromArgb.
			// rgb-> unpacks it with blue on top and red deepest.
			f.EvalFunction("->rgb");
			Assert.Equal(Color.FromArgb(255, 128, 1).ToArgb(), f.GetReg(0).ToDouble());
			f.EvalFunction("rgb->");
			Assert.Equal("1", Calc.Cima(f));
			Assert.Equal("128", f.GetReg(1).ToString());
			Assert.Equal("255", f.GetReg(2).ToString());
		}
	}
}
