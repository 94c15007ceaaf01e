using System;
using System.Collections;

namespace SmartSciCalc
{
	/// <summary>
	/// A variable of this type indicates that an exception occurred and that 
	/// its value is unknown. Used in intution mode.
	/// It just override toString() and toDouble() from EntradaStack so that
	/// GUI prints somthing right in the screen and mathematical operations
	/// give a right result.
	/// </summary>
	public class EntradaException:EntradaStack
	{
		/// <summary>
		/// Stored so ToString can show it; the value is never recoverable, so it is dropped when
		/// contents are saved.
		/// </summary>
		public Exception exception;
		public EntradaException ( Exception e )
		{
			exception = e;
		}
		public override string ToString()
		{
			return "**"+exception.ToString()+"**";
		}
		public override string ToStringRecoverable()
		{
			return null;
		}
	}

	/// <summary>
	/// Holds the saved text of a memory and parses it only when first used, then replaces itself in
	/// form.memorias with the parsed value.
	/// </summary>
	public class EntradaScriptDelayed : EntradaStack
	{
		public string valor;
		public string key;
		public EntradaScriptDelayed(string v, string k)
		{
			valor = v;
			key = k;
		}
		public override string ToStringRecoverable()
		{			
			return valor;
		}
		public override bool pushedInStack(FormCalc form)
		{
			EntradaStack val = SetMemory(form);
			// The parsed value is placed in register 0 of a newly pushed slot rather than going
			// through pushStack.
			form.push(); // es una operacion complicada, hay que apilarla
			form.SetReg(0,val);
			return true;
		}
		public EntradaStack SetMemory(FormCalc form)
		{
			form.DoWait();
			try
			{
			EntradaStack val = EntradaStack.FromString(valor);
 			// Remove before assignment so the delayed entry under this key is replaced by the real
 			// value.
 			form.memorias.Remove(key);
 			form.memorias[key] = val;
			return val;
			}
			finally
			{
			form.TerminateWait();
			}
		}
		public override bool GetFromMemoria(FormCalc form)
		{
			EntradaStack val = SetMemory(form);
			return val.GetFromMemoria(form);
		}
	}

	/// <summary>
	/// A type EntradaNull can be used by scripts to indicate the abscense of value.
	/// For example a get to a map where the key does not exist would return this type
	/// of object
	/// </summary>
	public class EntradaNull:EntradaStack
	{
		public override string ToString()
		{
			return "<null>";
		}
		public override bool IsIgual(EntradaStack s)
		{
			if ( s is EntradaNull ) return true;
			return false;
		}
	}

	/// <summary>
	/// Summary description for Iterador.
	/// This class can be used to build desired iterators
	/// and return them in scripts. It can be useful for scripts that 
	/// create a new string and wants to iterator over the resulting
	/// tokens
	/// </summary>
	public abstract class Iterador:EntradaStack
	{
		public override string ToString()
		{
			return "<Iterator>";
		}
		public override string ToStringRecoverable()
		{
			return null;
		}

		/// <summary>
		/// Returns the iterator inner object in the first position. 
		/// Generally returns a new EntradaStack that represents the state
		/// of the iterator inner object (for example, a enumaration)
		/// </summary>
		public abstract EntradaStack First();

		/// <summary>
		/// Returns the current object (not the one of the first)
		/// </summary>
		public abstract EntradaStack Next();

