/*
 * Checks variables, libraries and saved state. Storing a name adds it to the Store and Recall
 * groups, or to the current library's group instead. Erase and ClearMem remove names.
 * StoreMemories writes Calc.xml under FormCalc.GetPath(), and Calc.Nueva(false) starts a
 * calculator that shows what was saved. Libraries and the current library are static, so they
 * carry from one test to the next.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace SmartSciCalc.Tests
{
	public class MemoriaTests
	{
		[Fact]
		public void StoreRecallNamesAndErase()
		{
			FormCalc f = Calc.Nueva();
			Calc.Numero(f, "5");
			// -> T stores the top and pops it. Recalling T pushes 5, and the Names entry pushes
			// the quoted name.
			Calc.Funcion(f, "More/Store", "-> T");
			Assert.Equal(0, f.SizeStack());
			Calc.Funcion(f, "More/Recall", "T");
			Assert.Equal("5", Calc.Cima(f));
			Calc.Funcion(f, "More/Names", "'T'");
			Assert.Equal("'T'", Calc.Cima(f));
			Calc.Linea(f, "'t'");
			// Erase is given a lowercase 't', yet it clears T, and the name leaves both menu
			// groups.
			Calc.Funcion(f, "More/Memory", "Erase");
			Assert.Null(f.GetValorMemoria("T"));
			Assert.DoesNotContain("T", FuncionCalculadora.GetGrupo("Recall").lista.ToArray());
			Assert.DoesNotContain("-> T", FuncionCalculadora.GetGrupo("Store").lista.ToArray());
		}

		[Fact]
		public void LibrariesGroupTheNamesMadeWhileCurrent()
		{
			FormCalc f = Calc.Nueva();
			Calc.Linea(f, "\"Geo\"");
			Calc.Funcion(f, "More/Memory", "NewLib");
			// PI2 is stored twice while Geo is current. It is listed once in the library and not
			// at all in Recall.
			for ( int i = 0; i < 2; i++ )
			{
				Calc.Numero(f, "7");
				Calc.Linea(f, "'PI2'");
				Calc.Funcion(f, "More/Memory", "Sto");
			}
			GrupoFunciones lib = (GrupoFunciones)GrupoFunciones.allGrupos["Geo"];
			Assert.Equal(new object[] { "PI2" }, lib.lista.ToArray());
			Assert.DoesNotContain("PI2", FuncionCalculadora.GetGrupo("Recall").lista.ToArray());
			Calc.Linea(f, "\"\"");
			// ChLib with an empty string leaves no current library, and the library's name makes
			// it current again.
			Calc.Funcion(f, "More/Memory", "ChLib");
			Assert.Null(FormCalc.currentLibrary);
			Calc.Linea(f, "\"Geo\"");
			Calc.Funcion(f, "More/Memory", "ChLib");
			Assert.Same(lib, FormCalc.currentLibrary);
			Calc.Linea(f, "\"Geo\"");
			// RemoveLib drops Geo from the list of libraries. SetLib(null) puts back the state
			// that later tests expect.
			Calc.Funcion(f, "More/Memory", "RemoveLib");
			Assert.DoesNotContain(lib, GrupoFunciones.GetLibs().lista.ToArray());
			GrupoFunciones.SetLib(null);
		}

		[Fact]
		public void DoneSavesWhatTheNextStartShows()
		{
			FormCalc f = Calc.Nueva();
			Calc.Numero(f, "5");
			Calc.Numero(f, "3");
			// 5 < 3 leaves a result labelled 5<3 at the bottom of the stack. The restored copy
			// must keep that label.
			Calc.Funcion(f, "Real", "<");
			string[] lineas = { "\"text\"", "'X^2+3*X'", "«1 2 < IF 1 END»", "{1,2,3}", "[[1,2][3,4]]", "[1,2]", "#FF_H" };
			foreach ( string l in lineas )
				Assert.True(Calc.Linea(f, l), l);
			Calc.Funcion(f, "More/Time functions", "Now");
			Calc.Numero(f, "9");
			Calc.Funcion(f, "More/Store", "-> X");
			Calc.Linea(f, "«5 6 *»");
			Calc.Funcion(f, "More/Store", "-> Y");
			// The stack is captured as text before saving. The new calculator must show the same
			// entries in order and the same number of Recall names, and Y runs on recall to give
			// 30 (5*6).
			string[] antes = Pila(f);
			int nombres = FuncionCalculadora.GetGrupo("Recall").Count;
			f.StoreMemories();
			FormCalc g = Calc.Nueva(false);
			Assert.Equal(antes, Pila(g));
			Assert.Equal("5<3", g.GetReg(antes.Length - 1).label);
			Assert.Equal(nombres, FuncionCalculadora.GetGrupo("Recall").Count);
			Calc.Funcion(g, "More/Recall", "X");
			Assert.Equal("9", Calc.Cima(g));
			Calc.Funcion(g, "More/Recall", "Y");
			Assert.Equal("30", Calc.Cima(g));
		}

		[Fact]
		public void TheNextStartListsTheSameNamesAndLibraries()
		{
			FormCalc f = Calc.Nueva();
			Calc.Numero(f, "42");
			Calc.Funcion(f, "More/Store", "-> X");
			Calc.Linea(f, "\"LIB\"");
			Calc.Funcion(f, "More/Memory", "NewLib");
			Calc.Numero(f, "7");
			Calc.Linea(f, "'C'");
			Calc.Funcion(f, "More/Memory", "Sto");
			Calc.Linea(f, "\"\"");
			Calc.Funcion(f, "More/Memory", "ChLib");
			Calc.Numero(f, "5");
			Calc.Linea(f, "'D'");
			Calc.Funcion(f, "More/Memory", "Sto");
			f.StoreMemories();
			// Saving the restored state must write identical text, so names and libraries survive
			// a round trip: D in Recall, and C only in LIB.
			string xml = File.ReadAllText(Path.Combine(FormCalc.GetPath(), "Calc.xml"));
			FormCalc g = Calc.Nueva(false);
			Assert.Contains("D", FuncionCalculadora.GetGrupo("Recall").lista.ToArray());
			Assert.DoesNotContain("C", FuncionCalculadora.GetGrupo("Recall").lista.ToArray());
			Assert.Equal(new object[] { "C" }, ((GrupoFunciones)GrupoFunciones.allGrupos["LIB"]).lista.ToArray());
			g.StoreMemories();
			Assert.Equal(xml, File.ReadAllText(Path.Combine(FormCalc.GetPath(), "Calc.xml")));
		}

		static string[] Pila(FormCalc f)
		{
			// Index 0 is the top, so the array runs from the top down.
			string[] s = new string[f.SizeStack()];
			for ( int i = 0; i < s.Length; i++ )
				s[i] = f.GetReg(i).ToString();
			return s;
		}

		[Fact]
		public void ClearMemAsksThenBringsBackTheDefaults()
		{
			FormCalc f = Calc.Nueva();
			Calc.Linea(f, "\"Geo\"");
			Calc.Funcion(f, "More/Memory", "NewLib");
			Calc.Numero(f, "1");
			Calc.Linea(f, "'Q'");
			Calc.Funcion(f, "More/Memory", "Sto");
			// The callback answers OK to the confirm box. After clearing, 17 default memories come
			// back, Recall has the same count, and the libraries group is back in the root menu.
			var cajas = Calc.Dialogos(f, () => Calc.Funcion(f, "More/Memory", "ClearMem"), d => d.DialogResult = DialogResult.OK);
			Assert.Contains(cajas, c => c.Contains("Clear all memory?"));
			Assert.Null(f.GetValorMemoria("Q"));
			Assert.Equal(17, f.memorias.Count);
			Assert.Equal(17, FuncionCalculadora.GetGrupo("Recall").Count);
			Assert.Contains(GrupoFunciones.GetLibs(), FuncionCalculadora.root.lista.ToArray());
		}
	}
}
