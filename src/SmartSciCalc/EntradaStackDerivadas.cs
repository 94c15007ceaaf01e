/*
 * Collection, elapsed-time and date entries built on EntradaStack. EntradaMap keys a Hashtable by
 * each key's AsKey text, and EntradaArray wraps an ArrayList. Both save themselves as XML through
 * ToStringRecoverable, which EntradaStack.FromString sends back to their BuildFromXML, each
 * element passing through FromString again. Their GetIterator results serve scripts and the base
 * Simplify. EntradaLapso reports the time since a start instant, so its value changes on every
 * read, while EntradaDateTime holds a fixed instant that Op combines with EntradaTimeSpan.
 */
using System ;
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Xml;
namespace SmartSciCalc
{
	/// <summary>
	/// Summary description for EntradaMap.
	/// EntradaMap is an encapsulation for Hashtable
	/// </summary>
	public class EntradaMap : EntradaStack
	{
		public Hashtable map ;

		/// <summary>
		/// A missing key reads as null, and different entries with the same AsKey text share one
		/// slot.
		/// </summary>
		public EntradaStack this[EntradaStack key]
		{
			get { return (EntradaStack)map[key.AsKey()]; }
			set { map[key.AsKey()] = value; }
		}

		public EntradaMap ()
		{
			map = new Hashtable();
		}

		public override EntradaStack Get(EntradaStack key )
		{
			return (EntradaStack)map[key.AsKey()];
		}

		public override void Set(EntradaStack key, EntradaStack valor )
		{
			map[key.AsKey()] = valor;
		}

		/// <summary>
		/// Pushes one [key, value] array per entry, in Hashtable order, then the count. Example:
		/// {a-&gt;1} pushes {"a",1} and then 1.
		/// </summary>
		public override void Expand(FormCalc form)
		{
			int n = 0;
			foreach ( string s in map.Keys )
			{
				EntradaArray ex = new EntradaArray();
				ex.Add(new EntradaString(s));
				ex.Add((EntradaStack)map[s]);
				form.pushStack(ex);
				n++;
			}
			form.pushStack(n);
		}
		public override Iterador GetIterator() { return new IteradorMap(this); }
		public override string ToString ( )
		{
			return ToString(20);
		}

		/// <summary>
		/// Stops after the first pair that takes the text past the limit, without adding "..."; a
		/// limit of 0 or less prints every pair. ToString uses 20, so usually only the first pair
		/// or two are shown.
		/// </summary>
		public override string ToString(int limit)
		{
			string valor = "MAP:{";
			foreach ( string k in map.Keys)
			{
				valor += "["+k+" -> " + map[k].ToString()+"]";
				if ( limit > 0 && valor.Length > limit )
					break;
			}
			valor += "}";
			return valor;
		}


		/// <summary>
		/// Keys are saved in the key element and each value's own recoverable text in the value
		/// element.
		/// </summary>
		public override string ToStringRecoverable()
		{
			string valor = "<"+this.GetType().Name + "><objects>";
			foreach ( string k in map.Keys)
			{
				// Keys are escaped, so a key containing '<' or '&' reloads.
				valor += "<item><key>"+System.Security.SecurityElement.Escape(k)+"</key><value>"+((EntradaStack)map[k]).ToStringRecoverable()+"</value></item>";				
			}
			valor += "</objects></" + this.GetType().Name + ">";
			return valor;
		}
		public override bool BuildFromXML(XmlNode node)
		{
			// InnerText unescapes the key, and InnerXml keeps the value's markup, so nested maps
			// and arrays reach FromString whole.
			XmlNode list = node.ChildNodes.Item(0); // object
			for ( int i = 0; i < list.ChildNodes.Count; i++ )
			{
				XmlNode hijo = list.ChildNodes.Item(i);
				string key=hijo.ChildNodes.Item(0).InnerText;
				EntradaStack val=EntradaStack.FromString(hijo.ChildNodes.Item(1).InnerXml);
				map[key]=val;
			}
			return true;
		}
	}

	/// <summary>
	/// Possible iterator for EntradaMap 
	/// </summary>
	public class IteradorMap:Iterador
	{
		/// <summary>
		/// Yields the keys as EntradaString, not the values; values are read with Get.
		/// </summary>
		public EntradaMap map;
		/// <summary>
		/// Created once in the constructor and reset by First; a Hashtable enumerator throws if the
		/// map changes after it is created.
		/// </summary>
		System.Collections.IDictionaryEnumerator enumerator;
		/// <summary>
		/// Set true once MoveNext finds no more entries.
		/// </summary>
		bool fin;

		public IteradorMap( EntradaMap a)
		{
			map = a;
			enumerator = a.map.GetEnumerator();
		}
		public override EntradaStack First()
		{
			enumerator.Reset();
			if ( enumerator.MoveNext() )
			{
				fin = false;
				return new EntradaString((string)enumerator.Key);
			}
			fin = true;
			return null;
		}
		public override EntradaStack Next()
		{
			if ( enumerator.MoveNext() ) // apunta al elemento actual
				return new EntradaString((string)enumerator.Key);
			fin = true;
			return null;
		}
		public override bool AtEnd()
		{
			return fin;
		}
	}

