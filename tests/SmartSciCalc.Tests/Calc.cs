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
		// Kept alive: a collected FormCalc's finalizer clears FormCalc.theFormCalc.
		static List<FormCalc> creadas = new List<FormCalc>();

		public static FormCalc Nueva(bool borrarEstado = true)
		{
			if ( borrarEstado )
			{
				Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree("Software\\SciCalc", false);
				File.Delete(Path.Combine(FormCalc.GetPath(), "Calc.xml"));
			}
			GrupoFunciones.allGrupos.Clear();
			FormCalc.baseNumerica = 10;
			FormCalc.modoAngulo = FormCalc.ModoAngulo.ModoRadianes;
			StackView.bDrawStrings = false;
			FormCalc f = new FormCalc();
			FormCalc.SetStd();
			Vigilar();
			creadas.Add(f);
			return f;
		}

		/// <summary>
		/// Holds F9 for a second, which turns letter entry on or off.
		/// </summary>
		public static void Letras(FormCalc f)
		{
			f.calcEntry._OnKeyDown(new KeyEventArgs(Keys.F9));
			CalcEntry.TimerAlpha(f.calcEntry);
			f.calcEntry._OnKeyUp(new KeyEventArgs(Keys.F9));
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

		public static void Escape(FormCalc f)
		{
			f.calcEntry.OnKeyPress(f, f, new KeyPressEventArgs((char)27));
		}

		/// <summary>
		/// Chooses a function in its group, as Up/Down and Left/Right do, and applies it with
		/// Enter; a group inside another is written "More/Stat" and is entered with Enter.
		/// </summary>
		public static void Funcion(FormCalc f, string grupo, string funcion)
		{
			string[] ruta = grupo.Split('/');
			f.grupoFunciones = (GrupoFunciones)FuncionCalculadora.root[0];
			f.calcEntry.SelectFunctionInGUI(ruta[0], ruta.Length > 1 ? ruta[1] : funcion);
			if ( f.calcEntry.FunctionGroup.Text != ruta[0] ) throw new System.ArgumentException(ruta[0] + " not in the root");
			if ( ruta.Length == 1 ) Elegir(f, funcion);
			for ( int i = 1; i < ruta.Length; i++ )
			{
				Tecla(f, Keys.Enter);
				Elegir(f, i + 1 < ruta.Length ? ruta[i + 1] : funcion);
			}
			Tecla(f, Keys.Enter);
		}

		public static void Elegir(FormCalc f, string funcion)
		{
			GrupoFunciones g = f.calcEntry.grupoFunciones;
			for ( int j = 0; j < g.Count; j++ )
				if ( g[j].ToString() == funcion )
				{
					f.calcEntry.numFuncion = j;
					f.calcEntry.SetLabelFunction();
					return;
				}
			throw new System.ArgumentException(funcion + " not in " + g);
		}

		/// <summary>
		/// Ends the entry line as Enter or a short F9 does, with t as its text.
		/// </summary>
		public static bool Linea(FormCalc f, string t)
		{
			f.textoEntrada = t;
			f.bEntradaTerminada = false;
			return f.TerminarEntrada();
		}

		const System.Reflection.BindingFlags Todo = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance;

		/// <summary>
		/// Reads a field of a form, as a user sees its control.
		/// </summary>
		public static object Campo(object o, string nombre)
		{
			return o.GetType().GetField(nombre, Todo).GetValue(o);
		}

		/// <summary>
		/// Calls a handler or key method of a form, as its menu item or key does.
		/// </summary>
		public static void Invocar(object o, string metodo, params object[] args)
		{
			if ( args.Length == 0 ) args = new object[] { o, System.EventArgs.Empty };
			o.GetType().GetMethod(metodo, Todo).Invoke(o, args);
		}

		public static bool Marcado(FormCalc f, string item)
		{
			return ((MenuItem)Campo(f, item)).Checked;
		}

		public static void Menu(FormCalc f, string manejador)
		{
			Invocar(f, manejador);
		}

		public static string Cima(FormCalc f)
		{
			return f.GetReg(0) == null ? null : f.GetReg(0).ToString();
		}

		/// <summary>
		/// Runs a; every dialog it opens is handed to alAbrir, or closed, and its text returned.
		/// A guard timer closes any other dialog, so no test waits on one.
		/// </summary>
		public static List<string> Dialogos(FormCalc f, System.Action a, System.Action<Form> alAbrir = null)
		{
			textos = new List<string>();
			manejador = alAbrir;
			try { a(); }
			finally { manejador = null; }
			return textos;
		}

		static List<string> textos = new List<string>();
		static System.Action<Form> manejador;
		static Timer guardia;

		static void Vigilar()
		{
			if ( guardia != null ) return;
			guardia = new Timer();
			guardia.Interval = 50;
			guardia.Tick += delegate
			{
				foreach ( Form d in new List<Form>(EnumerarForms()) )
				{
					if ( d is FormCalc || !d.Visible ) continue;
					textos.Add(d.Text + ":" + TextoDe(d));
					if ( manejador != null ) manejador(d);
					else d.Close();
				}
			};
			guardia.Start();
		}

		static IEnumerable<Form> EnumerarForms()
		{
			foreach ( Form d in Application.OpenForms ) yield return d;
		}

		static string TextoDe(Control c)
		{
			string s = "";
			foreach ( var campo in c.GetType().GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly) )
				if ( campo.FieldType == typeof(string) )
					s += campo.GetValue(c) + " ";
			foreach ( Control h in c.Controls )
				s += h.Text + TextoDe(h);
			return s;
		}
	}
}
