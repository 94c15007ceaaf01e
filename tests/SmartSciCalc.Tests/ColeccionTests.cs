/*
 * Covers arrays, matrices, vectors and complex numbers, each case on a fresh calculator. Entries
 * go in as typed lines through Lineas or as numbers keyed through Calc.Numero. Functions are
 * applied through their menu group or by name with EvalFunction, and each step is judged by the
 * text on top of the stack, where matrix rows are joined by a newline.
 */
using Xunit;

namespace SmartSciCalc.Tests
{
	public class ColeccionTests
	{
		/// <summary>
		/// Pushes each line in order and fails on the first one not accepted, naming it.
		/// </summary>
		static void Lineas(FormCalc f, params string[] lineas)
		{
			foreach ( string l in lineas )
				Assert.True(Calc.Linea(f, l), l);
		}

		[Fact]
		public void ArraysAreBuiltIndexedAndExpanded()
		{
			FormCalc f = Calc.Nueva();
			// Three values and then the count 3 go in, so ->Array takes the count from the top and
			// builds {1,2,3}.
			foreach ( string n in new[] { "1", "2", "3", "3" } )
				Calc.Numero(f, n);
			Calc.Funcion(f, "Array", "->Array");
			Assert.Equal("{1,2,3}", Calc.Cima(f));
			Calc.Numero(f, "4");
			Calc.Funcion(f, "Array", "ArrayAdd");
			// Trace: ArrayAdd gives {1,2,3,4}, inserting with 0 and 9 gives {9,1,2,3,4}, and
			// removing index 1 gives {9,2,3,4}. Indices count from 0.
			Calc.Numero(f, "0");
			Calc.Numero(f, "9");
			Calc.Funcion(f, "Array", "ArrayInsert");
			Calc.Numero(f, "1");
			Calc.Funcion(f, "Array", "ArrayRemove");
			Assert.Equal("{9,2,3,4}", Calc.Cima(f));
			Calc.Numero(f, "7");
			Calc.Numero(f, "1");
			// Set with 7 and then 1 pushed writes 7 at index 1.
			Calc.Funcion(f, "Array", "Set");
			Assert.Equal("{9,7,3,4}", Calc.Cima(f));
			Calc.Funcion(f, "Stack", "Dup");
			Calc.Funcion(f, "Array", "Size");
			Assert.Equal("4", Calc.Cima(f));
			Calc.Funcion(f, "Stack", "Drop");
			Calc.Funcion(f, "Stack", "Dup");
			Calc.Numero(f, "2");
			Calc.Funcion(f, "Array", "ArrayNth");
			Assert.Equal("3", Calc.Cima(f));
			Calc.Funcion(f, "Stack", "Drop");
			Calc.Funcion(f, "Array", "Expand");
			Assert.Equal("4", Calc.Cima(f));
			// Expand leaves the four elements and their count, five entries in all.
			Assert.Equal(5, f.SizeStack());
		}

		[Fact]
		public void MatricesAndVectorsGiveTheRightNumbers()
		{
			FormCalc f = Calc.Nueva();
			Lineas(f, "[[1,2][3,4]]");
			f.EvalFunction("DET");
			// det [[1,2][3,4]] = 1*4 - 2*3 = -2.
			Assert.Equal("-2", Calc.Cima(f));
			Lineas(f, "[[1,2][3,4]]");
			f.EvalFunction("INV");
			Lineas(f, "[[1,2][3,4]]");
			// The inverse times the matrix must come back as the identity, printed as whole
			// numbers.
			Calc.Funcion(f, "Op", "*");
			Assert.Equal("[[1,0]\n[0,1]]", Calc.Cima(f));
			Lineas(f, "[[1,2][3,4]]", "[1,1]");
			Calc.Funcion(f, "Op", "*");
			// [[1,2][3,4]] times [1,1] gives a column with rows 1+2 = 3 and 3+4 = 7.
			Assert.Equal("[[3]\n[7]]", Calc.Cima(f));
			Lineas(f, "[[1,2][3,4]]", "[[1,0][0,1]]");
			Calc.Funcion(f, "Op", "+");
			Assert.Equal("[[2,2]\n[3,5]]", Calc.Cima(f));
			Lineas(f, "[[1,2][3,4]]");
			// The sum [[2,2][3,5]] is still below, so subtracting the matrix leaves the identity.
			Calc.Funcion(f, "Op", "-");
			Assert.Equal("[[1,0]\n[0,1]]", Calc.Cima(f));
			Lineas(f, "[[1,2][3,4]]", "9", "(1,1)");
			// (1,1) counts row and column from 0, so 9 replaces the bottom right 4.
			Calc.Funcion(f, "Matrix", "Set");
			Assert.Equal("[[1,2]\n[3,9]]", Calc.Cima(f));
			Lineas(f, "[[1,2][3,4]]");
			f.EvalFunction("TRANSPOSE");
			Assert.Equal("[[1,3]\n[2,4]]", Calc.Cima(f));
			Calc.Numero(f, "1");
			Calc.Funcion(f, "Stack", "Swap");
			// After Swap the index 1 is below the transposed matrix, and GETROW takes that
			// matrix's second row, [2,4].
			f.EvalFunction("GETROW");
			Assert.Equal("[2,4]", Calc.Cima(f));
			f.EvalFunction("->COLUMNMATRIX");
			Assert.Equal("[[2]\n[4]]", Calc.Cima(f));
			foreach ( string n in new[] { "5", "6", "2" } )
				Calc.Numero(f, n);
			// 5, 6 and the count 2 make [5,6], and subtracting [1,-2] gives [4,8].
			Calc.Funcion(f, "Matrix", "->Vector");
			Lineas(f, "[1,-2]");
			Calc.Funcion(f, "Op", "-");
			Assert.Equal("[4,8]", Calc.Cima(f));
			Calc.Numero(f, "3");
			Calc.Funcion(f, "Matrix", "Ident");
			Assert.Equal("[[1,0,0]\n[0,1,0]\n[0,0,1]]", Calc.Cima(f));
		}

