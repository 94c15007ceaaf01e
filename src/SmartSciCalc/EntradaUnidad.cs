using System;
using System.Xml;

namespace SmartSciCalc
{
	/// <summary>
	/// A quantity with a unit. The value is held in SI units and shown in the unit.
	/// </summary>
	public class EntradaUnidad : EntradaDouble
	{
		public Conversion units;

		public EntradaUnidad() : base(0)
		{
		}
		public EntradaUnidad(double v, Conversion c) : base(v)
		{
			units = c;
		}
		public override Conversion GetUnits()
		{
			return units;
		}
		public override string ToString()
		{
			return new EntradaDouble(units.Convert(valor)).ToString() + " " + units.nombreCorto;
		}
		public override string ToStringRecoverable()
		{
			return "<EntradaUnidad units='" + units.nombre + "'>" + base.ToStringRecoverable() + "</EntradaUnidad>";
		}
		public override bool BuildFromXML(XmlNode node)
		{
			valor = double.Parse(node.InnerText, FormCalc.nfi);
			units = CategoriaConversion.GetConversion(node.Attributes["units"].Value);
			return units != null;
		}
	}
}
