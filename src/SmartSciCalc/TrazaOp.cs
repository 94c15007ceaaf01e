using System;
using System.Windows.Forms;

namespace SmartSciCalc
{
	/// <summary>
	/// One line of the History list: an entry or a function that was applied.
	/// </summary>
	public class TrazaOp : ListViewItem
	{
		public string funcion;

		public TrazaOp(string s) : base(s)
		{
			funcion = s;
		}
		public override string ToString()
		{
			return funcion;
		}
	}
}
