/*
 * Main calculator window: it holds the value stack (registros, top at index 0) and the named
 * memories (memorias), and it hands keys, display and status to the CalcEntry, StackView and
 * Indicadores children. Parsed programs go through Eval, which pushes values or runs control
 * structures and calls EvalFunctionRec for names. EvalFunctionRec tries, in order, a method of the
 * top entry, a registered function, a store or recall, and finally a new symbolic identifier. The
 * static fields (theFormCalc, number formats, base, angle mode) are shared with other classes and
 * need the constructor to have set theFormCalc. Settings are kept as registry values, and
 * memories, menu names, libraries and the stack are saved to Calc.xml on Done and reloaded by
 * LoadState at startup.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Globalization;
using OpenNETCF.Win32;

namespace SmartSciCalc
{
  /// <summary>
  /// The form is the listener its CalcEntry reports to. The static theFormCalc points at the
  /// running instance so that static helpers such as SetBase and SetPrecis can reach it.
  /// </summary>
  public class FormCalc : System.Windows.Forms.Form, IEntryListener
  {
    public const int LapsoTimer = 10000;

    public enum ModoAngulo {ModoRadianes, ModoSexagesimal};

    /// <summary>
    /// Nesting depth of TryEval: it goes up before the protected body runs and down on both the
    /// normal path and the failure path, and RecoverState puts it back to zero.
    /// </summary>
    public int nTries = 0;
    public int nWorking = 0;

    public bool bMostarEtiquetas = true;

    static public FormCalc theFormCalc = null;
    /// <summary>
    /// Number base for display, 10 by default. SetBase changes it and writes it to the BASE
    /// registry value.
    /// </summary>
    static public int baseNumerica = 10;
    static public ModoAngulo modoAngulo = ModoAngulo.ModoRadianes;
    /// <summary>
    /// Read from the LABL registry value in the constructor and flipped by the Labels menu item,
    /// which writes it back.
    /// </summary>
    static public bool bMostrarEtiquetas = true;
    static public string formatNumeric = "{0:G6}";
    /// <summary>
    /// Eval sets this at the start of each call and clears it at the end, so after an exception
    /// escapes it still holds the value that was being evaluated.
    /// </summary>
    static public Parser.ValorStack lastValorStack = null; // For debug propouses

    /// <summary>
    /// Memory names created with null values by the constructor and again by ClearMem.
    /// </summary>
    static public string[] memoriasPorDefecto = {"X","Y","Z","T","F1","F2","F3","R0","R1","R2","R3","R4","R5","R6","R7","R8","R9"};
    /// <summary>
    /// Upper-cased memory names in the order they were first created, which the Hashtable does not
    /// keep. AddMemoriaGlobal appends only names it has not seen.
    /// </summary>
    public ArrayList memoriasOrder = new ArrayList();

    public const int MAXSTRINGREG = 21;
    /// <summary>
    /// Pixel height of the indicator strip at the top; PosicionaControles places the stack view
    /// directly below it.
    /// </summary>
    public const int ALTURAINDICADORES = 24;

    /// <summary>
    /// Setting the flag repaints the indicator strip straight away, so indicadores must already
    /// exist.
    /// </summary>
    public bool errorFlag
    {
        set
        {
            bErrorFlag = value;
            this.indicadores.Refresh();
        }
        get
        {
            return bErrorFlag;
        }
    }
    private bool bErrorFlag = false;

    /// <summary>
    /// When true, the stack view gets key input instead of the entry line; SetViewStack keeps this
    /// and focusControl in step.
    /// </summary>
    bool bViewStack = false;

    /// <summary>
    /// Set from Debuger.GetDebuger in the constructor. It is null until then, which is why
    /// UserAbort and SetChecks test it.
    /// </summary>
    public Debuger debuger = null;

    /// <summary>
    /// While non-null, AddMemoriaGlobal records each new name in this group and does not create
    /// store menu entries for it. LoadState points it at a fresh group while it restores memories.
    /// </summary>
    static public GrupoFunciones currentLibrary = null;

    /// <summary>
    /// These properties and the short methods below pass straight through to calcEntry, so they can
    /// only be used after the constructor has created it.
    /// </summary>
    public object functionObject
    {
      get { return calcEntry.functionObject; }
      set { calcEntry.functionObject = value; }
    }

    public GrupoFunciones grupoFunciones
    {
      get { return calcEntry.grupoFunciones; }
      set { calcEntry.grupoFunciones = value; }
    }

    public int numFuncion
    {
      get { return calcEntry.numFuncion; }
      set { calcEntry.numFuncion = value; }
    }

    public string textoEntrada
    {
      get { return calcEntry.textoEntrada; }
      set { calcEntry.textoEntrada = value; }
    }

    public bool bEntradaTerminada 
    {
      get { return calcEntry.bEntradaTerminada; }
      set { calcEntry.bEntradaTerminada = value; }
    }

    public bool modoAlgebraico
    {
      get { return calcEntry.modoAlgebraico; }
      set { calcEntry.modoAlgebraico = value; }
    }

    public int cursorPos
    {
      get { return calcEntry.cursorPos; }
      set { calcEntry.cursorPos = value; }
    }

    public void FuncionGrupoBack()
    {
      calcEntry.FuncionGrupoBack();
    }

    public bool TerminarEntrada()
    {
      return calcEntry.TerminarEntrada();
    }

    public void TypeTextoEntrada(string t)
    {
      calcEntry.TypeTextoEntrada(t);
    }

    public void GotoGrupo(int idx)
    {
      calcEntry.GotoGrupo(idx);
    }

    public int numGrupo
    {
      get { return calcEntry.numGrupo; }
      set { calcEntry.numGrupo = value; }
    }

    /// <summary>
    /// For every function except REDO (compared case-insensitively), an undo snapshot is pushed
    /// first, which enables Undo and disables Redo. The form repaints only when OnEnter returns
    /// true.
    /// </summary>
    public void Eval(string fun, IEvaluable e)
    {
      if (fun.ToUpper() != "REDO")
        this.PushUndo();
      if (e.OnEnter(this))
        this.Refresh();
    }

    /// <summary>
    /// Invalidates the indicator strip so it repaints on the next paint cycle.
    /// </summary>
    public void SetEntradaAlpha(bool f)
    {
      indicadores.Invalidate();
    }

    /// <summary>
    /// Inside a running code block (the debugger stack is non-empty), the debugger decides what
    /// happens: false throws CalcAbort and true lets evaluation go on. Outside any block it always
    /// throws CalcAbort.
    /// </summary>
    public bool UserAbort()
    {
      if (debuger != null && debuger.stack.Count > 0)
      {
        if (!debuger.UserAbort())
          throw new CalcAbort();
        return true;
      }
      else
        throw new CalcAbort();
    }

    /// <summary>
    /// The log holds TrazaOp records. The History handler replays a chosen record by pushing a
    /// clone of its entry or, when it has none, by evaluating its function name again.
    /// </summary>
    public void AddLog(EntradaStack s)
    {
      log.Add(new TrazaOp(s));
    }

    /// <summary>
    /// Layout is recalculated on every resize so the three children keep filling the client area.
    /// </summary>
    protected override void OnResize(System.EventArgs e)
    {
      base.OnResize(e);
      PosicionaControles();
    }

    /// <summary>
    /// Stacks the children vertically. Example: a 240x320 client with an entry height of 40 puts
    /// the indicators at y 0 (height 24), the stack view at y 24 (height 256) and the entry at y
    /// 280. The constructor creates indicadores after the other two children, so a non-null
    /// indicadores means all three exist.
    /// </summary>
    public void PosicionaControles()
    {
      if (indicadores == null)
        return;
      indicadores.Location = new Point(0,0);
      indicadores.Size = new Size(this.ClientSize.Width,ALTURAINDICADORES);
      stackView.Location = new Point(0,ALTURAINDICADORES);
      stackView.Size = new Size(this.ClientSize.Width,this.ClientSize.Height - ALTURAINDICADORES - calcEntry.Altura);
      calcEntry.Location = new Point(0,this.ClientSize.Height - calcEntry.Altura);
      calcEntry.Size = new Size(this.ClientSize.Width,calcEntry.Altura);
    }

    /// <summary>
    /// Called when the entry line changes height. The layout reads calcEntry.Altura directly, and
    /// the stack view is refreshed because its height changed.
    /// </summary>
    public void OnAlturaEntry(int h)
    {
      PosicionaControles();
      this.stackView.Refresh();
    }

    public StackView stackView = null;
    public CalcEntry calcEntry = null;
    public Indicadores indicadores = null;

    public void AddLog(string s)
    {
      log.Add(new TrazaOp(s));
    }

    public ArrayList log = new ArrayList();

    /// <summary>
    /// Shared random generator for the calculator's functions.
    /// </summary>
    public System.Random random = new System.Random();

    /// <summary>
    /// Both dialogs are created on first use by their menu items and reused afterwards.
    /// </summary>
    public CatalogoFunciones catalogo = null;
    public BrowseLog browseLog = null;

    public CategoriaConversion conversiones = null;
    /// <summary>
    /// Units taken from the first popped entry that carries units while a function runs.
    /// EvalFunctionRec resets it before each function, popStack checks later pops against it, and
    /// setCurrentUnits applies it to the result.
    /// </summary>
    public Conversion currentUnits = null;
    /// <summary>
    /// Set to the function's parameter just before that function's delegate runs.
    /// </summary>
    public object parameterFunction = null;
    
    public void OnEnter(FormCalc form)
    {
    }


    [System.Runtime.InteropServices.DllImport("coredll.dll")]
    public extern static void Sleep(long milisegundos);

    /// <summary>
    /// Native key-state query used by IsKeyOn to poll the keyboard while a computation runs.
    /// </summary>
    [DllImport("coredll.dll")]
    public static extern short GetAsyncKeyState(int vkey);

    /// <summary>
    /// Bit 15 of the result is set while the key is held down, so a result of 0x8001 gives true and
    /// 0x0001 gives false.
    /// </summary>
    public static bool IsKeyOn(int nKey)
    {
      return (GetAsyncKeyState(nKey) & (1<<15)) != 0;
    }

    /// <summary>
    /// Number of entries on the stack.
    /// </summary>
    public int Depth() { return registros.Count; }

    /// <summary>
    /// Formats with the shared invariant NumberFormatInfo, so the decimal separator is always '.'.
    /// With the default "{0:G5}", 3.14159265 becomes "3.1416".
    /// </summary>
    static public string ReducedNumber(double v)
    {
      return string.Format(nfi,reducedFormat,v);
    }

    static public string StdNumber(double v)
    {
      return string.Format(nfi,normalFormat,v);
    }

    /// <summary>
    /// The keys are copied into an array first because DelMemoria removes entries from memorias,
    /// which must not change while it is being enumerated. Each deletion also removes that name's
    /// store entries from the menus. Then the stack and order list are emptied and the default
    /// names are recreated with null values.
    /// </summary>
    public void ClearMem()
    {
      int n = memorias.Count;
      string[] names = new string[n];
      int i = 0;
      foreach (string s in memorias.Keys)
      { 
        names[i++] = s;
      }
      for (i = 0; i < n; i++) 
        this.DelMemoria(names[i]);
      memorias.Clear();
      registros.Clear();
      memoriasOrder = new ArrayList();
      // Closes any open library before the default names are recreated.
      GrupoFunciones.SetLib(null);
      foreach (string s in memoriasPorDefecto)
      {
        this.AddMemoria(s,null);
      }
      // The library group is replaced with a fresh one built from the built-in list, in the
      // root menu too.
      int idx = FuncionCalculadora.root.lista.IndexOf(GrupoFunciones.GetLibs());
      // The index was found just above, while GetLibs still returned the old group, and it is
      // reused below so the new group takes the old group's place in the root list.
      GrupoFunciones.allGrupos.Remove("Libs");
      GrupoFunciones libs = new GrupoFunciones("Libs", FuncionCalculadora.funcionesLib);
      libs.AddBack();
      libs.parent = FuncionCalculadora.root;
      FuncionCalculadora.root[idx] = libs;
    }

    /// <summary>
    /// Raises an internal error when the stack depth is not exactly d.
    /// </summary>
    public void AssertDepth(int d)
    {
      if (d != Depth())
        Error(ErrorCalc.ErrorCalcInternal);
    }

    // Set from the start, as the functions and constants.xml are read before the constructor
    // assigns it.
    public static NumberFormatInfo nfi = CultureInfo.InvariantCulture.NumberFormat;

    /// <summary>
    /// Significant-digit display: n=10 gives "{0:G10}" normally and "{0:G7}" in reduced views, and
    /// n=3 gives "{0:G3}" for both. It repaints through theFormCalc, so the form must exist.
    /// </summary>
    static public void SetPrecis(int n)
    {
      normalFormat = "{0:G" + n.ToString() + "}";
      reducedFormat = "{0:G" + Math.Min(7,n).ToString() + "}";
      theFormCalc.Redraw();
    }

    /// <summary>
    /// Scientific display: n=4 gives "{0:E4}", which shows 12345.6 as "1.2346E+004". The reduced
    /// format is capped at 7 decimals in the same way as SetPrecis.
    /// </summary>
    static public void SetSci(int n)
    {
      normalFormat = "{0:E" + n.ToString() + "}";
      reducedFormat = "{0:E" + Math.Min(7,n).ToString() + "}";
      theFormCalc.Redraw();
    }

    /// <summary>
    /// Restores default double formatting, with seven significant digits in reduced views.
    /// </summary>
    static public void SetStd()
    {
      normalFormat = "{0}";
      reducedFormat = "{0:G7}";
      theFormCalc.Redraw();
    }

    /// <summary>
    /// Fixed decimals, only for 0 to 19: other values are ignored with no redraw. n=2 gives F2 for
    /// both formats, and n=6 gives F6 normally and F4 in reduced views.
    /// </summary>
    static public void SetFix(int n)
    {
      if (n >= 0 && n < 20)
      {
        normalFormat = "{0:F" + n.ToString() + "}";
        reducedFormat = "{0:F" + Math.Min(4,n).ToString() + "}";
        theFormCalc.Redraw();
      }
    }

    /// <summary>
    /// RAD(180) is π and DEG(π/2) is 90.
    /// </summary>
    static public double RAD(double v) { return v*Math.PI/180.0; }
    static public double DEG(double v) { return v*180.0/Math.PI; }

    /// <summary>
    /// The debugger sees the exception first, and it is thrown only when the debugger's Error
    /// returns false. When the debugger accepts it, Error returns normally and the caller carries
    /// on with the next statement.
    /// </summary>
    static public void Error(ErrorCalc code,object obj,string mensaje)
    {
      CalcException e = new CalcException(code,obj,mensaje);
      if (!Debuger.GetDebuger().Error(e))
        throw(e);
    }

    static public void Error(ErrorCalc code,object obj)
    {
      Error(code, obj, null);
    }

    static public void Error(ErrorCalc code)
    {
      Error(code, null);
    }

    public static string lastFunction; // For debugging purpouses


    /// <summary>
    /// Directory of the first module of the running assembly; Calc.xml is read from and written to
    /// this folder.
    /// </summary>
    static public string GetPath()
    {
      return Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
    }

    /// <summary>
    /// The value stack: index 0 is the top (X), push inserts there and popStack removes from there.
    /// </summary>
    public ArrayList registros;
    /// <summary>
    /// Maps upper-cased names to entries. Default names map to null until something is stored in
    /// them.
    /// </summary>
    public Hashtable memorias;
    public Hashtable libreria;

    /// <summary>
    /// Order matters here. Function tables come before the entry control, memorias before the
    /// default memories, registros before LoadState and the first Refresh, theFormCalc before
    /// LoadState, SetModoAlgebraico and SetBase, and the registry key before any menu handler that
    /// writes to it.
    /// </summary>
    public FormCalc()
    {
      InitializeComponent();

      FuncionCalculadora.CreateFunciones(this);
      calcEntry = new CalcEntry(this);
      memorias = new Hashtable();
      stackView = new StackView(this);
      indicadores = new Indicadores(this);

      CalcEntry.CreateTablaMultipulsacion();


      this.stackView.Visible = true;
      this.calcEntry.Visible = true;
      this.indicadores.Visible = true;

      // Keys go to the entry line until the stack view is switched on.
      focusControl = calcEntry;

      this.Controls.Add(this.calcEntry);
      this.Controls.Add(this.stackView);
      this.Controls.Add(this.indicadores);
      PosicionaControles();

      // AddMemoria picks a local or global store from the current variable frame; the default
      // names start with null values.
      foreach (string s in memoriasPorDefecto)
      {
        AddMemoria(s,null);
      }

      foreach (string sfun in FuncionCalculadora.funcionesStoreFix)
      {
        FuncionCalculadora.GetGrupo("Names").Add(sfun);
      }

      // The stack must exist before LoadState restores saved stack items and before Refresh reads
      // register 0.
      registros = new ArrayList();

      // Read configuration options

      key = Registry.CurrentUser.CreateSubKey("Software\\SciCalc");

      object o;
      // A setting is applied only when the stored value comes back as uint: ANGLE 1 selects
      // degrees and any other uint selects radians. A missing value gives the boxed int 0, so the
      // radians default stays.
      o = key.GetValue("ANGLE",0);
      if (o is uint)
      {
        if ((uint)o == 1)
          this.menuItemDEG_Click(this, null);
        else
          this.menuItemRAD_Click(this, null);
      }

      // Both values are compared as strings with "0". A missing LABL defaults to 1, so labels are
      // on; a missing FRAC defaults to 0, so fractions are off.
      bMostrarEtiquetas = key.GetValue("LABL",1).ToString() != "0";
      EntradaDouble.bMostrarFracciones = key.GetValue("FRAC",0).ToString() != "0";
      // The debugger has not been fetched yet, so SetChecks leaves Debug unchecked at this point.
      SetChecks();

      // MATH 1 turns string drawing on and 0 turns it off. SetMathExpr writes the value back and
      // redraws.
      o = key.GetValue("MATH",1);
      if (o is uint)
      {
        SetMathExpr((uint)o==1?true:false);
      }

      // Start on the first root group with its first function selected.
      grupoFunciones = (GrupoFunciones)FuncionCalculadora.root[0];
      calcEntry.FunctionGroup.Text = grupoFunciones.ToString();
      numFuncion = 0;
      numGrupo = 0;
      numFuncion = 0;
      this.SetLabelFunction();
      
      nfi = CultureInfo.InvariantCulture.NumberFormat;
      // From here on, static helpers such as SetBase, SetPrecis and ShowError can reach this form.
      theFormCalc = this;

      object mode;
      // MODE is read now but only applied after LoadState, through SetModoAlgebraico.
      mode = key.GetValue("MODE",0);

      debuger = Debuger.GetDebuger();
      // A two-entry menu with an empty first item and "cancel" as its second; it is built here but
      // not attached to the form.
      menuCancel = new MainMenu();
      this.menuCancel.MenuItems.Add(new MenuItem());
      MenuItem menuYes = new MenuItem();
      menuYes.Text = "cancel";
      this.menuCancel.MenuItems.Add(menuYes);

      // Character input goes to whichever control focusControl points at.
      this.KeyPress += new KeyPressEventHandler(FormCalc_KeyPress);

      // Runs after the defaults exist, so a saved memory with a default name replaces the
      // default's null value.
      LoadState();

      this.Refresh();

      // A uint 0 selects RPN and any other uint selects algebraic; a missing or non-uint value
      // gives RPN.
      if (mode is uint)
      {
        this.SetModoAlgebraico((uint)mode==0?false:true);
      } else
        this.SetModoAlgebraico(false);

      // BASE defaults to 10. SetBase applies it, writes it back and refreshes the menu checks.
      o = key.GetValue("BASE",10);
      if (o is uint)
        SetBase(int.Parse(o.ToString()));
    }

    /// <summary>
    /// Limpia los recursos que se estén utilizando.
    /// </summary>
    ~FormCalc()
    {
      // The finalizer only drops references; clearing theFormCalc stops static helpers from
      // reaching this instance.
      timer = null;
      theFormCalc = null;
    }

    /// <summary>
    /// Counts single quotes. ReadFromFile uses it to keep joining tokens until a quoted name is
    /// closed: "'a" gives 1 and "'a'" gives 2.
    /// </summary>
    private int CuentaComilla(string s)
    {
      int n = 0;
      for (int i=0;i<s.Length;i++)
      {
        if (s[i] == '\'')
          n++;
      }
      return n;
    }

    /// <summary>
    /// Brings every menu check mark into line with the current state. Math expr. is checked when
    /// bDrawStrings is false, and Debug is checked only when a debugger exists and forceBreak is
    /// set.
    /// </summary>
    public void SetChecks()
    {
        menuItemFractions.Checked = EntradaDouble.bMostrarFracciones;
        menuItemMathExpr.Checked = !StackView.bDrawStrings;
        menuItemDec.Checked = baseNumerica == 10;
        menuItemDEG.Checked = modoAngulo == ModoAngulo.ModoSexagesimal;
        menuItemRAD.Checked = modoAngulo == ModoAngulo.ModoRadianes;
        menuItemFractions.Checked = EntradaDouble.bMostrarFracciones;
        menuItemHex.Checked = baseNumerica == 16;
        menuItemOct.Checked = baseNumerica == 8;
        menuItemBin.Checked = baseNumerica == 2;
        menuItemDec.Checked = baseNumerica == 10;
        menuItemViewStack.Checked = bViewStack;
        menuItemDebug.Checked = this.debuger!=null?this.debuger.forceBreak:false;
        menuItemLabels.Checked = bMostrarEtiquetas;
        menuItemAlg.Checked = this.modoAlgebraico?true:false;
        menuItemRpn.Checked = this.modoAlgebraico?false:true;
    }
    /// <summary>
    /// Needs both theFormCalc and its registry key, so it can only run once the constructor has set
    /// them.
    /// </summary>
    static public void SetBase(int nuevaBase)
    {
      baseNumerica = nuevaBase;
      theFormCalc.Redraw();
      theFormCalc.key.SetValue("BASE",baseNumerica);
      theFormCalc.SetChecks();
    }

    /// <summary>
    /// Pops the top entry and returns it in name form through AsNombre.
    /// </summary>
    public string popNombre()
    {
      return popStack().AsNombre();
    }

    /// <summary>
    /// Lines that are empty or start with '#' are dropped, and the rest are joined with spaces and
    /// split on whitespace into tokens. "-&gt;" with the next token is evaluated as a store,
    /// "$include" reads the named file recursively, "$slib"/"$elib" open and close a library, a "«"
    /// block is collected until its nesting balances, and a quoted name is joined until it is
    /// closed. Every other token is pushed as parsed. A missing file or any failure below
    /// propagates to the caller.
    /// </summary>
    public bool ReadFromFile(string nombre)
    {
      bool bRet = false;

      // The wait cursor stays up until TerminateWait near the end.
      DoWait();  // Show Wait cursor

      string s ;
      string sLines = "";
      StreamReader f = File.OpenText(nombre);
      do
      {
        s = f.ReadLine();
        if (s != null && s != "" && s[0] != '#')
          sLines += " " + s;
      }
      while (s != null);
      f.Close();

      if (sLines != null)
      {
        // Runs of spaces produce empty tokens, which the loop below skips.
        string[] tokens = sLines.Split(new Char[] {' ','\n','\r','\t'});
        for (int i=0;i<tokens.Length;i++)
        {
          // Writing the ASCII forms as guillemets means block detection below only has to look for
          // "«" and "»".
          if (tokens[i] == ">>") tokens[i] = "»";
          if (tokens[i] == "<<") tokens[i] = "«";
        }
        for (int i=0;i<tokens.Length;i++)
        {
          string token = tokens[i];
          if (token == "")
            continue;
          if (token == "->")
          {
            // The name after "->" is consumed, so "-> X" becomes one store command for X.
            token += " " + tokens[++i];
            EvalFunctionRec(token); // storage command
          }
          else
            if (token == "$include")
            {
              string nombreinc = tokens[++i];
              // Recursion shares this form's stack and memories, so an included file's values and
              // stores land in the same place.
              ReadFromFile(nombreinc);
            }
            else
              if (token == "$slib")
              {
                string nombrelib = tokens[++i];
                GrupoFunciones.SetLib(nombrelib);
              }
              else
              if (token == "$elib")
              {
                GrupoFunciones.SetLib(null);
              }
              else
                if (token == "«") // Start code block
                {
                  // Example: the tokens « 1 « 2 » » take np through 1, 2, 1, 0, which gives the
                  // text "« 1 « 2 » »". That text is parsed as one entry and pushed, not run.
                  int np = 0;
                  string cadena = token;
                  do
                  {
                    if (token == "«")
                      np++;
                    if (token == "»")
                      np--;
                    if (np > 0)
                    {
                      token = tokens[++i];
                      cadena += " " + token;
                    }
                  } while(np > 0);
                  pushStack(EntradaStack.FromString(cadena));
                }
                else
                  if (token[0] == '\'')
                  {
                    // Pieces are joined without spaces: the tokens "'a" and "b'" give "'ab'".
                    string cadena = token;
                    while(CuentaComilla(cadena) < 2)
                      cadena += tokens[++i];
                    pushStack(EntradaStack.FromString(cadena));
                  } else
                    pushStack(EntradaStack.FromString(token));
        }
      }

      // Reaching this point means every token was handled; failures leave by exception rather than
      // by a false result.
      bRet = true;

      TerminateWait();  // View normal cursor

      return bRet;
    }

    /// <summary>
    /// Calc.xml is read by position: child 0 holds memories, 1 menu names, 2 libraries and 3 the
    /// stack, which is the order StoreMemories writes. Each entry has its own try, so a bad one is
    /// skipped. A failure outside those abandons the rest quietly.
    /// </summary>
    public void LoadState()
    {
      try
      {
        string pathName = GetPath()+ "\\Calc.xml";
        if (File.Exists(pathName))
        {
          XmlDocument doc = new XmlDocument();
          // With no resolver, external resources referenced by the file are not fetched while
          // loading.
          doc.XmlResolver = null;

          doc.Load(pathName);

          XmlNode m = doc.DocumentElement.ChildNodes[0];

          // The memories take their menu entries from the names below, so they are loaded into a
          // library of their own that nothing lists.
          FormCalc.currentLibrary = new GrupoFunciones();
          foreach (XmlNode mem in m.ChildNodes)
          {
            try
            {
              string nombre = mem.Attributes["Name"].Value;
              AddMemoria(nombre,EntradaStack.FromStringDelayed(mem.InnerXml, nombre));
            } catch(Exception) {}
          }
          GrupoFunciones.SetLib(null);

          {
            XmlNode mem = doc.DocumentElement.ChildNodes[1];

            foreach (XmlNode mname in mem.ChildNodes)
            {
              try
              {
                string nombre = mname.Attributes["Name"].Value;
                // The default names are already in the menus.
                if (!FuncionCalculadora.GetGrupo("Recall").lista.Contains(nombre))
                  FuncionCalculadora.AddFuncionAlmacen(this,nombre);
              } catch(Exception) {}
            }
          }

          {
            XmlNode libs = doc.DocumentElement.ChildNodes[2];

            foreach (XmlNode nl in libs.ChildNodes)
            {
              // Loose Name entries at the library level have no group of their own; they go back
              // into Libs unless it already holds them, as it holds Load from the start.
              if (nl.Name == "Name")
              {
                if (!GrupoFunciones.GetLibs().lista.Contains(nl.Attributes["Name"].Value))
                  GrupoFunciones.GetLibs().Add(nl.Attributes["Name"].Value);
                continue;
              }

              string nombrelib = nl.Attributes["Name"].Value;

              // Library entries with an empty name are skipped.
              if (nombrelib == "")
                continue;

              // SetLib gives back the group for that library name; its saved function names are
              // added to it, and it is closed again before the next library.
              GrupoFunciones l = GrupoFunciones.SetLib(nombrelib);

              foreach (XmlNode n in nl.ChildNodes)
              {
                string nombre = n.Attributes["Name"].Value;
                l.Add(nombre);
              }
              GrupoFunciones.SetLib(null);
            }
          }

          {
            XmlNode mem = doc.DocumentElement.ChildNodes[3];

            int i = 0;
            // The stack starts empty here, so SetReg appends the items in file order, top first.
            // The index moves on only after a successful parse, so an unreadable item does not
            // leave a gap.
            foreach (XmlNode reg in mem.ChildNodes)
            {
              try
              {
                EntradaStack entrada = EntradaStack.FromString(reg.InnerXml);
                this.SetReg(i++,entrada);
              } catch(Exception) {}
            }
          }

        }
      } catch(Exception) {}

      // Runs whichever way the loading ends, so no library is left open.
      GrupoFunciones.SetLib(null);
    }

    /// <summary>
    /// The four sections must be written in this order because LoadState finds them by position.
    /// Memories holding null and entries whose ToStringRecoverableLabel returns null are left out.
    /// Any failure outside the per-entry tries is swallowed, and the file is then not saved.
    /// </summary>
    public void StoreMemories()
    {
      try
      {
        // Counts only the stack items actually written, so the Idx attributes stay consecutive
        // when entries are skipped; LoadState itself goes by element order.
        int idx = 0;
        XmlDocument doc = new XmlDocument();

        XmlNode calculatorElement = doc.CreateElement("Calc");
        doc.AppendChild(calculatorElement);

        XmlNode memoriesElement = doc.CreateElement("Memories");
        calculatorElement.AppendChild(memoriesElement);

        foreach (DictionaryEntry d in memorias)
        {
          if (d.Value != null)
          {
            try
            {
              XmlNode mem = doc.CreateElement("Mem");
              XmlNode atrib = doc.CreateNode(XmlNodeType.Attribute, "Name","");
              atrib.Value = (string)d.Key;
              mem.Attributes.SetNamedItem(atrib);

              EntradaStack entrada = (EntradaStack)d.Value;
              string s = entrada.ToStringRecoverableLabel();
              if (s != null)
              {
                mem.InnerXml = s;
                memoriesElement.AppendChild(mem);
              }
            } catch(Exception) {}
          }
        }

        XmlNode names = doc.CreateElement("Names");
        calculatorElement.AppendChild(names);

        // The Recall group's names are saved so that LoadState can re-add the ones that are not
        // already in the menus.
        foreach (string fun in FuncionCalculadora.GetGrupo("Recall"))
        {
          try
          {
            XmlNode mem = doc.CreateElement("Name");
            XmlNode atrib = doc.CreateNode(XmlNodeType.Attribute, "Name","");
            atrib.Value = fun;
            mem.Attributes.SetNamedItem(atrib);
            names.AppendChild(mem);
          } catch(Exception) {}
        }

        {
          XmlNode libs = doc.CreateElement("Libs");
          calculatorElement.AppendChild(libs);
          GrupoFunciones l = GrupoFunciones.GetLibs();
          // A nested group becomes a Lib element with Name children. A plain string becomes a
          // loose Name directly under Libs, which LoadState puts back into the Libs group.
          foreach (object o in l.lista)
          {
            try
            {
              if (o is GrupoFunciones)
              {
                GrupoFunciones grupolib = (GrupoFunciones)o;
                XmlNode lib = doc.CreateElement("Lib");
                XmlNode atrib = doc.CreateNode(XmlNodeType.Attribute, "Name","");
                atrib.Value = grupolib.ToString();
                lib.Attributes.SetNamedItem(atrib);
                libs.AppendChild(lib);
                foreach (string fun in grupolib.lista)
                {
                  XmlNode mem = doc.CreateElement("Name");
                  atrib = doc.CreateNode(XmlNodeType.Attribute, "Name","");
                  atrib.Value = fun;
                  mem.Attributes.SetNamedItem(atrib);
                  lib.AppendChild(mem);
                }
              }
              else
              {
                XmlNode mem = doc.CreateElement("Name");
                XmlNode atrib = doc.CreateNode(XmlNodeType.Attribute, "Name","");
                atrib.Value = (string)o;
                mem.Attributes.SetNamedItem(atrib);
                libs.AppendChild(mem);
              }
            } catch(Exception) {}
          }
        }

        XmlNode stackregs = doc.CreateElement("Stack");
        calculatorElement.AppendChild(stackregs);

        foreach (EntradaStack entrada in this.registros)
        {
          if (entrada != null)
          {
            try
            {
              XmlNode mem = doc.CreateElement("StackItem");
              XmlNode atrib = doc.CreateNode(XmlNodeType.Attribute, "Idx","");
              atrib.Value = idx.ToString();
              mem.Attributes.SetNamedItem(atrib);
              string s = entrada.ToStringRecoverableLabel();
              if (s != null)
              {
                mem.InnerXml = s;
                stackregs.AppendChild(mem);
                idx ++;
              }
            } catch(Exception) {}
          }
        }

        doc.Save(GetPath()+ "\\Calc.xml");

      } catch(Exception) {}
    }

    /// <summary>
    /// Exception.ToString gives the type, message and stack trace in the box. The form is redrawn
    /// afterwards through theFormCalc.
    /// </summary>
    public void ShowError(Exception exp)
    {
      string s = exp.ToString();
      MessageBox.Show(s,"Error calculator",MessageBoxButtons.OK,MessageBoxIcon.Error,MessageBoxDefaultButton.Button1);
      theFormCalc.Redraw();
    }

    private System.Windows.Forms.MenuItem menuItem7;
    private System.Windows.Forms.MenuItem menuItemViewStack;
    public System.Windows.Forms.MenuItem menuItemDebug;
    private System.Windows.Forms.MenuItem menuItemMatrixEditor;
    private System.Windows.Forms.MenuItem menuItemFractions;
    private System.Windows.Forms.MenuItem menuItem8;
    public System.Windows.Forms.MenuItem menuItemAlg;
    public System.Windows.Forms.MenuItem menuItemRpn;
    private System.Windows.Forms.MenuItem menuItemLabels;
    public System.Threading.Timer timer;
    public System.Threading.Timer waitCursorTimer;
    private System.Windows.Forms.MainMenu mainMenu1;
    private System.Windows.Forms.MenuItem menuItem1;
    private System.Windows.Forms.MenuItem menuItem2;
    private System.Windows.Forms.MenuItem menuItem3;
    private System.Windows.Forms.MenuItem menuItem4;
    private System.Windows.Forms.MenuItem menuAbout;
    private System.Windows.Forms.MenuItem menuItem5;
    private System.Windows.Forms.MenuItem menuItemRAD;
    private System.Windows.Forms.MenuItem menuItemDEG;
    private System.Windows.Forms.MenuItem menuItemHex;
    private System.Windows.Forms.MenuItem menuItemOct;
    private System.Windows.Forms.MenuItem menuItemDec;
    private System.Windows.Forms.MenuItem menuItemBin;
    private System.Windows.Forms.MenuItem menuItemBase;
    private System.Windows.Forms.MenuItem menuItem6;
    private System.Windows.Forms.MenuItem menuItemEdit;
    private System.Windows.Forms.MenuItem menuItemUndo;
    private System.Windows.Forms.MenuItem menuItemView;
    private System.Windows.Forms.MainMenu menuCancel;
    /// <summary>
    /// Registry key opened in the constructor; every persisted setting (ANGLE, LABL, FRAC, MATH,
    /// MODE, BASE) is read and written through it.
    /// </summary>
    public RegistryKey key;
    private System.Windows.Forms.MenuItem menuItemRedo;
    private System.Windows.Forms.MenuItem menuItemMathExpr;

    #region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
    protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		/// <summary>
		/// Builds the Done item and the Calc menu with its Mode and View submenus. Undo and Redo
		/// start disabled until PushUndo runs.
		/// </summary>
		private void InitializeComponent()
		{
      this.mainMenu1 = new System.Windows.Forms.MainMenu();
      this.menuItem1 = new System.Windows.Forms.MenuItem();
      this.menuItem2 = new System.Windows.Forms.MenuItem();
      this.menuItem4 = new System.Windows.Forms.MenuItem();
      this.menuItem3 = new System.Windows.Forms.MenuItem();
      this.menuItem8 = new System.Windows.Forms.MenuItem();
      this.menuItemAlg = new System.Windows.Forms.MenuItem();
      this.menuItemRpn = new System.Windows.Forms.MenuItem();
      this.menuItem6 = new System.Windows.Forms.MenuItem();
      this.menuItemUndo = new System.Windows.Forms.MenuItem();
      this.menuItemRedo = new System.Windows.Forms.MenuItem();
      this.menuItem7 = new System.Windows.Forms.MenuItem();
      this.menuItemMathExpr = new System.Windows.Forms.MenuItem();
      this.menuItemFractions = new System.Windows.Forms.MenuItem();
      this.menuItem5 = new System.Windows.Forms.MenuItem();
      this.menuItemRAD = new System.Windows.Forms.MenuItem();
      this.menuItemDEG = new System.Windows.Forms.MenuItem();
      this.menuItemBase = new System.Windows.Forms.MenuItem();
      this.menuItemHex = new System.Windows.Forms.MenuItem();
      this.menuItemOct = new System.Windows.Forms.MenuItem();
      this.menuItemBin = new System.Windows.Forms.MenuItem();
      this.menuItemDec = new System.Windows.Forms.MenuItem();
      this.menuItemEdit = new System.Windows.Forms.MenuItem();
      this.menuItemView = new System.Windows.Forms.MenuItem();
      this.menuItemViewStack = new System.Windows.Forms.MenuItem();
      this.menuItemDebug = new System.Windows.Forms.MenuItem();
      this.menuItemMatrixEditor = new System.Windows.Forms.MenuItem();
      this.menuAbout = new System.Windows.Forms.MenuItem();
      this.menuItemLabels = new System.Windows.Forms.MenuItem();
      // 
      // mainMenu1
      // 
      this.mainMenu1.MenuItems.Add(this.menuItem1);
      this.mainMenu1.MenuItems.Add(this.menuItem2);
      // 
      // menuItem1
      // 
      this.menuItem1.Text = "Done";
      this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
      // 
      // menuItem2
      // 
      this.menuItem2.MenuItems.Add(this.menuItem4);
      this.menuItem2.MenuItems.Add(this.menuItem3);
      this.menuItem2.MenuItems.Add(this.menuItem8);
      this.menuItem2.MenuItems.Add(this.menuItem6);
      this.menuItem2.MenuItems.Add(this.menuItemUndo);
      this.menuItem2.MenuItems.Add(this.menuItemRedo);
      this.menuItem2.MenuItems.Add(this.menuItem7);
      this.menuItem2.MenuItems.Add(this.menuAbout);
      this.menuItem2.Text = "Calc";
      // 
      // menuItem4
      // 
      this.menuItem4.Text = "History";
      this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
      // 
      // menuItem3
      // 
      this.menuItem3.Text = "Catalog";
      this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
      // 
      // menuItem8
      // 
      this.menuItem8.MenuItems.Add(this.menuItemAlg);
      this.menuItem8.MenuItems.Add(this.menuItemRpn);
      this.menuItem8.Text = "Mode";
      // 
      // menuItemAlg
      // 
      this.menuItemAlg.Text = "Algebraic";
      this.menuItemAlg.Click += new System.EventHandler(this.menuItemAlg_Click);
      // 
      // menuItemRpn
      // 
      this.menuItemRpn.Text = "RPN";
      this.menuItemRpn.Click += new System.EventHandler(this.menuItemRpn_Click);
      // 
      // menuItem6
      // 
      this.menuItem6.Text = "-";
      // 
      // menuItemUndo
      // 
      this.menuItemUndo.Enabled = false;
      this.menuItemUndo.Text = "Undo";
      this.menuItemUndo.Click += new System.EventHandler(this.menuItemUndo_Click);
      // 
      // menuItemRedo
      // 
      this.menuItemRedo.Enabled = false;
      this.menuItemRedo.Text = "Redo";
      this.menuItemRedo.Click += new System.EventHandler(this.menuItemRedo_Click);
      // 
      // menuItem7
      // 
      this.menuItem7.MenuItems.Add(this.menuItemMathExpr);
      this.menuItem7.MenuItems.Add(this.menuItemFractions);
      this.menuItem7.MenuItems.Add(this.menuItem5);
      this.menuItem7.MenuItems.Add(this.menuItemBase);
      this.menuItem7.MenuItems.Add(this.menuItemEdit);
      this.menuItem7.MenuItems.Add(this.menuItemView);
      this.menuItem7.MenuItems.Add(this.menuItemViewStack);
      this.menuItem7.MenuItems.Add(this.menuItemDebug);
      this.menuItem7.MenuItems.Add(this.menuItemMatrixEditor);
      this.menuItem7.MenuItems.Add(this.menuItemLabels);
      this.menuItem7.Text = "View";
      // 
      // menuItemMathExpr
      // 
      this.menuItemMathExpr.Checked = true;
      this.menuItemMathExpr.Text = "Math expr.";
      this.menuItemMathExpr.Click += new System.EventHandler(this.menuItemMathExpr_Click);
      // 
      // menuItemFractions
      // 
      this.menuItemFractions.Text = "Fractions";
      this.menuItemFractions.Click += new System.EventHandler(this.menuItemFractions_Click);
      // 
      // menuItem5
      // 
      this.menuItem5.MenuItems.Add(this.menuItemRAD);
      this.menuItem5.MenuItems.Add(this.menuItemDEG);
      this.menuItem5.Text = "Angle mode";
      // 
      // menuItemRAD
      // 
      this.menuItemRAD.Text = "RAD";
      this.menuItemRAD.Click += new System.EventHandler(this.menuItemRAD_Click);
      // 
      // menuItemDEG
      // 
      this.menuItemDEG.Text = "DEG";
      this.menuItemDEG.Click += new System.EventHandler(this.menuItemDEG_Click);
      // 
      // menuItemBase
      // 
      this.menuItemBase.MenuItems.Add(this.menuItemHex);
      this.menuItemBase.MenuItems.Add(this.menuItemOct);
      this.menuItemBase.MenuItems.Add(this.menuItemBin);
      this.menuItemBase.MenuItems.Add(this.menuItemDec);
      this.menuItemBase.Text = "Base";
      // 
      // menuItemHex
      // 
      this.menuItemHex.Text = "Hex";
      this.menuItemHex.Click += new System.EventHandler(this.menuItemHex_Click);
      // 
      // menuItemOct
      // 
      this.menuItemOct.Text = "Oct";
      this.menuItemOct.Click += new System.EventHandler(this.menuItemOct_Click);
      // 
      // menuItemBin
      // 
      this.menuItemBin.Text = "Bin";
      this.menuItemBin.Click += new System.EventHandler(this.menuItemBin_Click);
      // 
      // menuItemDec
      // 
      this.menuItemDec.Checked = true;
      this.menuItemDec.Text = "Dec";
      this.menuItemDec.Click += new System.EventHandler(this.menuItemDec_Click);
      // 
      // menuItemEdit
      // 
      this.menuItemEdit.Text = "Edit";
      this.menuItemEdit.Click += new System.EventHandler(this.menuItemEdit_Click);
      // 
      // menuItemView
      // 
      this.menuItemView.Text = "Show";
      this.menuItemView.Click += new System.EventHandler(this.menuItemView_Click);
      // 
      // menuItemViewStack
      // 
      this.menuItemViewStack.Text = "Stack";
      this.menuItemViewStack.Click += new System.EventHandler(this.menuItemViewStack_Click);
      // 
      // menuItemDebug
      // 
      this.menuItemDebug.Text = "Debug";
      this.menuItemDebug.Click += new System.EventHandler(this.menuItemDebug_Click);
      // 
      // menuItemMatrixEditor
      // 
      this.menuItemMatrixEditor.Text = "Matrix editor";
      this.menuItemMatrixEditor.Click += new System.EventHandler(this.menuItemMatrixEditor_Click);
      // 
      // menuAbout
      // 
      this.menuAbout.Text = "About";
      this.menuAbout.Click += new System.EventHandler(this.menuAbout_Click);
      // 
      // menuItemLabels
      // 
      this.menuItemLabels.Text = "Labels";
      this.menuItemLabels.Click += new System.EventHandler(this.menuItemLabels_Click);
      // 
      // FormCalc
      // 
      this.Font = new System.Drawing.Font("Nina", 7F, System.Drawing.FontStyle.Bold);
      this.Menu = this.mainMenu1;
      this.Text = "Sci Calculator";

    }
    #endregion

    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    static void Main()
    {
      // Runs the message loop on a new calculator form until Application.Exit.
      Application.Run(new FormCalc());
    }

    /// <summary>
    /// Gives the entry's label text, or "" when there is no entry.
    /// </summary>
    private string StringValue(EntradaStack entrada)
    {
      return (entrada != null ? entrada.ToStringLabel() : "");
    }

    // Redraw without modifications
    public void Redraw()
    {
      // Besides repainting, the group of functions for the current object is cleared and refilled
      // from register 0, so it follows whatever is on top of the stack.
      this.Refresh();
      this.stackView.Redraw();
      FuncionCalculadora.grupoFuncionesObject.Clear();
      if (this.GetReg(0) != null)
        GetReg(0).BuildGrupoFunciones(FuncionCalculadora.grupoFuncionesObject);
    }

    /// <summary>
    /// Repaints the form and both child views, then rebuilds the object function group in the same
    /// way as Redraw.
    /// </summary>
    public override void Refresh()
    {
      base.Refresh();
      stackView.Refresh();
      indicadores.Refresh();
      FuncionCalculadora.grupoFuncionesObject.Clear();
      if (this.GetReg(0) != null)
        GetReg(0).BuildGrupoFunciones(FuncionCalculadora.grupoFuncionesObject);
    }


    // Save info about exec environment in Try: the locals and the innermost code block running
    public ExecState SaveExecState()
    {
      // Captures the current local frame and the code of the innermost debugger frame, or null
      // when no block is running.
      return new ExecState(VarFrame.currentFrame,debuger.stack.Count > 0 ? ((StackFrame)debuger.stack[debuger.stack.Count-1]).code : null);
    }

    /// <summary>
    /// Goes back to the captured frame and code block, dropping any frames pushed after the
    /// capture.
    /// </summary>
    public void RecoverExecState(ExecState s)
    {
      VarFrame.Recover(s.varFrame);
      debuger.Recover(s.currentCodeBlock);
    }

    /// <summary>
    /// hijos[0] is the protected body and hijos[1] the handler. On any exception the locals and
    /// debugger frames go back to their earlier state, the exception is stored as an
    /// EntradaException under v.token, and the handler runs. Values the body pushed before failing
    /// stay on the stack, and exceptions from the handler propagate.
    /// </summary>
    public void TryEval(Parser.ValorStack v)
    {
      ExecState anterior = SaveExecState();
      try
      {
        nTries ++;
        Eval(v.hijos[0]);
        nTries --;
      }
      catch (Exception err)
      {
        nTries --;
        RecoverExecState(anterior);
        AddMemoria(v.token,new EntradaException(err));
        Eval(v.hijos[1]); // Run THEN function
      }
    }

    /// <summary>
    /// Plain evaluation: a pushed code block is left on the stack as a program rather than run.
    /// </summary>
    public EntradaStack Eval(Parser.ValorStack valor)
    {
      return Eval(valor,false);
    }

    /// <summary>
    /// Evalúa el token pasado como valor.
    /// </summary>
    /// <param name="valor">Valor stack que contiene los parámetros de evaluación</param>
    /// <returns></returns>
    public EntradaStack Eval(Parser.ValorStack valor,bool force)
    {
      lastValorStack = valor;

      // While key code 113 reads as held down, UserAbort is called; it throws unless the debugger
      // lets execution go on.
      if (IsKeyOn(113))
        UserAbort();

      if (debuger!= null)
        debuger.Trace(valor);

      switch (valor.tipo)
      {
        case Parser.TokenTipo.TokenObject:
          {
            Parser.ValorObject ptm = (Parser.ValorObject)valor;
            pushStack(ptm.GetEntradaStack());
          }
          break;
        case Parser.TokenTipo.TokenNull:
          // A null token is reported as a syntax error tagged "Internal".
          Error(ErrorCalc.ErrorCalcSyntaxError,valor,"Internal");
          break;
        case Parser.TokenTipo.TokenNumero:
          pushStack(EntradaStack.FromString(valor.token));
          break;
        case Parser.TokenTipo.TokenString:
          // The first and last characters are dropped as delimiters, so a 5-character token yields
          // its middle 3 characters.
          pushStack(new EntradaString(valor.token.Substring(1,valor.token.Length - 2)));
          break;
        case Parser.TokenTipo.TokenExpresion:
          // The expression is pushed in symbolic form, without being evaluated.
          pushStack(new EntradaExpresion(valor.hijos[0]));
          break;
        case Parser.TokenTipo.TokenCode:
          {
            // A new local frame and debugger frame surround the body. A ReturnException ends the
            // block early and pushes its value when there is one. Any other exception leaves both
            // frames in place for TryEval or RecoverState to unwind.
            VarFrame frame = this.PushLocals();
            debuger.push(valor,frame);
            try
            {
              foreach (Parser.ValorStack hijo in valor.hijos)
                Eval(hijo);
            } catch (ReturnException ret) 
            {
              if (ret.retorno != null)
                pushStack(ret.retorno);
            }
            debuger.pop(valor);
            this.PopLocals();
          }
          break;
        case Parser.TokenTipo.TokenPushCodeBlock:
          // With force set, the block runs inline; otherwise it is pushed as a program entry.
          if (force)
          {
              foreach (Parser.ValorStack hijo in valor.hijos)
                Eval(hijo);
          }
          else
            pushStack(new EntradaScript(valor));
          break;
        // Runs inline with no new locals, so its stores land in the enclosing frame.
        case Parser.TokenTipo.TokenCodeBlock:
          {
            foreach (Parser.ValorStack hijo in valor.hijos)
              Eval(hijo);
          }
          break;
        case Parser.TokenTipo.TokenReserved:
          switch (valor.tipoReservada)
          {
            case Parser.TipoReservada.ReservadaAssign:
              EvalFunctionRec(valor.token);
              break;
            case Parser.TipoReservada.ReservadaFor:
              {
                // For a number on top, it pops the end and then the start, truncates both to int,
                // and steps a double counter: 1 and 5 give five passes (1..5), and a step
                // expression of 2 gives 1, 3, 5. A start past the end runs the body no times, and
                // a step of 0 never advances. Any other top entry is walked with its iterator.
                EntradaStack rangoStack = this.popStack();
                if (rangoStack.IsReal())
                {
                  int fin = (int)rangoStack.ToDouble();
                  int ini = (int)popStack().ToDouble();
                  double it = ini;
                  while (it <= fin)
                  {
                    // With a loop variable named, it is stored before each pass, in the local
                    // frame when one exists.
                    if (valor.token != null)
                      AddMemoria(valor.token,new EntradaDouble(it));
                    Eval(valor.hijos[0]);
                    if (valor.hijos[1] != null)
                    {
                      // The step expression is evaluated again on every iteration and its value
                      // taken from the stack.
                      this.Eval(valor.hijos[1]);
                      double paso = popStack().ToDouble();
                      it += paso;
                    }
                    else
                      it++;
                  }
                } else
                {
                  Iterador it = rangoStack.GetIterator();
                  EntradaStack itemStack = it.First();
                  if (! it.AtEnd())
                  {
                    do
                    {
                      if (valor.token != null)
                        AddMemoria(valor.token,itemStack);
                      Eval(valor.hijos[0]);
                      itemStack = it.Next();
                    } while (!it.AtEnd());
                  }
                }
              }
              break;
            case Parser.TipoReservada.ReservadaIf:
              {
                // Pops the condition; the else branch is optional.
                if (this.popStack().IsTrue())
                  Eval(valor.hijos[0]);
                else
                  if (valor.hijos.Length > 1 && valor.hijos[1] != null)
                  Eval(valor.hijos[1]);
              }
              break;
            case Parser.TipoReservada.ReservadaTry:
              {
                TryEval(valor);
              }
              break;
            case Parser.TipoReservada.ReservadaWhile:
              {
                // The condition is evaluated and popped before each pass. When id is 4 the body
                // runs while it is true; for any other id it runs while it is false.
                while (true)
                {
                  this.Eval(valor.hijos[0]);
                  if (popStack().IsTrue() != (valor.id == 4))
                    break;
                  this.Eval(valor.hijos[1]);
                }
              }
              break;
            case Parser.TipoReservada.ReservadaDo:
              {
                // The body (hijos[1]) runs before the condition (hijos[0]), so it always runs at
                // least once. It repeats while the popped truth value equals whether id is 12.
                do
                {
                  this.Eval(valor.hijos[1]);
                  this.Eval(valor.hijos[0]);
                }
                while (popStack().IsTrue() != (valor.id == 12));
              }
              break;
          }
          break;
        default:
          // Operators and calls evaluate their children first to push the operands. A '-' with one
          // child means negation: "-x" calls Neg, while "a-b" calls "-".
          if (valor.hijos != null)
          {
            foreach (Parser.ValorStack hijo in valor.hijos)
              Eval(hijo);
          }
          if (valor.hijos != null && valor.hijos.Length == 1 && valor.token == "-")
            this.EvalFunctionRec("Neg");
          else
            EvalFunctionRec(valor.token);
          break;
      }
      if (debuger != null)
         debuger.Trace(null);
      lastValorStack = null;
      return GetReg(0);
    }

    /// <summary>
    /// Copies the entry references from top to bottom; the entries themselves are shared with the
    /// live stack, not cloned.
    /// </summary>
    public System.Collections.ArrayList SaveUndo()
    {
      System.Collections.ArrayList undo = new ArrayList();
      for (int i=0;i<this.SizeStack();i++)
        undo.Add(GetReg(i));
      return undo;
    }

    /// <summary>
    /// The given list becomes the stack itself, not a copy of it.
    /// </summary>
    public void RestoreUndo(System.Collections.ArrayList undo)
    {
      registros = undo;
    }

    /// <summary>
    /// Out-of-range indexes, including any index on an empty stack, give null rather than an
    /// exception.
    /// </summary>
    public EntradaStack GetReg(int idx)
    {
      return  (idx >= 0 && idx < registros.Count? (EntradaStack)registros[idx] : null);
    }

    /// <summary>
    /// With 3 entries, SetReg(2) overwrites, SetReg(3) appends and SetReg(4) raises an internal
    /// error.
    /// </summary>
    public void SetReg(int idx, EntradaStack s)
    {
      if (idx < registros.Count)
        registros[idx] = s;
      else if (idx == registros.Count)
        registros.Add(s);
      else
        Error(ErrorCalc.ErrorCalcInternal,s,"Out of stack bounds " + idx.ToString());
    }

    /// <summary>
    /// Re-wraps the top value with the units taken from the function's inputs. For example, if a
    /// function pops entries in units u and pushes a plain 5, that 5 is replaced by 5 in u.
    /// </summary>
    public void setCurrentUnits(Conversion c)
    {
      if (GetReg(0) != null && c != null)
      {
        EntradaStack s = popStack();
        pushStack(new EntradaUnidad(s.ToDouble(),c));
      }
    }


    /// <summary>
    /// Pops numParam entries into a symbolic node, filling the operands from the back. With b on
    /// top of a, a two-parameter "+" gives hijos [a, b], that is a+b.
    /// </summary>
    public void FunctionExpresion(FuncionCalculadora fun)
    {
      Parser.ValorStack valor = new Parser.ValorStack();
      valor.token = fun.nombre;
      valor.tipo = (Parser.Lexer.IsOperador(fun.nombre) ?
        Parser.TokenTipo.TokenOperador
        :
        Parser.TokenTipo.TokenIdentificador);
      valor.hijos = new Parser.ValorStack[fun.numParam];
      for (int i=0; i < fun.numParam; i++)
      {
        EntradaStack e = popStack();
        valor.hijos[fun.numParam - i - 1] = e.AsValorStack();
      }
      EntradaExpresion ee = new EntradaExpresion(valor);
      pushStack(ee);
    }

    string toInsertLabel = null;

    /// <summary>
    /// Evalúa la operación especificada.
    /// </summary>
    /// <param name="op">Operación.</param>
    public void EvalFunctionRec(string op)
    {
      // Names are resolved in this order: a method of the top entry, a registered function (kept
      // symbolic when any of its operands is an expression, unless the function is immediate), "->
      // name" for a local or global store, "=> name" for a global store, a quoted symbol, a memory
      // recall, and finally a new symbolic identifier.
      lastFunction = op;
      if (this.GetReg(0) != null)
      {
        // The label is attached to whatever the method pushes, and it is cleared when the method
        // ends or the top object does not handle it.
        toInsertLabel = "Method: " + op;
        try
        {
          // The top entry gets the upper-cased name and can take the operation over by returning
          // true.
          if (GetReg(0).EvalMethod(op.ToUpper(),this))
            return;
        }
        finally
        {
          toInsertLabel = null;
        }
      }
      FuncionCalculadora o = FuncionCalculadora.GetFun(op);
      if (o != null)
      {
        if (ModoExpresion(o.numParam) && !o.FuncionInmediata())
        {
          FunctionExpresion(o);
          return;
        }
        else
        {
          // The parameter and the units are reset before each function so that nothing carries
          // over from the previous call.
          parameterFunction = o.parameter;
          currentUnits = null;
          // A calculator error, a user abort and a Return pass on as they are; any other failure
          // inside a function is rethrown as ErrorCalcInFunction.
          try
          {
            o.evalDelegate(this);
          }
          catch (ApplicationException)
          {
            throw;
          }
          catch (ReturnException)
          {
            throw;
          }
          catch (Exception)
          {
            Error(ErrorCalc.ErrorCalcInFunction,o,"Error in function: "+op);
          }
          // Runs only after the function succeeded, giving its result the units it met while
          // popping.
          setCurrentUnits(currentUnits);
          return;
        }
      }
      else
      {
        string fun = op;
        // The length test needs at least one character after the prefix: "-> R1" stores the popped
        // value in R1, while a bare "-> " falls through to the later cases.
        if (fun.Length > 3 && op.Substring(0,3) == "-> ")
        {
          AddMemoria(op.Substring(3),popStack());
          return;
        } else
          if (fun.Length > 3 && op.Substring(0,3) == "=> ")
          {
            AddMemoriaGlobal(op.Substring(3),popStack());
            return;
          } else
            if (op.Substring(0,1)=="'") // Symbolic object
          {
            // "'x'" becomes the symbolic identifier x.
            Parser.ValorStack valorErpn = new Parser.ValorStack(op.Substring(1,op.Length - 2),Parser.TokenTipo.TokenIdentificador);
            EntradaExpresion entrada = new EntradaExpresion(valorErpn);
            pushStack(entrada);
            return;
          } else
          {
            // The recall works on a clone. If the entry's GetFromMemoria returns true it has
            // handled the recall itself and nothing is pushed here.
            EntradaStack e = GetMemoria(op);
            if (e != null)
            {
              if (!e.GetFromMemoria(this))
              {
                pushStack(e);
                return;
              }
            } else
            {
              // Unknown names become symbolic variables, so expressions can use names that have
              // not been defined.
              Parser.ValorStack valorErpn = new Parser.ValorStack(op,Parser.TokenTipo.TokenIdentificador);
              EntradaExpresion entrada = new EntradaExpresion(valorErpn);
              pushStack(entrada);
              return;
            }
          }
      }
    }

    /// <summary>
    /// Evalúa la operación
    /// </summary>
    /// <param name="op">Operación.</param>
    public void EvalFunction(string op)
    {
      // Top-level entry from the interface. Any failure, an abort included, undoes through
      // RecoverState and is shown in a message box; on success the wait cursor is cleared and the
      // form is redrawn.
      VarFrame anterior = VarFrame.currentFrame;
      try
      {
        EvalFunctionRec(op);
        TerminateWait();
        this.Redraw();
      }
      catch (CalcAbort e)
      {
        RecoverState();
        ShowError(e);
      }
      catch (Exception e)
      {
        RecoverState();
        ShowError(e);
      }
    }

    /// <summary>
    /// Pops the snapshot PushUndo took before the operation, when there is one, and resets the
    /// locals, the debugger and the try depth.
    /// </summary>
    public void RecoverState()
    {
      if (Undo.CanUndo())
        Undo.Pop(this);
      VarFrame.Reset();
      Debuger.Reset();
      nTries = 0;
    }


    public void DoWait()
    {
      Cursor.Current = Cursors.WaitCursor;
    }

    public void TerminateWait()
    {
      Cursor.Current = Cursors.Default;
    }

    /// <summary>
    /// Puts a zero placeholder on top, which pushStack then overwrites with the real entry.
    /// </summary>
    public void push()
    {
      registros.Insert(0,new EntradaDouble(0));
    }

    /// <summary>
    /// Null is ignored, and an entry whose pushedInStack returns true is not inserted. The pending
    /// method label goes only on the first entry actually pushed and is then cleared.
    /// </summary>
    public EntradaStack pushStack(EntradaStack e)
    {
      if (e!= null && !e.pushedInStack(this))
      {
        push();
        SetReg(0,e);
        if (toInsertLabel != null)
          e.SetLabel(toInsertLabel);
        toInsertLabel = null;
      }
      return e;
    }

    public EntradaStack pushStack(string str)
    {
      return pushStack(new EntradaString(str));
    }

    /// <summary>
    /// NaN raises an error, while infinities are pushed like any other value.
    /// </summary>
    public EntradaStack pushStack(double v)
    {
      if (double.IsNaN(v))
        Error(ErrorCalc.ErrorCalcNotANumber);
      return pushStack(new EntradaDouble(v));
    }

    /// <summary>
    /// An empty stack raises ErrorCalcNoParm. The first popped entry with units sets currentUnits,
    /// and every later one must be compatible or ErrorCalcUnitMatch is raised.
    /// </summary>
    public EntradaStack popStack()
    {
      EntradaStack e = GetReg(0);
      if (e == null)
        Error(ErrorCalc.ErrorCalcNoParm,e,"Stack empty");
      registros.RemoveAt(0);

      if (e.GetUnits() != null)
      { // Compatible units
        if (this.currentUnits != null)
        {
          if (!currentUnits.Compatible(e.GetUnits()))
            Error(ErrorCalc.ErrorCalcUnitMatch,e,"Current units "+currentUnits.nombre);
        } else
          currentUnits = e.GetUnits();
      }
      return e;
    }

    public bool ModoExpresion()
    {
      return ModoExpresion(2);
    }

    /// <summary>
    /// Looks at the top min(n, depth) entries: with n=2 and a stack of 3 over 'x', it returns true
    /// because one of them is an expression.
    /// </summary>
    public bool ModoExpresion(int n)
    {
      for (int i=0;i < Math.Min(n, SizeStack());i++)
      {
        if (GetReg(i) != null && GetReg(i).IsExpresion())
          return true;
      }
      return false;
    }

    /// <summary>
    /// A new snapshot makes redo impossible, so Redo is disabled while Undo is enabled.
    /// </summary>
    public void PushUndo()
    {
      Undo.Push(this);
      this.menuItemUndo.Enabled = true;
      this.menuItemRedo.Enabled = false;
    }

    /// <summary>
    /// After undo or redo, each menu item is enabled only when its action is still possible.
    /// </summary>
    public void PopUndo()
    {
      Undo.Pop(this);
      this.menuItemUndo.Enabled = Undo.CanUndo();
      this.menuItemRedo.Enabled = Undo.CanRedo();
    }

    public void Redo()
    {
      Undo.Redo(this);
      this.menuItemUndo.Enabled = Undo.CanUndo();
      this.menuItemRedo.Enabled = Undo.CanRedo();
    }

    #region Menu's call back

    private void menuAbout_Click(object sender, System.EventArgs e)
    {
      System.Windows.Forms.MessageBox.Show("Sam's RPN scientific calculator for Smartphone\nA little experiment on C#\nRPN means Reverse polish notation (works like an HP calculator) Ej: Divide 12/3. 12 <intro> 3 <intro> /\nCURSOR: up/down to select function groups left/right to select the function.\nINTRO: if X is in red then push the number in the stack, if X is black then evaluate the selected function.\nMEMORIES: there are 10 memories R0..9 to recall the memory. >R0..9 to set the memory. # key sets the decimal comma. If there is a coma in the number then toggle the sign. To enter -4 use the keys: 4 # #. To enter -4.5 use 4 # 5 #.\nInsert numbers in scientific notation using the 10^ function. To insert 4E6 use 4 <intro> 6 <intro> 10^ function","About",MessageBoxButtons.OK,MessageBoxIcon.Information,MessageBoxDefaultButton.Button1);
    }

    /// <summary>
    /// State is saved to Calc.xml before the application exits.
    /// </summary>
    private void menuItem1_Click(object sender, System.EventArgs e)
    {
      StoreMemories();
      Application.Exit();
    }

    /// <summary>
    /// The chosen catalog name becomes both the current function and its label.
    /// </summary>
    private void menuItem3_Click(object sender, System.EventArgs e)
    {
      if (catalogo == null)
        catalogo = new CatalogoFunciones();
      if (catalogo.ShowDialog() == DialogResult.OK)
      {
        this.calcEntry.LabelFunction.Text = catalogo.nombreFuncionSeleccionada;
        this.functionObject = catalogo.nombreFuncionSeleccionada;
      }
    }


    /// <summary>
    /// An undo snapshot is taken before the chosen history step is replayed.
    /// </summary>
    private void menuItem4_Click(object sender, System.EventArgs e)
    {
      if (browseLog == null)
        browseLog = new BrowseLog();
      if (browseLog.ShowDialog() == DialogResult.OK)
      {
        ListViewItem i = browseLog.selectedItem;
        if (i != null && i is TrazaOp)
        {
          calcEntry.LabelFunction.Text = ((TrazaOp)i).funcion;
          PushUndo();
          if (((TrazaOp)i).entrada != null)
            pushStack(((TrazaOp)i).entrada.Clone());
          else this.EvalFunction(calcEntry.LabelFunction.Text);
          this.Redraw();
        }
      }
    }

    /// <summary>
    /// The angle mode is written to the ANGLE registry value (0 here, 1 for DEG) and the indicators
    /// show it at once.
    /// </summary>
    public void menuItemRAD_Click(object sender, System.EventArgs e)
    {
      key.SetValue("ANGLE",0);
      modoAngulo = ModoAngulo.ModoRadianes;
      this.SetChecks();
      indicadores.Refresh();
    }

    /// <summary>
    /// Flips fraction display, writes FRAC and redraws.
    /// </summary>
    private void menuItemFractions_Click(object sender, System.EventArgs e)
    {
        EntradaDouble.bMostrarFracciones = !EntradaDouble.bMostrarFracciones;
        SetChecks();
        key.SetValue("FRAC",EntradaDouble.bMostrarFracciones?1:0);
        this.Refresh();
        this.Redraw();
    }

    public void menuItemDEG_Click(object sender, System.EventArgs e)
    {
      key.SetValue("ANGLE",1);
      modoAngulo = ModoAngulo.ModoSexagesimal;
      this.SetChecks();
      indicadores.Refresh();
    }

    /// <summary>
    /// The base handlers go through SetBase, which also writes the registry value and redraws.
    /// </summary>
    private void menuItemHex_Click(object sender, System.EventArgs e)
    {
      SetBase(16);
      this.SetChecks();
    }

    private void menuItemOct_Click(object sender, System.EventArgs e)
    {
      SetBase(8);
      this.SetChecks();
    }

    private void menuItemBin_Click(object sender, System.EventArgs e)
    {
      SetBase(2);
      this.SetChecks();
    }

    private void menuItemDec_Click(object sender, System.EventArgs e)
    {
      SetBase(10);
      this.SetChecks();
    }

    /// <summary>
    /// The snapshot is taken first so a failed edit can be rolled back by RecoverState.
    /// </summary>
    private void menuItemEdit_Click(object sender, System.EventArgs e)
    {
      try
      {
        PushUndo();
        Funciones.Edit(this);
      }
      catch (Exception err)
      {
        RecoverState();
        ShowError(err);
      }
    }

    /// <summary>
    /// Undo and Redo go through the same named functions as typed commands.
    /// </summary>
    private void menuItemUndo_Click(object sender, System.EventArgs e)
    {
      FuncionCalculadora f = FuncionCalculadora.GetFun("undo");
      f.evalDelegate(this);
      this.Redraw();
    }

    private void menuItemRedo_Click(object sender, System.EventArgs e)
    {
      FuncionCalculadora f = FuncionCalculadora.GetFun("redo");
      f.evalDelegate(this);
      this.Redraw();
    }

    /// <summary>
    /// No snapshot is taken here, so an error is only shown and nothing is rolled back.
    /// </summary>
    private void menuItemView_Click(object sender, System.EventArgs e)
    {
      try
      {
        Funciones.View(this);
      }
      catch (Exception err)
      {
        ShowError(err);
      }
    }

    private void menuItemMathExpr_Click(object sender, System.EventArgs e)
    {
      // The check mark shows the opposite of bDrawStrings, so a click flips the flag.
      this.SetMathExpr(!StackView.bDrawStrings);
    }

    /// <summary>
    /// Writes MATH so the choice survives a restart.
    /// </summary>
    public void SetMathExpr(bool f)
    {
      StackView.bDrawStrings = f;
      this.SetChecks();
      key.SetValue("MATH",f?1:0);
      this.Redraw();
    }

    #endregion

    /// <summary>
    /// Key down and key up go only to the focused control; the base handlers are not called.
    /// </summary>
    protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
    {
      focusControl._OnKeyDown(e);
    }

    protected override void OnKeyUp(System.Windows.Forms.KeyEventArgs e)
    {
      focusControl._OnKeyUp(e);
    }


    /// <summary>
    /// Turning the view on gives the stack view the keys. Turning it off resets its view and hands
    /// the keys back to the entry line.
    /// </summary>
    public void SetViewStack(bool flag)
    {
      bViewStack = flag;
      if (bViewStack)
      {
        focusControl = stackView;
      }
      else
      {
        this.stackView.ResetView();
        focusControl = calcEntry;
      }
      SetChecks();
      this.Redraw();
    }


    private void menuItemViewStack_Click(object sender, System.EventArgs e)
    {
      bViewStack = !bViewStack;
      SetViewStack(bViewStack);
    }

    /// <summary>
    /// The key press is marked handled only when the focused control consumes it.
    /// </summary>
    private void FormCalc_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
    {
      IKeyControl kc = focusControl;
      if (kc != null && kc.OnKeyPress(this,sender,e))
      {
        e.Handled = true;
      }
    }

    /// <summary>
    /// Flips the debugger's forced break and updates the check mark.
    /// </summary>
    private void menuItemDebug_Click(object sender, System.EventArgs e)
    {
      debuger.forceBreak = !debuger.forceBreak;
      SetChecks();
    }

    private void menuItemMatrixEditor_Click(object sender, System.EventArgs e)
    {
      Funciones.MatrixEditor(this);
      this.Redraw();
    }

    private void menuItemAlg_Click(object sender, System.EventArgs e)
    {
      this.SetModoAlgebraico(true);
    }

    private void menuItemRpn_Click(object sender, System.EventArgs e)
    {
      this.SetModoAlgebraico(false);
    }

    /// <summary>
    /// Flips labels, writes LABL and redraws.
    /// </summary>
    private void menuItemLabels_Click(object sender, System.EventArgs e)
    {
      bMostrarEtiquetas = ! bMostrarEtiquetas;
      key.SetValue("LABL",bMostrarEtiquetas?1:0);
      SetChecks();
      Redraw();
    }
    /// <summary>
    /// Switches the entry mode and the function tables together.
    /// </summary>
    public void SetModoAlgebraico(bool f)
    {
      modoAlgebraico=f;
      FuncionCalculadora.SetModoAlgebraico(f);
      // The Op group may have lost the chosen function, so the choice is made again.
      calcEntry.GotoGrupo(numGrupo);
      this.indicadores.Refresh();
    }
    public EntradaStack stack(int idx) {return GetReg(idx);}
    public int SizeStack() {return registros.Count;}

    /// <summary>
    /// True when the token names a registered function.
    /// </summary>
    public bool ValidadorIdentificadores(string token)
    {
      return (FuncionCalculadora.GetFun(token) != null);
    }


    /// <summary>
    /// Defaults until one of SetPrecis, SetSci, SetStd or SetFix replaces them.
    /// </summary>
    static public string reducedFormat = "{0:G5}";
    static public string normalFormat = "{0}";

    public IKeyControl focusControl;

    #region Memorias

    /// <summary>
    /// Looks only in the global table, under the upper-cased name, and returns the stored object
    /// itself rather than a clone.
    /// </summary>
    public EntradaStack GetValorMemoria(string nombre)
    {
      nombre = nombre.ToUpper();
      return (EntradaStack)memorias[nombre];
    }

    /// <summary>
    /// The current local frame is searched before the globals. The result is a clone, so changes to
    /// it never reach the stored value; an absent name or a null value gives null.
    /// </summary>
    public EntradaStack GetMemoria(string nombre)
    {
      EntradaStack ret = null;

      if (VarFrame.currentFrame != null &&
        VarFrame.currentFrame.Contains(nombre.ToUpper()))
        ret = (EntradaStack)VarFrame.currentFrame[nombre.ToUpper()];

      if (ret == null)
        ret = (EntradaStack)memorias[nombre.ToUpper()];

      if (ret != null)
        ret = ret.Clone();
      return ret;
    }

    /// <summary>
    /// The name's store menu entries are removed before its value; returns false when there is no
    /// such memory.
    /// </summary>
    public bool DelMemoria(string nombre)
    {
      // Names are kept upper-cased, as the store methods write them.
      nombre = nombre.ToUpper();
      if (memorias.Contains(nombre))
      {
        FuncionCalculadora.DelFuncionAlmacen(this,nombre);
        memorias.Remove(nombre);
        return true;
      }
      return false;
    }

    #endregion

    public bool IsEntradaAlpha()
    {
      return calcEntry.bEntradaAlpha;
    }

    public void SetLabelFunction()
    {
      calcEntry.SetLabelFunction();
    }

    /// <summary>
    /// Opens a fresh frame for local variables, which AddMemoria then prefers over globals.
    /// </summary>
    public VarFrame PushLocals()
    {
      return VarFrame.Push();
    }

    public VarFrame PopLocals()
    {
      return VarFrame.Pop();
    }

    /// <summary>
    /// Stores into the current local frame when there is one, otherwise into the globals.
    /// </summary>
    public void AddMemoria(string nombre, EntradaStack valor)
    {
      if (VarFrame.currentFrame != null)
        AddMemoriaLocal(nombre,valor);
      else
        AddMemoriaGlobal(nombre,valor);
    }

    /// <summary>
    /// Keeps a clone, so later changes to the caller's entry do not change the stored local.
    /// </summary>
    public void AddMemoriaLocal(string nombre, EntradaStack valor)
    {
      if (VarFrame.currentFrame == null)
        FormCalc.Error(ErrorCalc.ErrorCalcInternal,valor,"No local context " + nombre);
      VarFrame.currentFrame[nombre.ToUpper()] = valor.Clone();
    }


    /// <summary>
    /// Keeps a clone. An existing name (compared upper-cased, so "r1" matches "R1") is replaced and
    /// keeps its place in memoriasOrder. A new name is appended to the order, and when no library
    /// is open it also gets store menu entries under the name as given.
    /// </summary>
    public void AddMemoriaGlobal(string nombre,EntradaStack valor)
    {
      if (valor != null) valor = valor.Clone();
      if (memorias.Contains(nombre.ToUpper()))
        memorias[nombre.ToUpper()] = valor;
      else
      {
        this.memoriasOrder.Add(nombre.ToUpper());
        this.memorias.Add(nombre.ToUpper(),valor);
        if (FormCalc.currentLibrary == null)
          FuncionCalculadora.AddFuncionAlmacen(this,nombre);
      }
      // Names starting with '_' are kept out of the library listing, and a name already in the
      // current library is not added again.
      if (FormCalc.currentLibrary != null && nombre[0] != '_' && !currentLibrary.lista.Contains(nombre.ToUpper()))
        currentLibrary.Add(nombre.ToUpper());
    }
  }
}
