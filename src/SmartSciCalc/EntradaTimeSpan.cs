using System;
using System.Xml;

namespace SmartSciCalc
{
	/// <summary>
	/// A span of time, what a date minus a date gives and what a date is moved by.
	/// </summary>
	public class EntradaTimeSpan : EntradaStack
	{
		public TimeSpan timeSpan;

		public EntradaTimeSpan()
		{
		}
		public EntradaTimeSpan(TimeSpan ts)
		{
			timeSpan = ts;
		}
		public override string ToString()
		{
			return string.Format("<{0}d{1}h{2}m{3}s>", timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
		}
		public override string ToStringRecoverable()
		{
			return "<EntradaTimeSpan>" + timeSpan.Ticks.ToString() + "</EntradaTimeSpan>";
		}
		public override bool BuildFromXML(XmlNode node)
		{
			timeSpan = new TimeSpan(long.Parse(node.InnerText));
			return true;
		}
		/// <summary>
		/// Pushes days, hours, minutes and seconds, the order TimeSpan reads them.
		/// </summary>
		public override void Expand(FormCalc form)
		{
			form.pushStack(timeSpan.Days);
			form.pushStack(timeSpan.Hours);
			form.pushStack(timeSpan.Minutes);
			form.pushStack(timeSpan.Seconds);
		}
	}
}
