using System;
using System.Drawing;

namespace SmartSciCalc
{
	/// <summary>
	/// A symbolic expression, 'X^2+3*X', held as the tree the parser makes of it.
	/// </summary>
	public class EntradaExpresion : EntradaStack
	{
		public Parser.ValorStack valor;

		public EntradaExpresion(Parser.ValorStack v)
		{
			valor = v;
		}
		public EntradaExpresion(string s)
		{
			valor = Parser.Parser.parseString(s);
		}
		public bool IsNombre()
		{
			string nombre = "";
			return IsNombre(ref nombre);
		}
		/// <summary>
		/// True when the expression is a single name, which is then written to nombre.
		/// </summary>
		public bool IsNombre(ref string nombre)
		{
			if ( valor == null || valor.tipo != Parser.TokenTipo.TokenIdentificador || (valor.hijos != null && valor.hijos.Length > 0) )
				return false;
			nombre = valor.token;
			return true;
		}
		public string GetExpresion()
		{
			return Parser.ValorStack.AsString(valor);
		}
		public override string ToString()
		{
			return "'" + GetExpresion() + "'";
		}
		public override bool IsExpresion()
		{
			return true;
		}
		public override Parser.ValorStack AsValorStack()
		{
			return valor;
		}
		public override string AsNombre()
		{
			string nombre = "";
			if ( IsNombre(ref nombre) )
				return nombre;
			return base.AsNombre();
		}
		public override EntradaStack Clone()
		{
			return new EntradaExpresion(valor.Clone());
		}
		public override EntradaStack Eval(FormCalc form)
		{
			return form.Eval(valor);
		}
		public override EntradaStack Simplify(FormCalc form, string s)
		{
			// A derivative is worked out by the DERV rules, and its result then simplified by s.
			bool aplicada = false;
			valor = Rules.Simplify(form, Rules.Simplify(form, valor, s, ref aplicada), s, ref aplicada);
			return this;
		}
		public override EntradaStack Replace(EntradaStack que, EntradaStack por)
		{
			return new EntradaExpresion(valor.Clone().Replace(que.AsValorStack(), por.AsValorStack()));
		}
		public override SizeClip GetSize(Graphics g, object c)
		{
			return RenderExpresion.GetSize(valor, g, c);
		}
		public override bool Draw(Graphics g, Rectangle rect, SizeClip size, Alineacion a, object n, Color fondo)
		{
			return RenderExpresion.Draw(valor, g, rect, size, a, n, fondo);
		}
	}

	/// <summary>
	/// A program, « ... », held as a code node that FormCalc.Eval runs with its own locals.
	/// </summary>
	public class EntradaScript : EntradaStack
	{
		public Parser.ValorStack script;

		public EntradaScript(Parser.ValorStack v)
		{
			script = new Parser.ValorStack(v.token, Parser.TokenTipo.TokenCode, v.hijos);
		}
		public EntradaScript()
		{
		}
		public EntradaScript(string s)
		{
			script = Parser.Parser.parseString(s);
		}
		public override string ToString()
		{
			return Parser.ValorStack.AsString(script).Trim();
		}
		/// <summary>
		/// Saved as XML, escaped, since a program may hold a &lt; comparison.
		/// </summary>
		public override string ToStringRecoverable()
		{
			return "<EntradaScript>" + System.Security.SecurityElement.Escape(ToString()) + "</EntradaScript>";
		}
		public override bool BuildFromXML(System.Xml.XmlNode node)
		{
			script = Parser.Parser.parseString(node.InnerText);
			return true;
		}
		public override EntradaStack Eval(FormCalc form)
		{
			return form.Eval(script);
		}
		public override bool GetFromMemoria(FormCalc form)
		{
			Eval(form);
			return true;
		}
	}
}