		[Fact]
		public void SetRowTakesOnlyARowAsWideAsTheMatrix()
		{
			FormCalc f = Calc.Nueva();
			Lineas(f, "[5,6]", "1", "[[1,2][3,4]]");
			// SetRow takes the row, the index and then the matrix on top. Index 1 replaces the
			// second row.
			Calc.Funcion(f, "Object", "SetRow");
			Assert.Equal("[[1,2]\n[5,6]]", Calc.Cima(f));
			Lineas(f, "[7,8,9]", "0", "[[1,2][3,4]]");
			// A row three wide into a two wide matrix must raise ErrorCalcInvalidDim and leave the
			// three arguments on the stack. With the earlier result, that makes four entries.
			var cajas = Calc.Dialogos(f, () => Calc.Funcion(f, "Object", "SetRow"));
			Assert.Contains(cajas, c => c.Contains("ErrorCalcInvalidDim"));
			Assert.Equal("[[1,2]\n[3,4]]", Calc.Cima(f));
			Assert.Equal(4, f.SizeStack());
		}

		[Fact]
		public void InverseTakesTheLargestPivot()
		{
			FormCalc f = Calc.Nueva();
			// The first column's top entry is 0, so the pivot must come from the row below. This
			// matrix squared is minus the identity, so its inverse is its negative.
			Lineas(f, "[[0,1][-1,0]]");
			f.EvalFunction("INV");
			Assert.Equal("[[0,-1]\n[1,0]]", Calc.Cima(f));
			// Once the first column is cleared, the second diagonal entry is 0, so a lower row
			// must supply the pivot again.
			Lineas(f, "[[1,1,0][1,1,1][0,1,1]]");
			f.EvalFunction("INV");
			Assert.Equal("[[0,1,-1]\n[1,-1,1]\n[-1,1,0]]", Calc.Cima(f));
		}

		[Fact]
		public void LiteralsKeepTheirSizeAndSigns()
		{
			FormCalc f = Calc.Nueva();
			// Each literal is pushed whole, keeping its length and negative parts, with the last
			// one on top.
			Lineas(f, "[1,2]", "[1,2,3,4]", "(-1,2)", "[1,-2]");
			Assert.Equal("[1,-2]", Calc.Cima(f));
			Assert.Equal("(-1,2)", f.GetReg(1).ToString());
			Assert.Equal("[1,2,3,4]", f.GetReg(2).ToString());
			Assert.Equal("[1,2]", f.GetReg(3).ToString());
		}

		[Fact]
		public void ComplexNumbersAreMadeSplitAndCombined()
		{
			FormCalc f = Calc.Nueva();
			Calc.Numero(f, "3");
			Calc.Numero(f, "4");
			// ->Complex takes 3 as the real part and 4 as the imaginary part.
			Calc.Funcion(f, "Cmplx", "->Complex");
			Assert.Equal("(3,4)", Calc.Cima(f));
			Calc.Funcion(f, "Stack", "Dup");
			Calc.Funcion(f, "Cmplx", "Abs");
			// |3+4i| = sqrt(9+16) = 5.
			Assert.Equal("5", Calc.Cima(f));
			Calc.Funcion(f, "Stack", "Drop");
			Calc.Funcion(f, "Stack", "Dup");
			Calc.Funcion(f, "More/Setup", "Deg");
			// In Deg mode Arg gives degrees, about 53.13 for atan2(4,3). Rad is set again right
			// after.
			Calc.Funcion(f, "Cmplx", "Arg");
			Assert.Equal(53.13010235415598, f.GetReg(0).ToDouble(), 9);
			Calc.Funcion(f, "More/Setup", "Rad");
			Calc.Funcion(f, "Stack", "Drop");
			Calc.Numero(f, "2");
			Calc.Funcion(f, "Op", "*");
			Assert.Equal("(6,8)", Calc.Cima(f));
			Calc.Funcion(f, "Cmplx", "Complex->");
			// Complex-> pushes the real part and then the imaginary, so 8 is on top and 6 is
			// below.
			Assert.Equal("8", Calc.Cima(f));
			Assert.Equal("6", f.GetReg(1).ToString());
			Calc.Numero(f, "0.5");
			Calc.Funcion(f, "Cmplx", "Gamma");
			// Gamma(0.5) is the square root of pi, checked to 9 places.
			Assert.Equal(System.Math.Sqrt(System.Math.PI), f.GetReg(0).ToDouble(), 9);
		}
	}
}
