/*
 * Runs programs in the « » language and checks their results: loops, branches, TRY/CATCH, RETURN,
 * locals, program files with library directives, and the debugger. Ejecutar parses one program
 * line and evaluates it on a fresh calculator. The debugger checks run inside Calc.Dialogos and
 * click the dialog's menu handlers from its callback. That callback runs each time the debugger
 * stops.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace SmartSciCalc.Tests
{
	public class ProgramaTests
	{
		static FormCalc Ejecutar(string programa)
		{
			FormCalc f = Calc.Nueva();
			Assert.True(Calc.Linea(f, programa), programa);
			Calc.Funcion(f, "Alg", "Eval");
			return f;
		}

		[Fact]
		public void AStoredProgramRunsWhenItsNameIsRecalled()
		{
			FormCalc f = Calc.Nueva();
			// The loop adds 1 to 10 into S, giving 55. Stored as X, recalling X runs the program
			// instead of pushing it, which leaves one value.
			Calc.Linea(f, "« 0 -> S 1 10 FOR I S I + -> S NEXT S »");
			Calc.Funcion(f, "More/Store", "-> X");
			Calc.Funcion(f, "More/Recall", "X");
			Assert.Equal("55", Calc.Cima(f));
			Assert.Equal(1, f.SizeStack());
		}

		[Fact]
		public void LoopsFollowTheirKeywords()
		{
			// FOR with STEP 2 visits 1, 3 and 5, summing to 9, and leaves one entry.
			Assert.Equal("9", Calc.Cima(Ejecutar("« 0 1 5 FOR I I + STEP 2 »")));
			Assert.Equal(1, Ejecutar("« 0 1 5 FOR I I + STEP 2 »").SizeStack());
			// WHILE stops when N reaches 3. Both UNTIL forms stop once N exceeds 3, at 4.
			Assert.Equal("3", Calc.Cima(Ejecutar("« 0 -> N WHILE N 3 < DO N 1 + -> N END N »")));
			Assert.Equal("4", Calc.Cima(Ejecutar("« 0 -> N UNTIL N 3 > DO N 1 + -> N END N »")));
			Assert.Equal("4", Calc.Cima(Ejecutar("« 0 -> N DO N 1 + -> N UNTIL N 3 > END N »")));
			// FOR over a three-element array visits 1, 2 and 3, summing to 6. The nested DO loops
			// each run 3 times, so 3×3 = 9.
			Assert.Equal("6", Calc.Cima(Ejecutar("« 0 1 2 3 3 ->ARRAY FOR K K + NEXT »")));
			Assert.Equal("9", Calc.Cima(Ejecutar("« 0 -> N 0 -> S DO 0 -> M DO M 1 + -> M S 1 + -> S UNTIL M 2 > END N 1 + -> N UNTIL N 2 > END S »")));
		}

		[Fact]
		public void BranchesTryReturnAndLocals()
		{
			// 0 is false, so the ELSE branch gives 20.
			Assert.Equal("20", Calc.Cima(Ejecutar("« 0 IF 10 ELSE 20 END »")));
			// DROP on an empty stack is caught, and each ERR pushes the caught exception. nTries
			// must be back to 0 once the TRY ends.
			FormCalc f = Ejecutar("« TRY DROP CATCH ERR ERR 5 END »");
			Assert.Equal("5", Calc.Cima(f));
			Assert.IsType<EntradaException>(f.GetReg(1));
			Assert.Equal(0, f.nTries);
			// RETURN stops the run before 6 is pushed.
			f = Ejecutar("« 5 RETURN 6 »");
			Assert.Equal(1, f.SizeStack());
			Assert.Equal("5", Calc.Cima(f));
			// A parsed program is shown back with IF, THEN, ELSE and END set on their own lines.
			Calc.Linea(f, "« IF 'X+Y' THEN 2 ELSE 3 END »");
			Assert.Equal("« IF\n 'X+Y' THEN 2 \nELSE\n 3 \nEND\n »", Calc.Cima(f));
			// The local L exists only during the run. 'L+1' stays an unevaluated expression, and
			// no memory L is left.
			f = Ejecutar("« 7 -> L 'L+1' »");
			Assert.Equal("'L+1'", Calc.Cima(f));
			Assert.Null(f.GetMemoria("L"));
			var cajas = Calc.Dialogos(f, () => Calc.Funcion(f, "Stack", "Drop"));
			Calc.Funcion(f, "Stack", "Clear");
			// The second Drop runs on a cleared stack, so the messages from both calls must
			// include Stack empty.
			cajas.AddRange(Calc.Dialogos(f, () => Calc.Funcion(f, "Stack", "Drop")));
			Assert.Contains(cajas, c => c.Contains("Stack empty"));
		}

		[Fact]
		public void ProgramFilesMakeLibrariesOfTheirNames()
		{
			string dir = Path.Combine(Path.GetTempPath(), "scicalc-prog");
			Directory.CreateDirectory(dir);
			// # starts a comment, $slib and $elib enclose library Demo, and $include pulls in the
			// other file. Names from both files go into Demo in order, and DOUBLE turns 21 into
			// 42.
			File.WriteAllText(Path.Combine(dir, "inc.lcl"), "'X^2' -> SQX\n");
			File.WriteAllText(Path.Combine(dir, "main.lcl"),
				"# a library\n$slib Demo\n<< 2 * >> -> DOUBLE\n$include " + Path.Combine(dir, "inc.lcl") + "\n$elib\n");
			FormCalc f = Calc.Nueva();
			Calc.Linea(f, "\"" + Path.Combine(dir, "main.lcl") + "\"");
			Calc.Funcion(f, "Libs", "Load");
			f.EvalFunction("_Load");
			GrupoFunciones lib = (GrupoFunciones)GrupoFunciones.allGrupos["Demo"];
			Assert.Equal(new object[] { "DOUBLE", "SQX" }, lib.lista.ToArray());
			Calc.Numero(f, "21");
			f.EvalFunction("DOUBLE");
			Assert.Equal("42", Calc.Cima(f));
		}

		[Fact]
		public void TheDebuggerStopsStepsAndGoes()
		{
			FormCalc f = Calc.Nueva();
			Calc.Linea(f, "« 1 2 + »");
			Calc.Numero(f, "1");
			// Debug, with 1 below it, makes Eval stop in the debugger dialog before each token.
			f.EvalFunction("Debug");
			System.Collections.Generic.List<string> pasos = new System.Collections.Generic.List<string>();
			// At each stop the callback records the token and checks that the call list shows ».
			// Ten Right presses must leave the selection on the last token. It steps on the first
			// stop and goes on the second, so the stops see 1 and 2 and the run still gives 3.
			Calc.Dialogos(f, () => Calc.Funcion(f, "Alg", "Eval"), d =>
			{
				Debuger db = (Debuger)d;
				pasos.Add(db.lastToken.token);
				ListView llamadas = (ListView)Calc.Campo(db, "callsView");
				Assert.Equal("»", llamadas.Items[0].Text);
				Panel fuente = (Panel)Calc.Campo(db, "sourceView");
				fuente.Refresh();
				for ( int i = 0; i < 10; i++ )
					Calc.Invocar(fuente, "OnKeyDown", new KeyEventArgs(Keys.Right));
				Assert.Equal(db.MaxTokens - 1, Calc.Campo(fuente, "selToken"));
				Calc.Invocar(d, pasos.Count < 2 ? "menuItemStep_Click" : "menuItemGo_Click");
			});
			Assert.Equal(new[] { "1", "2" }, pasos.ToArray());
			Assert.Equal("3", Calc.Cima(f));
			Assert.False(f.debuger.forceBreak);
		}

		[Fact]
		public void ErrorsInAProgramStopInTheDebuggerUnlessCaught()
		{
			FormCalc f = Calc.Nueva();
			int paradas = 0;
			// Two taps of 1 in letter mode set errorFlag without raising noError. In the program,
			// errors outside TRY stop in the debugger, which the callback counts and resumes, and
			// it closes any other dialog.
			var cajas = Calc.Dialogos(f, () =>
			{
				Calc.Letras(f);
				Calc.Tecla(f, Keys.D1);
				Calc.Tecla(f, Keys.D1);
				Assert.True(f.errorFlag);
				Assert.Equal(0, Debuger.noError);
				Calc.Letras(f);
				Calc.Linea(f, "« TRY DROP DROP CATCH ERR 1 END DROP DROP »");
				Calc.Funcion(f, "Alg", "Eval");
			}, d => { if ( d is Debuger ) { paradas++; Calc.Invocar(d, "menuItemGo_Click"); } else d.Close(); });
			Assert.True(paradas > 0);
			Assert.Equal(0, f.nTries);
		}
	}
}
