using System.Windows.Forms;
using Xunit;

namespace SmartSciCalc.Tests
{
	public class ArranqueTests
	{
		[Fact]
		public void StartsAndDividesTwelveByThree()
		{
			FormCalc f = Calc.Nueva();
			Assert.Equal("Op", f.calcEntry.FunctionGroup.Text);
			Calc.Numero(f, "12");
			Calc.Numero(f, "3");
			Calc.Tecla(f, Keys.Right);
			Calc.Tecla(f, Keys.Right);
			Assert.Equal("/", f.calcEntry.LabelFunction.Text);
			Calc.Tecla(f, Keys.Enter);
			Assert.Equal("4", Calc.Cima(f));
		}
	}
}
