/*
 * Lists variables as name and value rows. Subclasses pick the table, either the current stack
 * frame's variables or the calculator's global memorias, and Refill runs on each OnSetStackFrame.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using Parser;

namespace SmartSciCalc
{

	public abstract class ViewVarFrame : ListView,IViewFrame
	{
		public ViewVarFrame()
		{		
			Font = new Font("Nina", 7.2F, FontStyle.Regular);
			Columns.Add("Var",60,HorizontalAlignment.Left);
			Columns.Add("Value",400,HorizontalAlignment.Left);
			View = View.Details;
		}
		public abstract Hashtable GetVarFrame();
		public void Refill()
		{
			Items.Clear();
			ArrayList names = new ArrayList();
			Hashtable local = GetVarFrame();
			foreach(string k in local.Keys)
				names.Add(k);

			// Keys are copied out and sorted so that rows come out alphabetically rather than in
			// hash order; null values get no row.
			names.Sort();

			foreach(string key in names)
			{
				EntradaStack v = ((EntradaStack)local[key]);
				if(v != null)
					Items.Add(new ListViewItem(new string[] {key,v.ToString()}));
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
	public class ViewVarFrameLocal : ViewVarFrame
	{
		private Debuger debuger;
		public ViewVarFrameLocal(Debuger debug) : base()
		{
			debuger = debug;
		}
		public override Hashtable GetVarFrame()
		{
			// StackFrame's implicit conversion to VarFrame supplies the frame's variables,
			// returned as the Hashtable that Refill reads.
			return (VarFrame)debuger.currentStackFrame;
		}
	}
	public class ViewVarFrameGlobal : ViewVarFrame
	{
		private Debuger debuger;
		public ViewVarFrameGlobal(Debuger debug) : base()
		{
			debuger = debug; 
		}
		public override Hashtable GetVarFrame()
		{			
			return FormCalc.theFormCalc.memorias;
		}
	}
}
