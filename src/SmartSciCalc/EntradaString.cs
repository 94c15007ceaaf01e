using System;

namespace SmartSciCalc
{
	/// <summary>
	/// A text entry, shown and saved between double quotes.
	/// </summary>
	public class EntradaString : EntradaStack
	{
		public string valor;

		public EntradaString(string s)
		{
			valor = s;
		}
		public override string ToString()
		{
			return "\"" + valor + "\"";
		}
		public override string ToUserString()
		{
			return valor;
		}
		public override bool IsIgual(EntradaStack s)
		{
			return s is EntradaString && ((EntradaString)s).valor == valor;
		}
	}

	/// <summary>
	/// A bare name, what FromString makes of text that is nothing else.
	/// </summary>
	public class EntradaNombre : EntradaStack
	{
		public string nombre;

		public EntradaNombre(string s)
		{
			nombre = s;
		}
		public override string ToString()
		{
			return nombre;
		}
		public override string AsNombre()
		{
			return nombre;
		}
		public override Parser.ValorStack AsValorStack()
		{
			return new Parser.ValorStack(nombre, Parser.TokenTipo.TokenIdentificador);
		}
	}
}