	/// <summary>
	/// Summary description for EntradaArray.
	/// An EntradaArray encapsulates an ArrayList
	/// </summary>
	public class EntradaArray : EntradaStack // No debe ser derivado de vector
	{
		public ArrayList entradas;

 		public EntradaStack this[int idx]
		{
			get { return (EntradaStack)entradas[idx]; }
			set { entradas[idx] = value; }
		}		

		public EntradaArray()
		{
			entradas = new ArrayList();
		}

		public override EntradaStack Size()
		{
			return new EntradaDouble(entradas.Count);
		}

		public static string[] metodos = { "Add", "AddHead", "Remove" };
		/// <summary>
		/// Each case first pops the top entry and then its argument, changes the list in place and
		/// pushes the same array back.
		/// </summary>
		public override bool EvalMethod(string op, FormCalc form)
		{
			switch ( op.ToUpper() )
			{
				case "ADD":
				{
					form.popStack();
					EntradaStack valor = form.popStack();
					entradas.Add(valor);
					form.pushStack(this);	
					return true;
				}
				case "ADDHEAD":
				{
					form.popStack();
					EntradaStack valor = form.popStack();
					entradas.Insert(0,valor);
					form.pushStack(this);	
					return true;
				}
				case "REMOVE":
				{
					form.popStack();
					// The argument is an index, not a count; ToInteger reports non-integers, and
					// RemoveAt throws when the index is out of range.
					int numElems = form.popStack().ToInteger();
					entradas.RemoveAt(numElems);
					form.pushStack(this);	
					return true;
				}
			}
			return false;
		}

		public System.Collections.IEnumerator GetEnumerator ()
		{
			return entradas.GetEnumerator();
		}

		public override EntradaStack Get(EntradaStack key )
		{
			
			// The explicit cast truncates without checking IsInteger, so a key of 1.7 reads index
			// 1.
			int i = (int)key;
			return (EntradaStack)entradas[i];
		}

		public override void Set(EntradaStack key, EntradaStack valor )
		{
			int i = (int)key;
			SetAt(i,valor);
		}

		public override Iterador GetIterator() { return new IteradorArray(this); }

		/// <summary>
		/// Elements are pushed in order and then the count: {a,b} pushes a, b and then 2.
		/// </summary>
		public override void Expand(FormCalc form)
		{
			for ( int i = 0; i < entradas.Count; i++ )
			{
				form.pushStack((EntradaStack)entradas[i]);
			}
			form.pushStack(entradas.Count);
		}
		/// <summary>
		/// Each element is copied through its own Clone, and the base Clone shares the instance, so
		/// leaf values may be shared between the copies.
		/// </summary>
		public override EntradaStack Clone()
		{
			EntradaArray nueva = new EntradaArray();
			foreach ( EntradaStack s in entradas )
			{
				nueva.Add(s.Clone());
			}
			return nueva;	
		}

		/// <summary>
		/// Accepts any object, but the indexer, Get and the string methods cast elements to
		/// EntradaStack.
		/// </summary>
		public EntradaArray Add(object o)
		{
			entradas.Add(o);
			return this;
		}
		public void Clear()
		{
			entradas.Clear();
		}

		public int Count()
		{
			return entradas.Count;
		}

		public EntradaStack GetAt(int i)
		{
			return (EntradaStack)entradas[i];
		}

		public void SetAt(int i, EntradaStack s)
		{
			entradas[i] = s;
		}

		/// <summary>
		/// A limit of 0 or less prints everything; otherwise "..." is added once the text passes
		/// the limit. ToString uses 512.
		/// </summary>
		public override string ToString(int limit)
		{
			if ( entradas == null ) return "{}";
			string sol="{";
			for (int i = 0; i < entradas.Count; i++)
			{
				sol += entradas[i].ToString();
				if ( i < entradas.Count -1)
					sol += ",";
				if ( limit > 0 && sol.Length > limit )
				{
					sol += "...";
					break;
				}
			}
			sol += "}";
			return sol;
		}
		public override string ToString()
		{
			return ToString(512);
		}
		/// <summary>
		/// The idx attribute is informational: BuildFromXML restores elements in document order.
		/// </summary>
		public override string ToStringRecoverable()
		{
			string valor = "<"+this.GetType().Name + "><objects>";
			for ( int i = 0; i < entradas.Count; i++)
			{
				valor += "<object idx='"+i+"'>"+((EntradaStack)entradas[i]).ToStringRecoverable()+"</object>";
			}
			valor += "</objects></" + this.GetType().Name + ">";
			return valor;
		}
		public override bool BuildFromXML(XmlNode node)
		{
			XmlNode list = node.ChildNodes.Item(0); // object
			for ( int i = 0; i < list.ChildNodes.Count; i++ )
			{
				EntradaStack obj=EntradaStack.FromString(list.ChildNodes.Item(i).InnerXml);
				entradas.Add(obj);
			}
			return true;
		}
		public void Reset(){}
		public object Current { get { return null ; } }
		public bool MoveNext() { return false; }
	}