		/// <summary>
		/// Returns true is the current object is the last (not the first)
		/// </summary>
		public abstract bool AtEnd();
		/// <summary>
		/// Method names offered to scripts; EvalMethod matches them without regard to case.
		/// </summary>
		public static string[] metodos = { "First", "Next", "AtEnd" };
		public override bool EvalMethod(string op, FormCalc form)
		{
			switch (op.ToLower())
			{
				case "first":
					form.pushStack(First());
					return true;
				case "next":
					form.pushStack(Next());
					return true;
				case "atend":
					form.pushStack(AtEnd()?1:0);
					return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Summary description for IteradorArray.
	/// Concrete iterator that handles EntradaArrays
	/// </summary>
	public class IteradorArray:Iterador
	{
		public int idx;
		public EntradaArray array;
		public IteradorArray( EntradaArray a )
		{
			array = a;
			idx = 0;
		}
		/// <summary>
		/// Returns null on an empty array, so callers must test AtEnd or null before using the
		/// element.
		/// </summary>
		public override EntradaStack First()
		{
			idx = 0;
			if ( array.Count() > 0 )
				return array[idx];
			// else return null
			return null;
		}
		public override EntradaStack Next()
		{
			// Next advances before reading, so after the last element idx equals Count and AtEnd
			// becomes true.
			idx++;			
			if ( idx < array.Count() )
				return array[idx];
			return null;
		}
		public override bool AtEnd()
		{
			return idx >= array.Count();
		}
	}

	/// <summary>
	/// A timer EntradaStack. Can be used to have a timer handler in SmartScript. Can set 
	/// the interval, the code timer and can be enabled or disable.
	/// </summary>
	public class EntradaTimer:EntradaStack
	{
		public override string ToString()
		{
			return "<Timer>";
		}
		public EntradaStack code;

		private class MyTimer:System.Windows.Forms.Timer 
		{
			public EntradaTimer timer;
			public MyTimer( EntradaTimer t)
			{
				timer = t;				
			}
		}

		private MyTimer timer;
		private double timeSpan;

		public Hashtable variables = new Hashtable();

		/// <summary>
		/// The timer starts running as soon as it is constructed.
		/// </summary>
		public EntradaTimer(double ts, EntradaStack c)
		{
			StartTimer(ts,c);
		}

		/// <summary>
		/// A running timer is stopped first, so only one runs the code.
		/// </summary>
		protected void StartTimer (double ts, EntradaStack c )
		{
		    EndTimer();
		    timer = new MyTimer(this);
			// Interval is in milliseconds and truncated to int.
			timer.Interval = (int)ts;
			code = c;
			timeSpan = ts;
			timer.Enabled = true;
			timer.Tick += new EventHandler(TimerEventProcessor);
		}

		protected void EndTimer ()
		{
			if ( timer != null )
			{
				timer.Dispose();
				timer = null;
			}
		}

		protected static void TimerEventProcessor ( Object myobject,
			EventArgs  argumentos)
		{
			// Ticks run the code only while Debuger.noError is zero; otherwise they are silently
			// skipped.
			if ( Debuger.noError == 0 )
			{
				MyTimer myTimer = (MyTimer)myobject;
				FormCalc form = FormCalc.theFormCalc;
				// The timer itself is pushed first so the handler code can reach its variables
				// with Sto and Rcl.
				form.pushStack(myTimer.timer);
				myTimer.timer.code.Eval(form);			
			}
		}

		public static string[] metodos = { "Interval", "Code", "Sto", "Rcl", "Enabled" };
		public override void BuildGrupoFunciones(GrupoFunciones g)
		{
			g.SetFunciones(metodos);
		}
		public override bool EvalMethod(string op, FormCalc form)
		{
			switch ( op.ToUpper() )
			{
				case "INTERVAL":
				{
					// Each method first pops its own name, then its arguments, in that order.
					form.popStack(); // Pop "INTERVAL";
					double interv = form.popStack().ToDouble();
					// A stopped timer keeps the interval for the next enable.
					if ( timer != null )
						timer.Interval = (int)interv;
					timeSpan = interv;
					return true;
				}
				case "CODE":
				{
					form.popStack();
					code=form.popStack();
					return true;
				}
				case "ENABLED":
				{
					form.popStack();
					bool v = form.popStack().ToDouble() != 0;
					// Re-enabling restarts with the last interval given.
					if ( v )
						StartTimer(timeSpan,code);
					else
						EndTimer();
					return true;
				}
				case "STO":
				{
					form.popStack();
					string variable = form.popStack().ToString();
					EntradaStack valor = form.popStack();
					if ( variables.ContainsKey(variable) )
						variables.Remove(variable);
					variables.Add(variable, valor);
					return true;
				}
				case "RCL":
				{
					form.popStack();
					string variable = form.popStack().ToString();
					// An unknown variable pushes null because the Hashtable indexer returns null
					// for missing keys.
					form.pushStack((EntradaStack)variables[variable]);
					return true;
				}
			}
			return false;
		}
	}
}
