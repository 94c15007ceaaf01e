/*
 * A ValorStack leaf of type TokenObject whose ready-made EntradaStack is returned as-is.
 */
using System.Windows.Forms;


namespace Parser
{
	using SmartSciCalc;

	class ValorObject:ValorStack
	{
		public EntradaStack objeto;

		public ValorObject(EntradaStack v)
		{
			objeto = v;
			tipo = TokenTipo.TokenObject;
		}

		public override EntradaStack GetEntradaStack()
		{
			return objeto;
		}

	}
}
