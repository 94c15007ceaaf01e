/*
 * Implements the calculator's keypad input line and the exception and frame types around it.
 * CalcEntry turns key events into edits of textoEntrada, and it moves through function groups held
 * in grupoFunciones and its parent collection. Enter either evaluates the selected function or
 * closes the open line through TerminarEntrada, which parses the line with EntradaStack.FromString
 * and pushes the result to the listener. In alpha mode, digit keys cycle through characters from
 * static multi-press tables, and holding F9 for one second toggles alpha mode through a one-shot
 * timer. The multi-press state (lastChar, lastMultiKey, mapaTeclas, timerRefresh) is static and
 * shared by every CalcEntry. CreateTablaMultipulsacion must run before any alpha key reaches
 * KeyDownMultiChar. Indicadores paints the current mode flags read from static FormCalc and
 * StackView state.
 */
namespace SmartSciCalc
{
    #region Using directives

    using System;
    using System.Drawing;
    using System.Collections;
    using System.Windows.Forms;
    using System.Threading;
    using Timer = System.Threading.Timer;

    #endregion

	#region CalcException, CalcAbort

	/// <summary>
	/// Calculator error carrying an ErrorCalc code, a message in mensaje and an optional source
	/// object; when that object is the Parser, ToString can point at the failing token.
	/// </summary>
	public class CalcException : ApplicationException
	{
		public ErrorCalc errorCode;
		public string mensaje;
        public object obj;
        public string lastFunction;

		/// <summary>
		/// Builds "Error: &lt;code&gt;-&gt;&lt;mensaje&gt;" and then adds context: for a Parser,
		/// its source plus the current token's column and text, or "At end of line" once idxToken
		/// has run past the tokens; for any other object, its ToString in braces. With a null obj
		/// and no last ValorStack, code X and message "m" give just "Error: X-&gt;m".
		/// </summary>
		public override string ToString()
		{
			string t = "Error: " + errorCode.ToString();
			t += "->" + mensaje;
			
			if(obj != null) 
			{
                if (obj is Parser.Parser)
                {
                    Parser.Parser p = (Parser.Parser)obj;
                    t += " Source: " + p.source;
                    if (p.idxToken < p.tokens.Count)
                    {
                        Parser.Token token = (Parser.Token)p.tokens[p.idxToken];
                        t += " Col: " + p.lexer.GetTokenPosition(token).start;
                        t += " Token: " + token.token;
                    }
                    else
                    {
                        t += " At end of line ";
                    }
                }
                else
                {
                    t += " Obj: " + "{" + obj.ToString() + "}";
                }
            }

            // FormCalc.lastValorStack is static, so this suffix shows whatever was recorded last
            // when ToString runs, not necessarily when the exception was thrown.
            if (FormCalc.lastValorStack != null)
            {
                t += " Last token: " + FormCalc.lastValorStack.token;
            }

			return t;
		}
		
		/// <summary>
		/// lastFunction is copied from FormCalc at construction, so it records the function that
		/// was running when the error was raised.
		/// </summary>
		public CalcException(ErrorCalc c, object o, string m)
		{
			obj = o;
            lastFunction = FormCalc.lastFunction;
			errorCode = c;
			mensaje = m;
		}
	}

	/// <summary>
	/// Thrown to stop a calculation; its ToString is a fixed message.
	/// </summary>
	public class CalcAbort: ApplicationException
	{
		public override string ToString() { return "User aborted!!!"; }
	}

	#endregion

	#region VarFrame

	/// <summary>
	/// A variable table that is also a stack frame: frames are chained through prev, and the static
	/// currentFrame is the top of that chain.
	/// </summary>
	public class VarFrame: Hashtable
	{
		public static VarFrame currentFrame = null;
		
		private VarFrame prev;

		/// <summary>
		/// Building any VarFrame pushes it, so a new instance always becomes currentFrame.
		/// </summary>
		public VarFrame() {prev = currentFrame; currentFrame = this;}
		public static VarFrame Push() {return new VarFrame();}
		/// <summary>
		/// Requires a current frame; returns the frame below, which is null after the last pop.
		/// </summary>
		public static VarFrame Pop() {currentFrame = currentFrame.prev; return currentFrame;}
		public static void Reset() {currentFrame = null;}
		/// <summary>
		/// Unwinds until c is on top. If c is not on the chain, the walk runs to the bottom and
		/// leaves currentFrame null.
		/// </summary>
		public static void Recover(VarFrame c)
		{
			while(currentFrame != null && currentFrame != c)
				currentFrame = currentFrame.prev;
		}
	}

	#endregion

    #region ExecState

    /// <summary>
    /// Pairs a variable frame with the code block running in it.
    /// </summary>
    public class ExecState
    {
        public VarFrame varFrame;
        public Parser.ValorStack currentCodeBlock;

        public ExecState(VarFrame f, Parser.ValorStack s)
        {
            varFrame = f;
            currentCodeBlock = s;
        }
    }

    #endregion

    #region ReturnException

    /// <summary>
    /// Unwinds a running program to its caller; retorno holds the returned entry, or null when
    /// nothing is returned.
    /// </summary>
    public class ReturnException : Exception
    {
        public EntradaStack retorno;

        public ReturnException(EntradaStack s)
        {
            retorno = s;
        }

        public ReturnException()
        {
            retorno = null;
        }
    }

    #endregion

    #region Indicadores

