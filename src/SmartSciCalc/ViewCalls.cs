/*
 * Shows the debugger's call stack in one column, refilled on each OnSetStackFrame from the last
 * stack entry to the first, with each frame shown through its code block's ToString.
 */
using System.Windows.Forms;
using Parser;

namespace SmartSciCalc
{
	public class ViewCalls : ListView,IViewFrame
	{
		private Debuger debuger;
		public ViewCalls(Debuger debug)
		{
			debuger = debug;
			Columns.Add("Function",200,HorizontalAlignment.Left);
			View = View.Details;
		}
		public void Refill()
		{
			Items.Clear();
			for(int i = debuger.stack.Count-1;i >= 0;i--)
			{
				ValorStack vs = (StackFrame)debuger.stack[i];
				Items.Add(new ListViewItem(vs.ToString()));
			}
		}
		public void OnStop()
		{
			
		}

		public void OnSetStackFrame(StackFrame frame)
		{
			Refill();
		}
		
		

	}
}
