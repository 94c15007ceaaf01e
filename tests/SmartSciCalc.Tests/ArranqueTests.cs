/*
 * A second FormCalc must find the stack that StoreMemories saved. Two numbers are saved, the new
 * form is made without clearing state, and two Right presses move the function to /, giving 12/3 =
 * 4.
 */
using System.Windows.Forms;
using Xunit;

namespace SmartSciCalc.Tests
{
	public class ArranqueTests
	{
		[Fact]
		public void StartsSavesOnDoneAndTheNextStartDividesTheSavedNumbers()
		{
			FormCalc f = Calc.Nueva();
			Assert.Equal("Op", f.calcEntry.FunctionGroup.Text);
			Calc.Numero(f, "12");
			Calc.Numero(f, "3");
			f.StoreMemories();
			Assert.True(System.IO.File.Exists(System.IO.Path.Combine(FormCalc.GetPath(), "Calc.xml")));
			f = Calc.Nueva(false);
			Assert.Equal("3", Calc.Cima(f));
			Assert.Equal("12", f.GetReg(1).ToString());
			Calc.Tecla(f, Keys.Right);
			Calc.Tecla(f, Keys.Right);
			Assert.Equal("/", f.calcEntry.LabelFunction.Text);
			Calc.Tecla(f, Keys.Enter);
			Assert.Equal("4", Calc.Cima(f));
		}
	}
}
