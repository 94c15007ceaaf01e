/*
 * A deferred check recorded by Pattern.MatchRec: the condition name, the matched value, and either
 * a variable name ("notcontains") or the pattern node ("derv").
 */
using System.Windows.Forms;

namespace SmartSciCalc
{
	using Parser;

	public class PostCondicion
	{
		public string condicion;
		public string variable;
		public ValorStack valor;
		public ValorStack expresion;

		public PostCondicion(string c, string var, ValorStack v)
		{
			condicion = c;
			variable = var;
			valor = v;
			expresion = null;
		}

		public PostCondicion(string c, ValorStack e, ValorStack v)
		{
			condicion = c;
			variable = null;
			valor = v;
			expresion = e;
		}
	}

}
