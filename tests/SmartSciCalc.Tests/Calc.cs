using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using SmartSciCalc;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SmartSciCalc.Tests
{
	/// <summary>
	/// Makes a FormCalc the way Main does, on a clean registry key and with no Calc.xml, and
	/// drives it through its own key handling.
	/// </summary>
	public static class Calc
	{
		public static FormCalc Nueva(bool borrarEstado = true)
		{
			if ( borrarEstado )
			{
				Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree("Software\\SciCalc", false);
				File.Delete(Path.Combine(FormCalc.GetPath(), "Calc.xml"));
			}
			GrupoFunciones.allGrupos.Clear();
			return new FormCalc();
		}

		public static void Tecla(FormCalc f, Keys k)
		{
			f.calcEntry._OnKeyDown(new KeyEventArgs(k));
			f.calcEntry._OnKeyUp(new KeyEventArgs(k));
		}

		/// <summary>
		/// Types a number with the digit keys and F8 and pushes it with Enter.
		/// </summary>
		public static void Numero(FormCalc f, string n)
		{
			foreach ( char c in n )
				Tecla(f, c == '.' ? Keys.F8 : Keys.D0 + (c - '0'));
			Tecla(f, Keys.Enter);
		}

		/// <summary>
		/// Chooses a function in its group with the arrow keys, as a user does, and applies it.
		/// </summary>
		public static void Funcion(FormCalc f, string grupo, string funcion)
		{
			f.calcEntry.SelectFunctionInGUI(grupo, funcion);
			Tecla(f, Keys.Enter);
		}

		public static string Cima(FormCalc f)
		{
			return f.GetReg(0) == null ? null : f.GetReg(0).ToString();
		}

		/// <summary>
		/// Runs a, closing every dialog it opens and returning their texts.
		/// </summary>
		public static List<string> Dialogos(FormCalc f, System.Action a, System.Action<Form> alAbrir = null)
		{
			List<string> textos = new List<string>();
			Timer t = new Timer();
			t.Interval = 50;
			t.Tick += delegate
			{
				foreach ( Form d in new List<Form>(EnumerarForms()) )
				{
					if ( d == f || !d.Visible ) continue;
					textos.Add(d.Text + ":" + TextoDe(d));
					if ( alAbrir != null ) alAbrir(d);
					else d.Close();
				}
			};
			t.Start();
			try { a(); }
			finally { t.Stop(); t.Dispose(); }
			return textos;
		}

		static IEnumerable<Form> EnumerarForms()
		{
			foreach ( Form d in Application.OpenForms ) yield return d;
		}

		static string TextoDe(Control c)
		{
			string s = "";
			foreach ( Control h in c.Controls )
				s += h.Text + TextoDe(h);
			return s;
		}
	}
}