    /// <summary>
    /// Status strip: the top row shows short mode labels left to right, and textIndicator is drawn
    /// underneath in a small grey font.
    /// </summary>
    public class Indicadores : Panel
    {
        public FormCalc form;
        public const int ANCHOINDICADOR = 20;
        public string textIndicator;

        public Indicadores(FormCalc f)
        {
            form = f;
            textIndicator = "Indicador de texto";
        }


        /// <summary>
        /// x advances by ANCHOINDICADOR (20 px) after each label that is drawn, so optional labels
        /// such as "a" or "Frac" shift every later label to the right.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            int x = 0;
            base.OnPaint(e);
            // Only the top 24 px are filled with the background colour.
            e.Graphics.FillRectangle(brushFondo, new Rectangle(0, 0, Width, 24));

            if (form.IsEntradaAlpha())
            {
                e.Graphics.DrawString("a", form.Font, brushBlack, x, 0);
                x += ANCHOINDICADOR;
            }

            string s;

            if (FormCalc.modoAngulo == FormCalc.ModoAngulo.ModoRadianes)
                s = "Rad";
            else s = "Deg";
            e.Graphics.DrawString(s, form.Font, brushBlack, x, 0);
            x += ANCHOINDICADOR;

            switch (FormCalc.baseNumerica)
            {
                case 2: s = "Bin"; break;
                case 8: s = "Oct"; break;
                case 10: s = "Dec"; break;
                case 16: s = "Hex"; break;
                default: break;
            }
            e.Graphics.DrawString(s, form.Font, brushBlack, x, 0);
            x += ANCHOINDICADOR;

            if (form.modoAlgebraico)
                s = "Alg";
            else s = "Rpn";
            e.Graphics.DrawString(s, form.Font, brushBlack, x, 0);
            x += ANCHOINDICADOR;

            if (EntradaDouble.bMostrarFracciones)
            {
                e.Graphics.DrawString("Frac", form.Font, brushBlack, x, 0);
                x += ANCHOINDICADOR;
            }

            if (!StackView.bDrawStrings)
            {
                e.Graphics.DrawString("Expr", form.Font, brushBlack, x, 0);
                x += ANCHOINDICADOR;
            }

            if (form.errorFlag)
                e.Graphics.DrawString("err", form.Font, brushError, x, 0);

            // Drawn at y 12 from x 0, independent of how far the labels advanced.
            e.Graphics.DrawString(textIndicator, fontIndicador, brushIndicador, 0, 12);
        }

