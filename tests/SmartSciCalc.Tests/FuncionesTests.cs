/*
 * Checks scientific functions by pushing numbers, running one function from a named menu group,
 * and reading the top entry as a number or as text. Aplicar builds a new calculator for each call,
 * and Valor reduces its top entry to a double, so no assertion depends on another.
 */
using Xunit;

namespace SmartSciCalc.Tests
{
	public class FuncionesTests
	{
		static FormCalc Aplicar(string grupo, string funcion, params string[] numeros)
		{
			FormCalc f = Calc.Nueva();
			foreach ( string n in numeros )
				Calc.Numero(f, n);
			Calc.Funcion(f, grupo, funcion);
			return f;
		}

		static double Valor(string grupo, string funcion, params string[] numeros)
		{
			return Aplicar(grupo, funcion, numeros).GetReg(0).ToDouble();
		}

		[Fact]
		public void ScientificFunctionsGiveValuesWithLabels()
		{
			// Results carry a label naming the function and its argument. 2 ^ 10 gives 1024, 5!
			// gives 120, and And of 14 and 7 gives 6, since 1110 and 0111 share 0110.
			FormCalc f = Aplicar("Log", "Sqrt", "2");
			Assert.Equal(System.Math.Sqrt(2), f.GetReg(0).ToDouble());
			Assert.Equal("Sqrt(2)", f.GetReg(0).label);
			f = Aplicar("Real", "Factorize", "12");
			Assert.Equal("{2,2,3}", Calc.Cima(f));
			Assert.Equal("Factorize(12)", f.GetReg(0).label);
			Assert.Equal(1024, Valor("Log", "^", "2", "10"));
			Assert.Equal(120, Valor("Real", "!", "5"));
			Assert.Equal(6, Valor("More/Bool", "And", "14", "7"));
		}

		[Fact]
		public void TrigonometryFollowsTheAngleMode()
		{
			FormCalc f = Calc.Nueva();
			Calc.Numero(f, "30");
			// The menu handlers set the angle mode. In degrees, sin 30 is 0.5 and Asin brings back
			// 30; in radians, Asin 0.5 is pi/6.
			Calc.Menu(f, "menuItemDEG_Click");
			Calc.Funcion(f, "Trig", "Sin");
			Assert.Equal(0.5, f.GetReg(0).ToDouble(), 12);
			Calc.Funcion(f, "Trig", "Asin");
			Assert.Equal(30, f.GetReg(0).ToDouble(), 12);
			Calc.Menu(f, "menuItemRAD_Click");
			Calc.Numero(f, "0.5");
			Calc.Funcion(f, "Trig", "Asin");
			Assert.Equal(0.5235987755982989, f.GetReg(0).ToDouble(), 12);
		}

		[Fact]
		public void HyperbolicArcSinIsAsinh()
		{
			Assert.Equal(0.48121182505960347, Valor("Trig", "Asinh", "0.5"), 12);
		}

		[Fact]
		public void RemaindersTakeTheSignOfTheDivisor()
		{
			// Mod takes the divisor's sign, so 7 mod 4 is 3 and 7 mod -4 is -1. IEEERemainder
			// rounds 7/4 = 1.75 to 2, giving 7 - 8 = -1.
			Assert.Equal(3, Valor("Real", "Mod", "7", "4"));
			FormCalc f = Calc.Nueva();
			Calc.Numero(f, "7");
			Calc.Numero(f, "4");
			Calc.Funcion(f, "Real", "Neg");
			Calc.Funcion(f, "Real", "Mod");
			Assert.Equal(-1, f.GetReg(0).ToDouble());
			Assert.Equal(-1, Valor("Real", "IEEERemainder", "7", "4"));
		}

		[Fact]
		public void TruncCutsDecimals()
		{
			// Trunc keeps the given number of decimals without rounding, so 2.678 to 2 places is
			// 2.67.
			Assert.Equal(2.67, Valor("Real", "Trunc", "2.678", "2"));
		}

		[Fact]
		public void NormalAndErfAcrossTheirRanges()
		{
			// Normal is checked as the standard normal cumulative value and Erf as the error
			// function. The inputs cover a small one at 0.1, a middle one at 2 and a far one at 8.
			Assert.Equal(0.539827837277029, Valor("More/Stat", "Normal", "0.1"), 9);
			Assert.Equal(0.112462916018285, Valor("More/Stat", "Erf", "0.1"), 9);
			Assert.Equal(0.999999999999999, Valor("More/Stat", "Normal", "8"), 9);
			Assert.Equal(0.977249868051821, Valor("More/Stat", "Normal", "2"), 9);
		}
	}
}
