/*
 * Keeps TokenRender values in a table keyed by int, together with the keys in the order Add
 * received them; the implicit conversions expose either collection.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using SmartSciCalc;

namespace Parser
{
	public class RenderContext
	{

		public ArrayList orden;
		public Hashtable table;
		public RenderContext()
		{
			orden = new ArrayList();
			table = new Hashtable();
		}

		public static implicit operator System.Collections.ArrayList(RenderContext c)
		{
			return c.orden;
		}

		public static implicit operator System.Collections.Hashtable(RenderContext c)
		{
			return c.table;
		}

		public int Count
		{
			get
			{
				return table.Count;
			}
		}

		public ICollection Keys
		{
			get
			{
				return table.Keys;
			}
		}

		/// <summary>
		/// Linear search of the insertion order for s.id; gives -1 if it is absent.
		/// </summary>
		public int GetIdx(ValorStack s)
		{
			for (int i= 0; i < orden.Count; i ++)
				if ((int)orden[i] == s.id)
					return i;

			return -1;
		}

		public int GetNth(int idx)
		{
			if (idx < 0 || idx >= orden.Count)
				return -1;

			return (int)orden[idx];
		}

		public bool Contains(int key)
		{
			return table.Contains(key);
		}

		/// <summary>
		/// Hashtable.Add throws on a repeated key before orden is touched, so the two collections
		/// stay in step.
		/// </summary>
		public void Add(int key, TokenRender value)
		{
			table.Add(key, value);
			orden.Add(key);
		}

		public TokenRender this[int key]
		{
			get
			{
				return (TokenRender)table[key];
			}

			// Setting through the indexer does not append to orden, so a key added this way is not
			// seen by GetIdx or GetNth.
			set
			{
				table[key]=value;
			}
		}
	};
}
