using System;
using System.Windows.Forms;

namespace SmartSciCalc
{
	/// <summary>
	/// One line of the History list: an entry, kept to be pushed again, or a function that was
	/// applied.
	/// </summary>
	public class TrazaOp : ListViewItem
	{
		public string funcion;
		public EntradaStack entrada;

		public TrazaOp(string s) : base(s)
		{
			funcion = s;
		}
		public TrazaOp(EntradaStack s) : this(s.ToString())
		{
			entrada = s.Clone();
		}
		public override string ToString()
		{
			return funcion;
		}
	}
}