	/// <summary>
	/// Summary description for EntradaLapso.
	/// </summary>
	public class EntradaLapso : EntradaStack
	{
		/// <summary>
		/// Start instant; the value is the time elapsed since it, worked out again on every read.
		/// </summary>
		public DateTime startLapso;
		public EntradaLapso()
		{
			startLapso = DateTime.Now;
		}
		public EntradaLapso(DateTime dt)
		{
			startLapso = dt;
		}
		public override bool HotUpdate()
		{
			return true;
		}

		public override bool IsIgual(EntradaStack s)
		{
			return (s is EntradaLapso && ((EntradaLapso)s).startLapso == startLapso);
		}

		/// <summary>
		/// Example: a lapse started 1.5 s ago reads as 1500.
		/// </summary>
		public override double ToDouble()
		{
			TimeSpan t = (DateTime.Now-startLapso);
			return t.TotalMilliseconds;
		}

		/// <summary>
		/// Days come first although they are argument 3: 1 day, 2 h, 3 min and 4 s prints as
		/// &lt;1d2h3m4s&gt;.
		/// </summary>
		public override string ToString()
		{
			TimeSpan t = (DateTime.Now-startLapso);
			return string.Format("<{3}d{0}h{1}m{2}s>",t.Hours,t.Minutes,t.Seconds,t.Days);				
		}

		/// <summary>
		/// Saving the start ticks means a reloaded lapse keeps counting from the same start.
		/// </summary>
		public override string ToStringRecoverable()
		{
			return "<EntradaLapso>" + startLapso.Ticks.ToString() + "</EntradaLapso>";
		}
		public override bool BuildFromXML(XmlNode node)
		{
			startLapso = new DateTime(long.Parse(node.InnerText));
			return true;
		}
	}

	/// <summary>
	/// Summary description for Memoria.
	/// </summary>
	public class Memoria
	{
		public Memoria()
		{
		}
		public string nombre;
		public EntradaStack valor;
	}

	/// <summary>
	/// This is an new type of calculator expression, a DaTe
	/// object [year month day hour minute second].
	/// </summary>
	public class EntradaDateTime : EntradaStack
	{
		public DateTime dateTime;

		public EntradaDateTime()
		{
			dateTime = DateTime.Now;
		}
		public EntradaDateTime(DateTime dt)
		{
			dateTime = dt;
		}
		// the date is shown in [year month day hour minute second]
		public override string ToString()
		{
			return string.Format("[{0:0000}/{1:00}/{2:00} {3:00}:{4:00}:{5:00}]",
				dateTime.Year, dateTime.Month,dateTime.Day,dateTime.Hour,
				dateTime.Minute,dateTime.Second);				
		}
		/// <summary>
		/// Equal only to another date entry holding the same tick count.
		/// </summary>
		public override bool IsIgual(EntradaStack s)
		{
			return (s is EntradaDateTime && ((EntradaDateTime)s).dateTime == dateTime);
		}
		public override string ToStringRecoverable()
		{
			return "<EntradaDateTime>" + dateTime.Ticks.ToString() + "</EntradaDateTime>";
		}
		public override bool BuildFromXML(XmlNode node)
		{
			dateTime = new DateTime(long.Parse(node.InnerText));
			return true;
		}

		/// <summary>
		/// Pushes the six parts from year down to second, with no trailing count, unlike the
		/// collections' Expand.
		/// </summary>
		public override void Expand (FormCalc form)
		{
			form.pushStack(dateTime.Year);
			form.pushStack(dateTime.Month);
			form.pushStack(dateTime.Day);
			form.pushStack(dateTime.Hour);
			form.pushStack(dateTime.Minute);
			form.pushStack(dateTime.Second);
		}

		/// <summary>
		/// Adding a time span gives a later date, subtracting one an earlier date, and subtracting
		/// another date gives the difference as an EntradaTimeSpan. Every other operator or operand
		/// gives null, because the base Op is not called. Example: subtracting a date one hour
		/// earlier gives a one-hour span.
		/// </summary>
		public override EntradaStack Op(string op, EntradaStack param)
		{
			switch ( op )
			{
				case "+":
					if ( param is EntradaTimeSpan )
						return new EntradaDateTime(dateTime+((EntradaTimeSpan)param).timeSpan);
					break;
				case "-":
					if ( param is EntradaTimeSpan )
						return new EntradaDateTime(dateTime-((EntradaTimeSpan)param).timeSpan);
					else if ( param is EntradaDateTime )
						return new EntradaTimeSpan(dateTime-((EntradaDateTime)param).dateTime);
					break;
			}
			return null;
		}
	}
}
