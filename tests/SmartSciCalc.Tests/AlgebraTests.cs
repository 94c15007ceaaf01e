/*
 * Runs the algebra functions as a user would. Each case makes a fresh calculator, pushes entries
 * as typed lines, applies a function from the Alg group through its key path, and compares the top
 * of the stack as text. The expected strings also fix the output form, such as quotes around
 * expressions and the left grouping of minus and division.
 */
using Xunit;

namespace SmartSciCalc.Tests
{
	public class AlgebraTests
	{
		/// <summary>
		/// Lines are pushed in order, so the last one is on top when the function runs. A line that
		/// is not accepted fails the assertion, with that line as the message.
		/// </summary>
		static string Aplicar(string funcion, params string[] lineas)
		{
			FormCalc f = Calc.Nueva();
			foreach ( string l in lineas )
				Assert.True(Calc.Linea(f, l), l);
			Calc.Funcion(f, "Alg", funcion);
			return Calc.Cima(f);
		}

		[Fact]
		public void DerivativeIntegralAndSimplifyThroughRulesFile()
		{
			Assert.Equal("'2*X+3'", Aplicar("DervX", "'X^2+3*X'"));
			Assert.Equal("'X^2'", Aplicar("IntegX", "'2*X'"));
			Assert.Equal("'X'", Aplicar("Simplify", "'X*1+0'"));
			FormCalc f = Calc.Nueva();
			Calc.Linea(f, "{}");
			// Simplify on an empty list is expected to open no dialog, so an entry that is not an
			// expression passes through without an error box.
			Assert.Empty(Calc.Dialogos(f, () => Calc.Funcion(f, "Alg", "Simplify")));
		}

		[Fact]
		public void DerivativeRulesCoverProductsChainAndQuotients()
		{
			Assert.Equal("'6*X+COS(X)'", Aplicar("DervX", "'3*X^2+SIN(X)'"));
			Assert.Equal("'COS(2*X)*2'", Aplicar("DervX", "'SIN(2*X)'"));
			Assert.Equal("'EXP(X)'", Aplicar("DervX", "'EXP(X)'"));
			// Y does not depend on X, so its derivative must collapse to 0.
			Assert.Equal("'0'", Aplicar("DervX", "'Y^2'"));
		}

		[Fact]
		public void IntegralsComeFromDerivativesAndBasicRules()
		{
			Assert.Equal("'SIN(X)'", Aplicar("IntegX", "'COS(X)'"));
			Assert.Equal("'X^4/4'", Aplicar("IntegX", "'X^3'"));
			Assert.Equal("'7*X'", Aplicar("IntegX", "'7'"));
			Assert.Equal("'X+LN(X)'", Aplicar("IntegX", "'1+1/X'"));
		}

		[Fact]
		public void MinusAndDivisionGroupToTheLeft()
		{
			// Left grouping: 10-3-2 is (10-3)-2 = 5, not 9, and 8/2*2 is (8/2)*2 = 8, not 2.
			Assert.Equal("5", Aplicar("Eval", "'10-3-2'"));
			Assert.Equal("8", Aplicar("Eval", "'8/2*2'"));
		}

		[Fact]
		public void FunctionsOfSymbolsBuildExpressionsThatEvalOnceNamesHoldValues()
		{
			FormCalc f = Calc.Nueva();
			Calc.Linea(f, "'X'");
			Calc.Funcion(f, "Trig", "Sin");
			// X has no value yet, so Sin builds an expression instead of a number.
			Assert.Equal("'Sin(X)'", Calc.Cima(f));
			Calc.Numero(f, "2");
			Calc.Funcion(f, "More/Store", "-> X");
			Calc.Linea(f, "'X^2+3*X'");
			// With 2 stored in X, Eval gives 2^2+3*2 = 10.
			Calc.Funcion(f, "Alg", "Eval");
			Assert.Equal("10", Calc.Cima(f));
		}

		[Fact]
		public void ReplaceRootAndFunc()
		{
			Assert.Equal("'5^2+3*5'", Aplicar("Replace", "'X^2+3*X'", "'X'", "5"));
			// With 3 pushed last, Root is expected to give 2, a root of X^2-4.
			Assert.Equal("2", Aplicar("Root", "'X'", "'X^2-4'", "3"));
			Assert.Equal("F(Y)=Y^2", Aplicar("Func", "'Y^2'", "'Y'"));
		}
	}
}
