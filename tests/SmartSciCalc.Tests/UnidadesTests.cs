/*
 * Checks units, constants, dates and spans, and angle conversions. A unit function pushes 1 of
 * that unit, and * attaches it to the number below. Convert rewrites the value below into the unit
 * on top. Extra units come from units.xml under FormCalc.GetPath(), and constants come with their
 * own labels.
 */
using Xunit;

namespace SmartSciCalc.Tests
{
	public class UnidadesTests
	{
		[Fact]
		public void UnitsTagMultiplyAndConvert()
		{
			FormCalc f = Calc.Nueva();
			Calc.Numero(f, "2");
			// 2 times 1 km is 2 km, and converting to m gives 2000 m. Adding 1 m gives 2001 m,
			// while adding a kilogram fails with ErrorCalcUnitMatch and keeps both operands.
			Calc.Funcion(f, "Units/Length", "kilometers");
			Assert.Equal("1 km", Calc.Cima(f));
			Calc.Funcion(f, "Op", "*");
			Assert.Equal("2 km", Calc.Cima(f));
			Calc.Funcion(f, "Units/Length", "meter");
			Calc.Funcion(f, "Units", "Convert");
			Assert.Equal("2000 m", Calc.Cima(f));
			Calc.Funcion(f, "Units/Length", "meter");
			Calc.Funcion(f, "Op", "+");
			Assert.Equal("2001 m", Calc.Cima(f));
			Calc.Funcion(f, "Units/Mass", "Kilogram");
			var cajas = Calc.Dialogos(f, () => Calc.Funcion(f, "Op", "+"));
			Assert.Contains(cajas, c => c.Contains("ErrorCalcUnitMatch"));
			Assert.Equal(2, f.SizeStack());
		}

		[Fact]
		public void AUnitsFileReadsItsFactorsWithAPointInAnyCulture()
		{
			string archivo = System.IO.Path.Combine(FormCalc.GetPath(), "units.xml");
			// The factor is written with a point. Running under es-ES, whose decimal separator is
			// a comma, checks that 1 span still converts to 0.2286 m. The finally block restores
			// the culture and deletes the file for later tests.
			System.IO.File.WriteAllText(archivo, "<?xml version=\"1.0\"?><units><unit cat=\"Length\" name=\"span\" short=\"span\" units=\"0.2286\"/></units>");
			var cultura = System.Threading.Thread.CurrentThread.CurrentCulture;
			try
			{
				System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("es-ES");
				FormCalc f = Calc.Nueva();
				Calc.Numero(f, "1");
				Calc.Funcion(f, "Units/Length", "span");
				Calc.Funcion(f, "Units/Length", "meter");
				Calc.Funcion(f, "Units", "Convert");
				Assert.Equal(0.2286, f.GetReg(0).ToDouble(), 9);
			}
			finally
			{
				System.Threading.Thread.CurrentThread.CurrentCulture = cultura;
				System.IO.File.Delete(archivo);
			}
		}

		[Fact]
		public void ConstantsComeFromConstantsXmlWithTheirUnits()
		{
			FormCalc f = Calc.Nueva();
			// A constant pushes its value with its unit, and its label adds the unit words, while
			// NA's label has none. GetConversion finds megawatts by its long name, and its short
			// name is MW.
			Calc.Funcion(f, "Units/Const/Universal", "c:Speed of light in vacuum");
			Assert.Equal("299792458 m/s", Calc.Cima(f));
			Assert.Equal("c:Speed of light in vacuum meters/second", f.GetReg(0).label);
			Calc.Funcion(f, "Units/Const/Atomic", "NA:Avogadro constant");
			Assert.Equal(6.02214076E23, f.GetReg(0).ToDouble());
			Assert.Equal("NA:Avogadro constant", f.GetReg(0).label);
			Assert.Equal("MW", CategoriaConversion.GetConversion("megawatts").nombreCorto);
		}

		[Fact]
		public void DatesAndSpansAreMadeMovedAndTakenApart()
		{
			FormCalc f = Calc.Nueva();
			// Six numbers build a date from year down to second. Four numbers build a span of 1
			// day 2 hours, which moves 15 Jan 10:30 to 16 Jan 12:30.
			foreach ( string n in new[] { "2024", "1", "15", "10", "30", "0" } )
				Calc.Numero(f, n);
			Calc.Funcion(f, "More/Time functions", "DateTime");
			Assert.Equal("[2024/01/15 10:30:00]", Calc.Cima(f));
			Calc.Funcion(f, "Stack", "Dup");
			foreach ( string n in new[] { "1", "2", "0", "0" } )
				Calc.Numero(f, n);
			Calc.Funcion(f, "More/Time functions", "TimeSpan");
			Calc.Funcion(f, "Op", "+");
			Assert.Equal("[2024/01/16 12:30:00]", Calc.Cima(f));
			Calc.Funcion(f, "Stack", "Swap");
			// Subtracting gives the span back. Expand splits it into 1, 2, 0, 0 with seconds on
			// top, so the days sit at index 3.
			Calc.Funcion(f, "Op", "-");
			Assert.Equal("<1d2h0m0s>", Calc.Cima(f));
			Calc.Funcion(f, "More/Time functions", "Expand");
			Assert.Equal("0", Calc.Cima(f));
			Assert.Equal("1", f.GetReg(3).ToString());
			f.registros.Clear();
			foreach ( string n in new[] { "2024", "1", "15", "10", "30", "0" } )
				Calc.Numero(f, n);
			Calc.Funcion(f, "More/Time functions", "DateTime");
			Calc.Funcion(f, "Stack", "Dup");
			// 15 January 2024 is a Monday, which DayOfWeek gives as 1, and it is day 15 of the
			// year.
			Calc.Funcion(f, "More/Time functions", "DayOfWeek");
			Assert.Equal("1", Calc.Cima(f));
			Calc.Funcion(f, "Stack", "Drop");
			Calc.Funcion(f, "Stack", "Dup");
			Calc.Funcion(f, "More/Time functions", "DayOfYear");
			Assert.Equal("15", Calc.Cima(f));
			Calc.Funcion(f, "Stack", "Drop");
			Calc.Funcion(f, "Stack", "Dup");
			Calc.Funcion(f, "More/Time functions", "GetUTCOffset");
			Assert.IsType<EntradaTimeSpan>(f.GetReg(0));
			Calc.Funcion(f, "Stack", "Drop");
			Calc.Funcion(f, "More/Time functions", "IsDaylightSavingTime");
			Assert.True(f.GetReg(0).IsInteger());
		}

		[Fact]
		public void DegreesMinutesSecondsBothWays()
		{
			FormCalc f = Calc.Nueva();
			Calc.Numero(f, "10.5");
			// ->grd turns decimal degrees into degrees.minutes: 0.5° is 30', giving 10.30, and
			// 0.25° is 15', giving 10.15.
			Calc.Funcion(f, "Func", "->grd");
			Assert.Equal(10.30, f.GetReg(0).ToDouble(), 9);
			Calc.Numero(f, "10.25");
			Calc.Funcion(f, "Func", "->grd");
			Assert.Equal(10.15, f.GetReg(0).ToDouble(), 9);
			Calc.Numero(f, "10.29");
			// grd-> reads 10.29 as 10° 29'. Since 29/60 = 0.48333, that gives 10.48333.
			Calc.Funcion(f, "Func", "grd->");
			Assert.Equal(10.483333333, f.GetReg(0).ToDouble(), 8);
		}
	}
}