        /// <summary>
        /// Static brushes and font, shared by every Indicadores.
        /// </summary>
        public static Brush brushBlack = new SolidBrush(Color.Black);
        public static Brush brushFondo = new SolidBrush(Color.LightGray);
        public static Brush brushError = new SolidBrush(Color.Red);
        public static Brush brushIndicador = new SolidBrush(Color.Gray);
        public static Font fontIndicador = new Font("Nina", 7, FontStyle.Regular);
    }

    #endregion

    #region CalcEntry

    /// <summary>
    /// Input line control: shows the open entry, the current function group and the current
    /// function, and dispatches keys to its listener.
    /// </summary>
    public class CalcEntry : TextCalc, IKeyControl
    {
        /// <summary>
        /// Receives stack pushes, evaluations, undo, errors and height changes; the constructor
        /// sets it to the form.
        /// </summary>
        public IEntryListener listener;
        /// <summary>
        /// Current group; its parent holds the sibling entries that numGrupo indexes.
        /// </summary>
        public GrupoFunciones grupoFunciones;

        public Label LabelFunction;
        public Label FunctionGroup;
        public Label textGroup;
        /// <summary>
        /// Kept by this control separately from the form's modoAlgebraico, which the indicator
        /// panel reads.
        /// </summary>
        public bool modoAlgebraico = false;
        /// <summary>
        /// Insertion point in textoEntrada for alpha editing; -1 is treated as end of line by
        /// KeyDownMultiChar.
        /// </summary>
        public int cursorPos = -1;
        public const int ALTURAETIQUETAS = 18;
        public const int ALTURASEPARADOR = 3;

        /// <summary>
        /// Height of the painted area last reported to the listener; 21 equals the separator plus
        /// the label strip.
        /// </summary>
        private int altura = 21;

        public const int VALORDIVISORANCHO = 4;

        /// <summary>
        /// Non-null only while F9 is held and its one-second delay has not yet fired or been
        /// cancelled.
        /// </summary>
        public Timer timerCambioModoAlpha = null;

        /// <summary>
        /// Text of the line being typed; an empty string means no line is open.
        /// </summary>
        public string textoEntrada = "";
        public object functionObject = null;

        /// <summary>
        /// True when no line is open; most keys set it to false when they start editing.
        /// </summary>
        public bool bEntradaTerminada = true;
        public bool bEntradaAlpha = false;
        public int numGrupo = 0;
        /// <summary>
        /// Index of the selected function within grupoFunciones; starts at -1 before any selection.
        /// </summary>
        public int numFuncion = -1;

        /// <summary>
        /// Static, so the multi-press cycle is shared by every instance; '\0' is in no cycle, so
        /// the next press always inserts.
        /// </summary>
        public static char lastChar;
        public const int TIEMPOMULTIKEY = 1200;
        public static Hashtable mapaTeclasAlpha;
        public static Hashtable mapaTeclasNum;
        public static Hashtable mapaTeclas;

        /// <summary>
        /// Time of the last mapped multi-press key; it is compared against TIEMPOMULTIKEY.
        /// </summary>
        public static DateTime lastMultiKey;
        public static Pen penSeparador = new Pen(Color.RoyalBlue);

        /// <summary>
        /// grupoFunciones is not set here and must be assigned before any arrow or Enter key
        /// arrives.
        /// </summary>
        public CalcEntry(FormCalc form) : base(form)
        {
            listener = form;

            LabelFunction = new Label();
            LabelFunction.Visible = true;
            LabelFunction.ForeColor = Color.Red;
            FunctionGroup = new Label();
            FunctionGroup.Visible = true;
            FunctionGroup.ForeColor = Color.Blue;

            Controls.Add(FunctionGroup);
            Controls.Add(LabelFunction);
        }

        public int Altura { get { return altura; } }

        #region OnResize

        /// <summary>
        /// Places both labels in a strip AlturaEtiquetas() high at the bottom: group name on the
        /// left quarter, function name on the remaining three quarters.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            FunctionGroup.Location = new Point(0, Height - AlturaEtiquetas());
            FunctionGroup.Size = new Size(Width / 4, AlturaEtiquetas());

            LabelFunction.Location = new Point(Width / 4, Height - AlturaEtiquetas());
            LabelFunction.Size = new Size(Width * 3 / 4, AlturaEtiquetas());
        }

        #endregion

        #region MargenDerecho, Izquierdo, OnPaint, AlturaEtiquetas

        /// <summary>
        /// Right edge is the form's width, not this control's width.
        /// </summary>
        public override int MargenDerecho()
        {
            return form.Width;
        }

        public override int MargenIzquierdo()
        {
            return 0;
        }

        /// <summary>
        /// Paints upward from above the label strip: first the open line right-aligned in red, then
        /// a double separator. altura is the distance from the separator to the bottom. With no
        /// open line and labels shown, y = Height - 18 - 3, so altura is 21 and the listener is not
        /// notified.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics grf = e.Graphics;

            // The height before painting, kept so the listener hears only about changes.
            int alturaIni = altura;

            y = Height - AlturaEtiquetas();
            x = Width;

            if (!bEntradaTerminada)
            {
                DrawMultilineRight(grf, textoEntrada, Color.Red, Color.WhiteSmoke, true,false);
                y -= 16;
            }

            y -= ALTURASEPARADOR;

            grf.DrawLine(penSeparador, 0, y + 1, Width, y + 1);
            grf.DrawLine(penSeparador, 0, y + 3, Width, y + 3);

            altura = Height - y;
            if (altura != alturaIni)
                listener.OnAlturaEntry(altura);
        }

        /// <summary>
        /// In alpha mode the labels are hidden, so their strip takes no height.
        /// </summary>
        public int AlturaEtiquetas()
        {
            if (bEntradaAlpha)
                return 0;
            else return ALTURAETIQUETAS;
        }

        #endregion

        
        #region CreateTablaMultipulsacion

        /// <summary>
        /// Builds both multi-press tables with the same characters per digit key. The alpha table
        /// puts letters first and the digit last, and the numeric table puts the digit first. Alpha
        /// is the default, and this must run before KeyDownMultiChar.
        /// </summary>
        public static void CreateTablaMultipulsacion()
        {
            mapaTeclasAlpha = new Hashtable();
            mapaTeclasAlpha.Add(Keys.D0, "+-*/^\"<>=0#");
            mapaTeclasAlpha.Add(Keys.D1,".«»',()[]{}1");
            mapaTeclasAlpha.Add(Keys.D2, "ABC2");
            mapaTeclasAlpha.Add(Keys.D3, "DEF3");
            mapaTeclasAlpha.Add(Keys.D4, "GHI4");
            mapaTeclasAlpha.Add(Keys.D5, "JKL5");
            mapaTeclasAlpha.Add(Keys.D6, "MNO6");
            mapaTeclasAlpha.Add(Keys.D7, "PQRS7");
            mapaTeclasAlpha.Add(Keys.D8, "TUV8");
            mapaTeclasAlpha.Add(Keys.D9, "WXYZ9");

            mapaTeclasNum = new Hashtable();
            mapaTeclasNum.Add(Keys.D0, "0+-*/^\"<>=#");
            mapaTeclasNum.Add(Keys.D1, "1.«»',()[]{}");
            mapaTeclasNum.Add(Keys.D2, "2ABC");
            mapaTeclasNum.Add(Keys.D3, "3DEF");
            mapaTeclasNum.Add(Keys.D4, "4GHI");
            mapaTeclasNum.Add(Keys.D5, "5JKL");
            mapaTeclasNum.Add(Keys.D6, "6MNO");
            mapaTeclasNum.Add(Keys.D7, "7PQRS");
            mapaTeclasNum.Add(Keys.D8, "8TUV");
            mapaTeclasNum.Add(Keys.D9, "9WXYZ");

            mapaTeclas = mapaTeclasAlpha;
        }

        #endregion

        #region KeyDownMultiChar

        /// <summary>
        /// Applies one multi-press key to entrada at pos. F8 switches tables and then, being
        /// unmapped, returns with entrada unchanged.
        /// </summary>
        public static void KeyDownMultiChar(ref string entrada, ref int pos, KeyEventArgs e)
        {
            if (e.KeyData == Keys.F8)
            {
                if (mapaTeclas == mapaTeclasAlpha)
                    mapaTeclas = mapaTeclasNum;
                else mapaTeclas = mapaTeclasAlpha;
            }

            // Keys missing from the table, including F8 and every key with a modifier, leave
            // entrada untouched.
            string cout = (string)mapaTeclas[e.KeyData];
            if (cout == null) return;
            // The timestamp is updated before the decision, so every mapped press restarts the
            // 1200 ms window.
            TimeSpan tm = DateTime.Now - lastMultiKey;
            lastMultiKey = DateTime.Now;
            // Position of the previous character in this key's cycle, or -1 if it belongs to
            // another key.
            int pre = cout.IndexOf(lastChar);
            if (pos == -1 || pos > entrada.Length)
                pos = entrada.Length;

            // Cancels the pending refresh; OnKeyDown starts a new one right after this returns.
            if (timerRefresh != null)
                timerRefresh.Dispose();

            // A key press replaces the previous character instead of inserting a new one only when
            // it comes within TIEMPOMULTIKEY (1200 ms) of the last press, the last character
            // belongs to this key's cycle and there is a character before pos, which a finished or
            // cleared line lacks; otherwise the first character of the cycle is inserted at pos
            // and the cursor advances.
            if (tm.TotalMilliseconds >= TIEMPOMULTIKEY || pre == -1 || pos == 0)
            {
                entrada = entrada.Substring(0, pos) + cout[0] + entrada.Substring(pos);
                lastChar = cout[0];
                pos++;
                return;
            }

            // Advances through the cycle with wraparound: for D2 in the alpha table "ABC2", after
            // 'C' (pre 2) comes '2'; after '2' (pre 3, the last) comes 'A'.
            if (pre == cout.Length - 1) pre = 0;
            else pre++;

            // Replaces the character just before pos rather than inserting, and pos is left
            // unchanged.
            entrada = entrada.Substring(0, pos - 1) + cout[pre] + entrada.Substring(pos);
            lastChar = cout[pre];
        }

        #endregion

        #region SetEntradaTerminada, GotoGrupoFuncion, SetLabelFunction, TypeTextoEntrada

        /// <summary>
        /// Every call also clears the listener's error flag and refreshes it.
        /// </summary>
        public void SetEntradaTerminada(bool flag)
        {
            listener.errorFlag = false;
            listener.Refresh();
            bEntradaTerminada = flag;
        }

        /// <summary>
        /// idx indexes grupoFunciones.parent; if that entry is not a group, only numGrupo changes.
        /// numFuncion is reset to 0 only when it is out of range for the new group.
        /// </summary>
        public void GotoGrupo(int idx)
        {
            numGrupo = idx;
            if (grupoFunciones.parent[idx] is GrupoFunciones)
            {
                grupoFunciones = (GrupoFunciones)grupoFunciones.parent[idx];
                FunctionGroup.Text = grupoFunciones.ToString();

                if (numFuncion >= grupoFunciones.Count)
                    numFuncion = 0;
                SetLabelFunction();
            }
        }

        /// <summary>
        /// Shows the selected entry's name. For a string entry that names a known
        /// FuncionCalculadora, its descripcion goes to the indicator panel. An empty group falls
        /// back to group 0.
        /// </summary>
        public void SetLabelFunction()
        {
            if (grupoFunciones.Count > 0)
            {
                functionObject = grupoFunciones.Get(numFuncion);
                LabelFunction.Text = functionObject.ToString();

                if (functionObject is String)
                {
                    FuncionCalculadora f = FuncionCalculadora.GetFun(functionObject.ToString());

                    if (f != null)
                        form.indicadores.textIndicator = f.descripcion;
                }

                form.indicadores.Refresh();
            }
            else GotoGrupo(0);
        }

        /// <summary>
        /// Appends token s with single-space separation. Example: "2" plus "+" gives "2 + " with
        /// cursorPos 4. The first token on an empty line is added bare and opens nothing. A "»"
        /// that closes the outermost «, or a "'" closing a quoted line, finishes the entry at once.
        /// </summary>
        public void TypeTextoEntrada(string s)
        {
            if (textoEntrada.Length == 0)
            {
                textoEntrada += s;
                return;
            }

            // The balance counts « minus »; a value of 1 or less means this » closes the outermost
            // block. "« « 1" has a balance of 2, so it stays open.
            if (s == "»" && textoEntrada[0] == '«' && CountBalance(textoEntrada, '«', '»') <= 1)
            {
                textoEntrada += s + " ";
                TerminarEntrada();
                return;
            }
            else if (s == "'" && textoEntrada.Length > 0 && textoEntrada[0] == '\'')
            {
                textoEntrada += s;
                TerminarEntrada();
                return;
            }
            else if (textoEntrada.Length > 0 && textoEntrada[textoEntrada.Length - 1] != ' ')
                textoEntrada += " ";

            textoEntrada += s + " ";
            cursorPos = textoEntrada.Length;
            ModoEntradaEdicion();
        }

        /// <summary>
        /// Returns true, and marks the line open, while it starts with ' and has no closing ' yet
        /// (a lone "'" counts as open) or starts with « and does not end with ». Otherwise
        /// bEntradaTerminada is left as it was.
        /// </summary>
        public bool ModoEntradaEdicion()
        {
            if (textoEntrada.Length == 0)
                return false;
            else if(((textoEntrada[0] == '\'') && (textoEntrada[textoEntrada.Length - 1] != '\'' || textoEntrada.Length < 2))
                || (textoEntrada[0] == '«' && textoEntrada[textoEntrada.Length - 1] != '»'))
            {
                bEntradaTerminada = false;
                return true;
            }
 
            return false;
        }


        #endregion

        /// <summary>
        /// Parser errors raise the error flag; when the failing token is not the last one, the
        /// cursor moves to that token's end and alpha mode opens so it can be corrected.
        /// </summary>
        public void MarcarErrorEnEdicion(CalcException e)
        {
            if (e.obj is Parser.Parser)
            {
                listener.errorFlag = true;
                Parser.Parser p = (Parser.Parser)e.obj;
                if (p.idxToken < p.tokens.Count - 1)
                {
                    Parser.Token token = (Parser.Token)p.tokens[p.idxToken];
                    cursorPos = p.lexer.GetTokenPosition(token).final;
                    SetEntradaAlpha(true);
                }
            }
        }
        
        /// <summary>
        /// Returns true when no line was open. Otherwise it parses and pushes the line; only after
        /// the push succeeds is the line closed and cleared, so a failed parse keeps the text for
        /// editing and returns false.
        /// </summary>
        public bool TerminarEntrada()
        {
            if (!bEntradaTerminada)
            {
                try
                {
                    if(textoEntrada != "")
                        listener.pushStack(EntradaStack.FromString(textoEntrada));
                    SetEntradaTerminada(true);
                    textoEntrada = "";
                    // Resets the multi-press cycle so the next key inserts instead of replacing.
                    lastChar = '\0';
                    // Logs register 0 of the listener whenever it holds a value.
                    if (listener.GetReg(0) != null)
                        listener.AddLog(listener.GetReg(0));
                }
                catch (CalcException e)
                {
                    if (e.obj is Parser.Parser)
                        MarcarErrorEnEdicion(e);
                    else ShowError(e);
                    return false;
                }
                catch (Exception e)
                {
                    ShowError(e);
                    return false;
                }
            }

            return true;
        }

        #region OnUp y OnDown

        /// <summary>
        /// Leaves alpha mode and steps backward through parent with wraparound, skipping non-groups
        /// and groups whose CompatibleModo rejects the listener's ModoExpresion(1). The parent must
        /// hold at least one compatible group for the loop to end.
        /// </summary>
        public void OnUp()
        {
            SetEntradaAlpha(false);

            object o = null;
            do {
                numGrupo--;	// Para inicializar en el caso de 0
                if (numGrupo < 0)
                    numGrupo = grupoFunciones.parent.Count - 1;
                o = grupoFunciones.parent[numGrupo];
            }
            while (!(o is GrupoFunciones) || !((GrupoFunciones)o).CompatibleModo(listener.ModoExpresion(1)));

            grupoFunciones = (GrupoFunciones)o;

            FunctionGroup.Text = grupoFunciones.ToString();
            numFuncion = 0;
            SetLabelFunction();
        }

        #endregion

        /// <summary>
        /// These four methods forward to the listener.
        /// </summary>
        public void PushUndo()
        {
            listener.PushUndo(); 
        }

        public void ShowError(Exception e)
        {
            listener.ShowError(e);
        }

        public EntradaStack pushStack(EntradaStack s)
        {
            return listener.pushStack(s);
        }
        
        public EntradaStack popStack()
        {
            return listener.popStack();
        }

        /// <summary>
        /// Selects a group and then a function by their display text. If the group is not found,
        /// numGrupo keeps its value and the search uses that group. If the function is not found,
        /// numFuncion is unchanged.
        /// </summary>
        public void SelectFunctionInGUI(string grupo, string funcion)
        {
            int i;
            for (i = 0; i < grupoFunciones.parent.Count; i++)
            {
                if (grupoFunciones.parent[i].ToString() == grupo)
                {
                    GotoGrupo(i);
                    break;
                }
            }

            // The cast requires parent[numGrupo] to be a GrupoFunciones.
            GrupoFunciones ini = (GrupoFunciones)grupoFunciones.parent[numGrupo];
            for (int j = 0; j < ini.Count; j++)
            {
                if (ini[j].ToString() == funcion)
                {
                    numFuncion = j;
                    break;
                }
            }
            SetLabelFunction();
        }

        #region OnDown

        /// <summary>
        /// Mirror of OnUp, stepping forward and wrapping to 0.
        /// </summary>
        public void OnDown()
        {
            SetEntradaAlpha(false);

            object o = null;
            do
            {
                numGrupo++;	// Para inicializar en el caso de 0
                if (numGrupo >= grupoFunciones.parent.Count)
                    numGrupo = 0;
                o = grupoFunciones.parent[numGrupo];
            } while (!(o is GrupoFunciones) || !((GrupoFunciones)o).CompatibleModo(listener.ModoExpresion(1)));

            grupoFunciones = (GrupoFunciones)o;

            FunctionGroup.Text = grupoFunciones.ToString();
            numFuncion = 0;
            SetLabelFunction();
        }

        #endregion

        #region Timers

        /// <summary>
        /// Set by TimerAlpha when a held F9 has toggled alpha mode, so the release that follows
        /// does not also act as a short press.
        /// </summary>
        private static bool bCambiadoModo = false;
        /// <summary>
        /// Static and shared: it is the one pending refresh after an alpha key.
        /// </summary>
        public static Timer timerRefresh = null;

        #endregion

        /// <summary>
        /// Handles only the F9 release. It cancels the pending toggle; a short press either adds a
        /// token separator inside an open construct (for example "12" becomes "12  ", while text
        /// starting with ' is unchanged) or finishes the entry.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs arg)
        {
            Keys t = arg.KeyData;
            if (t != Keys.F9) return;

            if (timerCambioModoAlpha != null)
            {
                timerCambioModoAlpha.Change(-1, -1);
                timerCambioModoAlpha.Dispose();
                timerCambioModoAlpha = null;
            }

            if (!bCambiadoModo) 
            {
                if(ModoEdicionLinea(""))
                {
                    textoEntrada = TokenAppend(textoEntrada, "");
                    cursorPos = textoEntrada.Length;
                    lastChar = '\0';
                    Refresh();
                }
                else
                {
                    TerminarEntrada();
                    Refresh();
                }
            }
         }

        /// <summary>
        /// Public entry points so other code can feed keys to the protected handlers.
        /// </summary>
        public void _OnKeyDown(KeyEventArgs a) { OnKeyDown(a); }
        public void _OnKeyUp(KeyEventArgs a) { OnKeyUp(a); }

        /// <summary>
        /// Central key dispatcher; any exception thrown while handling a key is shown through the
        /// listener instead of propagating.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs arg)
        {
            try
            {
            char c = '\0';
            Keys t = arg.KeyData;

            switch (t)
            {
                case Keys.Up: // Up
                    OnUp();
                    break;
                case Keys.Down: // Down
                   OnDown();
                    break;
                // In alpha mode Left moves the cursor, stopping at 0; otherwise it selects the
                // previous function and wraps to the last one. An empty group moves to the next
                // group instead.
                case Keys.Left: // Left cl
                    if (bEntradaAlpha)
                    {
                        cursorPos = Math.Max(0, --cursorPos);
                        Refresh();
                    }
                    else
                    {
                        if (grupoFunciones.Count == 0)
                        {
                            OnDown();
                            return;
                        }

                        numFuncion--;
                        if (numFuncion < 0)
                            numFuncion = grupoFunciones.GetLength() - 1;

                        SetLabelFunction();
                    }
                    break;
                // In alpha mode Right moves the cursor, stopping at the line's end; otherwise it
                // selects the next function and wraps to 0.
                case Keys.Right: // Right cl
                    if (bEntradaAlpha)
                    {
                        cursorPos = Math.Min(textoEntrada.Length, ++cursorPos);
                        listener.Refresh();
                    }
                    else
                    {
                        if (grupoFunciones.Count == 0)
                        {
                            OnDown();
                            return;
                        }

                        numFuncion++;
                        if (numFuncion >= grupoFunciones.Count)
                            numFuncion = 0;

                        SetLabelFunction();
                    }
                    break;
                case Keys.Enter:
                    // The listener is told about every Enter before this control acts on it.
                    listener.OnEnter(form); 

                    if (bEntradaAlpha)
                    {
                        TerminarEntrada();
                        Refresh();
                    }
                    else if (textoEntrada.Length > 1 && textoEntrada[0] == '"')
                    {
                        TerminarEntrada();
                        Refresh();
                    }
                    else if (!(functionObject is String))
                    {
                        // In algebraic mode the open line stays open: <Enter> evaluates it.
                        if (!bEntradaTerminada && !modoAlgebraico)
                        {
                            TerminarEntrada();
                            Refresh();
                        }
                        else
                            listener.Eval(LabelFunction.Text, (IEvaluable)functionObject);
                    }
                    else
                    {
                        // ModoEdicionLinea appends the function itself when it closes the
                        // construct and then returns false. Example: with "'x+1" and function "'",
                        // the line becomes "'x+1'" and flows into the branches below.
                        if (ModoEdicionLinea(functionObject.ToString()))
                        {
                            bEntradaTerminada = false;
                            textoEntrada = TokenAppend(textoEntrada, functionObject.ToString());
                            cursorPos = textoEntrada.Length;
                            Refresh();
                        }
                        else
                        {
                            // In algebraic mode a non-immediate or unknown function is typed
                            // instead of run. A function with parameters gets "(" added: "2*" with
                            // SIN becomes "2*SIN(". Selecting Op/<Enter> makes the next Enter
                            // evaluate the line.
                            if (modoAlgebraico && (FuncionCalculadora.GetFun(functionObject.ToString()) == null || !FuncionCalculadora.GetFun(functionObject.ToString()).inmediata))
                            {
                                FuncionCalculadora f = FuncionCalculadora.GetFun(functionObject.ToString());

                                bEntradaTerminada = false;
                                textoEntrada += functionObject.ToString();

                                if (f != null && f.IsParamFun())
                                    textoEntrada += "(";

                                cursorPos = textoEntrada.Length;
                                SelectFunctionInGUI("Op", "<Enter>");
                                Refresh();
                            }
                            else
                            {
                                // Undo is pushed before anything except UNDO and REDO, so they do
                                // not overwrite the undo state they depend on.
                                if (LabelFunction.Text.ToUpper() != "REDO" && LabelFunction.Text.ToUpper() != "UNDO") PushUndo();

                                // With a line open, this Enter only pushes the line; the selected
                                // function runs on a later Enter.
                                if (!bEntradaTerminada)
                                {
                                    TerminarEntrada();
                                    Refresh();
                                }
                                else
                                {
                                    listener.EvalFunction(functionObject.ToString());
                                    listener.AddLog(functionObject.ToString());
                                    Refresh();
                                }
                            }
                        }
                    }
                    break;
                // Starts a one-shot 1000 ms timer only when none is pending, so key autorepeat
                // does not restart the delay; releasing F9 earlier cancels it in OnKeyUp.
                case Keys.F9:
                    bCambiadoModo = false;
                    if (timerCambioModoAlpha == null)
                        timerCambioModoAlpha = new Timer(new TimerCallback(TimerAlpha), this, 1000, Timeout.Infinite);
                    break;
                default:
                    if (bEntradaAlpha)
                    {
                        // Any alpha key opens the line before the multi-press edit.
                        SetEntradaTerminada(false);

                        KeyDownMultiChar(ref textoEntrada, ref cursorPos, arg);

                        if (timerRefresh != null)
                            timerRefresh.Dispose();

                        // 1210 ms is just past the 1200 ms multi-press window, so the refresh
                        // comes once no further press can replace the character.
                        timerRefresh = new Timer(new TimerCallback(TimerRefresh), this, 1210, Timeout.Infinite);
                        
                        Refresh();

                        // An empty line or a string literal is not parsed live.
                        if (textoEntrada.Length == 0 || textoEntrada[0]  == '\"')
                            break;
                    }
                    else
                    {
                        // Maps D0–D9 to '0'–'9'; for example Keys.D5 gives '5'. Any modifier bit
                        // puts KeyData outside this range, so modified digits type nothing.
                        if (arg.KeyData >= Keys.D0 && arg.KeyData <= Keys.D9)
                            c = (char)((int)arg.KeyData - (int)Keys.D0 + '0');
                        // F8 toggles a leading minus sign once the line has a decimal point ("3.5"
                        // becomes "-3.5" and back); without a point it types '.' ("3" becomes
                        // "3.").
                        if (arg.KeyData == Keys.F8)
                        {
                            bool tieneComaFlotante = false;
                            for (int i = 0; i < textoEntrada.Length; i++)
                                if (textoEntrada[i] == '.') tieneComaFlotante = true;

                            if (tieneComaFlotante)
                            {
                                if (textoEntrada.Length > 0 && textoEntrada[0] == '-')
                                    textoEntrada = textoEntrada.Substring(1);
                                else textoEntrada = '-' + textoEntrada;
                            }
                            else c = '.';
                        }

                        if (c > '\0')
                        {
                            textoEntrada += c;
                            SetEntradaTerminada(false);
                        }

                        cursorPos = textoEntrada.Length;
                        Refresh();
                        base.OnKeyDown(arg);
                    }

                    // Each key press re-parses the whole line so errors are flagged while typing;
                    // the cursor moves to the error only on Enter. Debuger.noError is raised
                    // around the parse, so the debugger stays shut.
                    try
                    {
                        Debuger.noError++;
                        Parser.Parser p = new Parser.Parser();
                        p.parse(textoEntrada);
                    }
                    catch (CalcException e)
                    {
                        if (e.obj is Parser.Parser)
                            listener.errorFlag = true;
                    }
                    finally
                    {
                        Debuger.noError--;
                    }

                    break;
            }
            }
            catch (Exception e)
            {
                ShowError(e);
            }
        }

        #region FuncionGrupoBack y SetEntradaAlpha

        /// <summary>
        /// Moves grupoFunciones up to its parent, then GotoGrupo indexes that level's own parent
        /// with numFuncion.
        /// </summary>
        public void FuncionGrupoBack()
        {
            grupoFunciones = grupoFunciones.parent;
            GotoGrupo(numFuncion);
        }

        /// <summary>
        /// Does nothing when the mode is unchanged. Otherwise it notifies the listener and hides
        /// both labels in alpha mode, which also makes AlturaEtiquetas return 0.
        /// </summary>
        public void SetEntradaAlpha(bool flag)
        {
            if (bEntradaAlpha != flag)
            {
                bEntradaAlpha = flag;
                listener.SetEntradaAlpha(flag);
                FunctionGroup.Visible = !flag;
                LabelFunction.Visible = !flag;
                Refresh();
            }
        }

        #endregion

        #region TimerRefresh y TimerAlpha

        /// <summary>
        /// The timers call on a pool thread, so the work is handed to the UI thread, where the
        /// keys replace the timers. A refresh that comes while a later key's window is still open
        /// belongs to a timer that key replaced, and leaves the later one alone.
        /// </summary>
        static public void TimerRefresh(object obj)
        {
            CalcEntry calc = (CalcEntry)obj;
            if (calc.InvokeRequired)
            {
                calc.BeginInvoke(new TimerCallback(TimerRefresh), obj);
                return;
            }
            // A key pressed within the last 1200 ms means this callback belongs to a timer that
            // key has since replaced.
            if ((DateTime.Now - lastMultiKey).TotalMilliseconds < TIEMPOMULTIKEY)
                return;
            if (timerRefresh != null)
                timerRefresh.Dispose();
            timerRefresh = null;
            // Moves the last press an hour back, so the next key always inserts a new character.
            lastMultiKey = DateTime.Now - new TimeSpan(0, 1, 0, 0, 0);
            calc.Refresh();
        }

        /// <summary>
        /// Runs on the UI thread after marshalling. A release that nulled the timer before this
        /// call arrived cancels the toggle, so a short press never switches modes.
        /// </summary>
        static public void TimerAlpha(object obj)
        {
            CalcEntry c = (CalcEntry)obj;
            if (c.InvokeRequired)
            {
                c.BeginInvoke(new TimerCallback(TimerAlpha), obj);
                return;
            }
            if (c.timerCambioModoAlpha != null)
            {
                c.timerCambioModoAlpha.Change(Timeout.Infinite, Timeout.Infinite);
                c.timerCambioModoAlpha.Dispose();
                c.timerCambioModoAlpha = null;
                c.SetEntradaAlpha(!c.bEntradaAlpha);
                CalcEntry.bCambiadoModo = true;
            }
        }

        #endregion

        /// <summary>
        /// Joins op onto str. Unquoted text keeps tokens space-separated with a trailing space: "2"
        /// or "2 " plus "+" both give "2 + ". Text starting with ' gets op appended directly, plus
        /// "(" for a function with parameters: "'x*" plus SIN gives "'x*SIN(". An empty str returns
        /// op alone.
        /// </summary>
        public string TokenAppend(string str, string op)
        {
            if (str == "") return op;

            if (str.Substring(0, 1) != "'")
            {
                if (str.Substring(str.Length - 1, 1) != " ")
                    return str + " " + op + " ";
                else return str + op + " ";
            }
            else
            {
                str += op;
                FuncionCalculadora f = FuncionCalculadora.GetFun(op);
                if (f != null && f.IsParamFun())
                    str += "(";
                return str;
            }
        }

        /// <summary>
        /// Characters that start a multi-token construct on the line.
        /// </summary>
        public bool IsOpenEdicion(string op)
        {
            return op == "'" || op == "«" || op == "[" || op == "{" || op == "#" || op == "(";
        }

        /// <summary>
        /// Count of opening characters minus closing ones: "[ [ 1 ] 2" gives 1.
        /// </summary>
        public static int CountBalance(string entrada, char i, char f)
        {
            int balance = 0;
            foreach (char c in entrada)
            {
                if (c == i) balance++;
                if (c == f) balance--;
            }
            return balance;
        }

        /// <summary>
        /// ' and # close on any matching character; », ] and } close only the outermost block,
        /// which is when the balance is exactly 1. "[ [ 1 ]" has a balance of 1, so the next "]"
        /// closes it.
        /// </summary>
        public bool IsCloseEdicion(string op, string ini)
        {
            if ((ini == "'" && op == "'") || (ini == "#" && op == "#")
                || (ini == "«" && op == "»" && CountBalance(textoEntrada, '«', '»') == 1)
                || (ini == "[" && op == "]" && CountBalance(textoEntrada, '[', ']') == 1)
                || (ini == "{" && op == "}" && CountBalance(textoEntrada, '{', '}') == 1))
                return true;
            else return false;
        }

        /// <summary>
        /// True means fun should be appended as a token of an open construct; false means the line
        /// can be finished or evaluated. When fun closes the construct, it is appended here and
        /// false is returned, so callers must not append it again.
        /// </summary>
        public bool ModoEdicionLinea(string fun)
        {
            bool ct = false;
            for (int i = 0; i < textoEntrada.Length; i++)
            {
                if(textoEntrada[i] == '"')
                    ct = !ct;
            }

            // An odd number of '"' means the line is inside a string literal: 'say "hi' contains
            // one quote, so it stays open.
            if (ct) return true;

            // fun opens a construct on an empty line.
            if (textoEntrada.Length == 0 && IsOpenEdicion(fun))
                return true;
            bool flag = (textoEntrada.Length > 0 && IsOpenEdicion(textoEntrada.Substring (0, 1)));
          
            if (!flag) return false;

            if (IsCloseEdicion(fun, textoEntrada.Substring (0, 1)))
            {
                textoEntrada += fun;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Handles only ESC and returns true when it does; every other character returns false for
        /// the caller to process.
        /// </summary>
        public bool OnKeyPress(FormCalc form, object sender, KeyPressEventArgs e)
        {
            char c = e.KeyChar;
            if (c == 27) // ESC
            {
                if (textoEntrada != "")
                {
                    // With text, ESC deletes the character before the cursor: "123" with the
                    // cursor at 3 becomes "12" with the cursor at 2. The line counts as finished
                    // once it becomes empty.
                    if (cursorPos > 0)
                    {
                        if (cursorPos == -1 || cursorPos > textoEntrada.Length)
                            cursorPos = textoEntrada.Length;

                        textoEntrada = textoEntrada.Substring(0, cursorPos - 1) +
                            (cursorPos < textoEntrada.Length ? textoEntrada.Substring(cursorPos) : "");

                        --cursorPos;

                        SetEntradaTerminada(textoEntrada.Length == 0);
                        Refresh();
                    }
                }
                else
                {
                    // On an empty line, ESC drops the top of the stack after pushing undo, so the
                    // drop can be undone; a failure is shown rather than thrown.
                    SetEntradaTerminada(true);
                    try
                    {
                        PushUndo();
                        listener.popStack();
                        listener.Refresh();
                    }
                    catch (Exception f)
                    {
                        listener.ShowError(f);
                    }
             
                }
                return true;
            }
            else return false;
        }
    }

    #endregion
}
