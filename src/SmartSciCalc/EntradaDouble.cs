using System;
using System.Drawing;

namespace SmartSciCalc
{
	/// <summary>
	/// A real number. It is shown in the current base when it is an integer, as a fraction when
	/// fractions are on, and otherwise in the normal format, or the reduced one inside matrices
	/// and expressions.
	/// </summary>
	public class EntradaDouble : EntradaStack
	{
		public static bool bMostrarFracciones = false;
		public double valor;

		public EntradaDouble(double v)
		{
			valor = v;
		}
		public EntradaDouble(bool b)
		{
			valor = b ? 1 : 0;
		}
		public override double ToDouble()
		{
			return valor;
		}
		public override double ToRadianes()
		{
			return FormCalc.modoAngulo == FormCalc.ModoAngulo.ModoSexagesimal ? FormCalc.RAD(valor) : valor;
		}
		public override bool IsReal()
		{
			return true;
		}
		public override EntradaStack Clone()
		{
			return (EntradaStack)MemberwiseClone();
		}
		public override bool IsInteger()
		{
			return !double.IsInfinity(valor) && Math.Floor(valor) == valor;
		}
		public override bool IsIgual(EntradaStack s)
		{
			return s.IsReal() && s.ToDouble() == valor;
		}
		public override EntradaStack Abs()
		{
			return new EntradaDouble(Math.Abs(valor));
		}
		public override Parser.ValorStack AsValorStack()
		{
			return new Parser.ValorStack(valor);
		}
		public override string ToString()
		{
			if ( FormCalc.baseNumerica != 10 && IsInteger() )
				return EntradaInteger.EnBase((long)valor, FormCalc.baseNumerica);
			double n = 0, d = 0;
			if ( bMostrarFracciones && Primos.FraccionSimplificada(valor, ref n, ref d) && d != 1 )
				return FormCalc.StdNumber(n) + "/" + FormCalc.StdNumber(d);
			return RenderExpresion.bReducedNumbers ? FormCalc.ReducedNumber(valor) : FormCalc.StdNumber(valor);
		}
		public override string ToStringRecoverable()
		{
			return valor.ToString("R", FormCalc.nfi);
		}
		public override SizeClip GetSize(Graphics g, object c)
		{
			return new SizeClip(g.MeasureString(ToString(), RenderExpresion.GetFont()).ToSize());
		}
		public override bool Draw(Graphics g, Rectangle rect, SizeClip size, Alineacion a, object n, Color fondo)
		{
			g.FillRectangle(new SolidBrush(fondo), rect);
			Rectangle r = RenderExpresion.ComputeDrawRect(rect, size, a);
			g.DrawString(ToString(), RenderExpresion.GetFont(), RenderExpresion.blackBrush, r.X, r.Y);
			return true;
		}
	}

	/// <summary>
	/// An integer typed as #digits_B, where B names the base (H, D, O, B, or C for the current
	/// one); it is shown and saved in that form in the current base.
	/// </summary>
	public class EntradaInteger : EntradaDouble
	{
		public const string digitos = "0123456789ABCDEFGHIJK";

		public EntradaInteger(long v) : base(v)
		{
		}
		public static string EnBase(long v, int b)
		{
			string s = "";
			long a = Math.Abs(v);
			do
			{
				s = digitos[(int)(a % b)] + s;
				a /= b;
			}
			while ( a > 0 );
			return (v < 0 ? "-" : "") + s;
		}
		public override string ToString()
		{
			string sufijo;
			switch ( FormCalc.baseNumerica )
			{
				case 16: sufijo = "H"; break;
				case 10: sufijo = "D"; break;
				case 8: sufijo = "O"; break;
				case 2: sufijo = "B"; break;
				default: sufijo = "C"; break;
			}
			return "#" + EnBase((long)valor, FormCalc.baseNumerica) + "_" + sufijo;
		}
		public override string ToStringRecoverable()
		{
			return ToString();
		}
	}
}
