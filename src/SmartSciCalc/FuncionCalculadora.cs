/*
 * Registers the calculator's built-in functions in a case-insensitive table and builds the nested
 * menus the calculator shows. CreateFunciones must run first. It fills the funciones table through
 * Add, turns the static name arrays into GrupoFunciones menus under root, and loads constant
 * groups from constants.xml and unit categories from units.xml. It then fills the Store, Recall
 * and Names menus from the form's memory order. GetFun then resolves a name to its
 * FuncionCalculadora, whose OnEnter runs its EvalDelegate on the form. AddFuncionAlmacen and
 * DelFuncionAlmacen add or remove one variable's entries in those three menus, and
 * SetModoAlgebraico toggles the Op menu between layouts and records the mode under MODE.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace SmartSciCalc {
    /// <summary>
    /// A ListViewItem whose Text the constructors set to the function's name, so each registered
    /// function can be shown directly as a list item. The static members hold the shared registry
    /// and menu tree. Both constructors are private, so instances only come from the registrations
    /// inside CreateFunciones.
    /// </summary>
    public class FuncionCalculadora : ListViewItem, IEvaluable 
    {
        /// <summary>
        /// Each name array is handed to a GrupoFunciones constructor in CreateFunciones to build
        /// one menu. A name may sit in several arrays, as Abs and Gamma do. SetModoAlgebraico later
        /// extends the group built from this array, not the array itself.
        /// </summary>
        public static string[] funcionesPrincipales = {"+", "-", "/", "*"};

        public static string[] funcionesTrigonometricas = {"Sin", "Cos", "Tan", "Asin", "Acos", "Atan", "Atan2", "Sinh", "Cosh", "Tanh", "Asinh", "Acosh",
        "Atanh", "->Rad", "->Deg", "p"};

        public static string[] funcionesLogaritmicas = {"Log", "Ln", "^", "Exp", "Sqrt", "Sq", "Inv", "10^", "e", "Gamma"};

        public static string[] funcionesStack = {"Dup", "Drop", "Swap", "Undo", "Stack", "StackNth", "Clear", "Depth", "SetStack"};

        public static string[] funcionesReales = {"Floor", "Ceil", "Mod", "Rand", "Sgn",
        "Round", "Trunc", "Neg", "!", ">", "<", "=", "<>", ">=", "<=", "Abs", "?Integer", "Factorize", "Frac",
        "IEEERemainder"};
             
        public static string[] funcionesComplex = {"->Complex", "Complex->", "Abs", "Arg", "Gamma", "Re", "Img"};
        
        public static string[] funcionesArray = {"->Array", "Map", "Expand", "Array", "ArrayAdd", "ArrayNth", "ArrayRemove", "ArrayInsert", "Set", "Get", "Size" };
        public static string[] funcionesMatrix = {"->Matrix", "Expand", "Matrix", "Ident", "Set", "Get", "->Vector", "MatrixEditor", "Size"};

        public static string[] funcionesFunciones = {"Rcl", "Sto", "Erase", "Version", "Edit", "grd->", "->grd", "Beep", "Sound",
        "Sleep", "Timer"};
        /// <summary>
        /// Used twice: as the Flow menu, and in CreateFunciones as the tokens registered with the
        /// shared Funciones.Type evaluator. Quotes, brackets and arrows are therefore looked up
        /// through GetFun like any other function name.
        /// </summary>
        public static string[] funcionesFlow = {"«", "'", "For", "Loop", "If", "Else", "End", "While", "Do", "Try", "Catch", "Next", "Step", "Return", "it","(", ")", "[", "]", ",", "->", "=>", "\"", "»"};
                                                                                                                                 
        public static string[] funcionesExpresion = {"Eval", "Draw", "DrawX", "Func", "Derv", "DervX", "Integ", "IntegX", "Simplify", "Expand", "Root", "Replace", "T", "Z", "Y", "X"};             
      
        /// <summary>
        /// The query names starting with ? are registered with numParam 0, while the setters Base,
        /// Fractions and Expr take 1 argument and Rad and Deg take none.
        /// </summary>
        public static string[] funcionesSetup = {"Std", "Precis", "Fix", "Sci", "Rad", "Deg", "?Rad", "?Deg", 
        "Base", "?Base", "Memory", "Form", "Algebraic", "Rpn", "?Algebraic", "?Rpn", "Fractions", "?Fractions", "Expr", "?Expr"};
       
        public static string[] funcionesEstadisticas = {"Comb", "Erf", "Erfc", "Normal"};
        /// <summary>
        /// The comparison names also appear in funcionesReales, so those entries show both in the
        /// Bool menu under More and in the Real menu.
        /// </summary>
        public static string[] funcionesBooleanas = {"#", "->int", "And", "Or", "Xor", "Shl", "Shr", ">", "<", ">=", "<=", "="};
        
        public static string[] funcionesConversion = {"Convert"};

        public static string[] funcionesStoreFix = {};

        public static string[] funcionesLib = {"Load"};

        /// <summary>
        /// Sto, Rcl and Erase appear here and in funcionesFunciones, so they are reachable from
        /// both the Memory and Func menus.
        /// </summary>
        public static string[] funcionesMemory = {"Sto", "Rcl", "Erase", "ChLib", "NewLib", "RemoveLib", "ClearMem", "GetType"};
        public static string[] funcionesDraw = {"Draw", "DrawX", "Line", "Box", "Circle", "Show", "View", "Alert"};

        public static string[] funcionesDeTiempo = {"Now", "DateTime", "TimeSpan", "Expand", "DayOfWeek", "DayOfYear", "GetUTCOffset",
        "IsDaylightSavingTime" };

        /// <summary>
        /// Top of the menu tree. Each CreateFunciones call replaces it and adds the first-level
        /// groups to it in a fixed order.
        /// </summary>
        public static GrupoFunciones root;
        /// <summary>
        /// Registry of every function, keyed by the upper-cased name, so "sin", "SIN" and "Sin" all
        /// reach key "SIN". It is null until CreateFunciones runs, and CrearFuncionesAlmacen treats
        /// that null as "not ready".
        /// </summary>
        public static Hashtable funciones;
        /// <summary>
        /// The empty Object menu made in CreateFunciones, held in a static field so it can be
        /// reached directly rather than through GetGrupo.
        /// </summary>
        public static GrupoFunciones grupoFuncionesObject;

        /// <summary>
        /// Looks a menu up by its exact, case-sensitive name in GrupoFunciones.allGrupos. A
        /// Hashtable indexer gives null for a missing key, so an unknown name returns null instead
        /// of throwing. Group names are separate from function names, so "Stack" here is the menu,
        /// not the Stack function.
        /// </summary>
        public static GrupoFunciones GetGrupo(string s) {
            return (GrupoFunciones)GrupoFunciones.allGrupos[s];
        }

        /// <summary>
        /// Switches the Op menu between layouts: enabling appends "(", ")" and the registered
        /// &lt;Enter&gt; function, and disabling removes them. Whether &lt;Enter&gt; is already
        /// present decides what happens, so a second call with the same flag leaves the menu
        /// unchanged. MODE is still written and SetChecks still runs whether or not the menu
        /// changed.
        /// </summary>
        public static void SetModoAlgebraico(bool flag)
        {
            GrupoFunciones grupo = GetGrupo("Op");
            // -1 means <Enter> is not currently in the menu.
            int pos = -1;
            for (int i = 0; i < grupo.Count; i++)
            {
                if (grupo[i].ToString() == "<Enter>")
                {
                    pos = i;
                    break;
                }
            }
            
            if (flag && pos == -1)
            {
                grupo.Add("(");
                grupo.Add(")");
                // The function object itself is added, not its name. Its ToString returns
                // "<Enter>", which is what the search above matches on later.
                grupo.Add(GetFun("<Enter>"));
            }
        
            if (!flag && pos >= 0)
            {
                // Removal relies on "(" and ")" sitting directly before <Enter>, as the three Add
                // calls above leave them. The indices go downward so each earlier slot stays
                // valid: with <Enter> at index 6 this removes 6, then 5, then 4.
                grupo.RemoveAt(pos);
                grupo.RemoveAt(pos-1);
                grupo.RemoveAt(pos-2);
            }

            // Persists the choice through the main form's key as an integer: 1 when algebraic mode
            // is on, 0 otherwise.
            FormCalc.theFormCalc.key.SetValue("MODE", flag?1:0);
            FormCalc.theFormCalc.SetChecks();
        }

        /// <summary>
        /// Display and lookup name. ToString returns it, and the registry key is its upper-cased
        /// form.
        /// </summary>
        public string nombre;
        public string uso;
        /// <summary>
        /// Help text, often written as operation(&lt;regX&gt;)-&gt;&lt;regX&gt; to show which stack
        /// registers the function reads and writes.
        /// </summary>
        public string descripcion;
        /// <summary>
        /// Argument count: 0, a fixed positive count, or -1. The -1 entries include Eval,
        /// -&gt;Array, -&gt;Matrix, Set, Get, Stack and every flow token added by the loop in
        /// CreateFunciones.
        /// </summary>
        public int numParam;
        /// <summary>
        /// Extra value stored with the entry. Only Simplify ("BASIC") and the flow tokens (their
        /// own text) get one; all other entries leave it null.
        /// </summary>
        public object parameter;
        /// <summary>
        /// Fourth constructor argument. It is read only through IsParamFun, and counts there only
        /// when numParam is nonzero.
        /// </summary>
        public bool paramFun;
        /// <summary>
        /// Performs the function's work; OnEnter calls it with the calculator form.
        /// </summary>
        public EvalDelegate evalDelegate;
        /// <summary>
        /// Third constructor argument, exposed by FuncionInmediata. It is true for the stack,
        /// variable, array and setup entries, and false for the arithmetic, trigonometric and
        /// logarithmic entries and the flow tokens.
        /// </summary>
        public bool inmediata;

        /// <summary>
        /// Registers the entry under its upper-cased name. Hashtable.Add throws ArgumentException
        /// on a duplicate key, so two names that differ only in case, such as e and E, cannot both
        /// be added. funciones must already have been created by CreateFunciones.
        /// </summary>
        public static void Add(FuncionCalculadora fun) 
        {
            string ns = fun.nombre.ToUpper();
            funciones.Add(ns, fun);
        }

        /// <summary>
        /// Upper-cases the name like Add does, so any spelling removes the entry. Hashtable.Remove
        /// does nothing for a name that isn't there.
        /// </summary>
        public static void Remove(string s) 
        {
            funciones.Remove(s.ToUpper());
        }

        /// <summary>
        /// Runs the entry on the form, then redraws the form. It always returns true. An exception
        /// from the delegate skips the Refresh and propagates to the caller.
        /// </summary>
        public bool OnEnter(FormCalc form) {
            evalDelegate(form);
            form.Refresh();
            return true;
        }

        /// <summary>
        /// True only when the entry takes arguments and was flagged with paramFun. Sin (1, true)
        /// gives true, + (2, false) gives false, e (0, true) gives false, and -&gt;Array (-1, true)
        /// gives true, since -1 is nonzero.
        /// </summary>
        public bool IsParamFun() {
            return numParam != 0 && paramFun;
        }

        /// <summary>
        /// Builds the registry and the menu tree from scratch, then returns how many functions were
        /// registered, flow tokens included. The steps run in order: explicit entries, flow tokens
        /// (which depend on the GetFun check), menus, the constant and unit files, and last the
        /// variable menus. That last step needs funciones to be non-null. Each call replaces
        /// funciones and root, so anything added earlier through Add is dropped.
        /// </summary>
        public static int CreateFunciones(FormCalc form) 
        {
            funciones = new Hashtable();
            root = new GrupoFunciones("Root");
            // principales
            Add(new FuncionCalculadora("+", 2, false, false, "Add two numbers <regX>+<regY>-><regX>", new EvalDelegate(Funciones.Add)));
            Add(new FuncionCalculadora("-", 2, false, false, "Subtract two numbers <regX>-<regY>-><regX>", new EvalDelegate(Funciones.Sub)));
            Add(new FuncionCalculadora("*", 2, false, false, "Multiply two numbers <regX>*<regY>-><regX>", new EvalDelegate(Funciones.Mul)));
            Add(new FuncionCalculadora("/", 2, false, false, "Divide two numbers <regX>/<regY>-><regX>", new EvalDelegate(Funciones.Div)));
            
            // Trigonometricas
            Add(new FuncionCalculadora("Sin", 1, false, true, "Sin of an angle. The angle mode is selected in the menu sin(<regX>)-><regX>", new EvalDelegate(Funciones.Sin)));
            Add(new FuncionCalculadora("Cos", 1, false, true, "Cos of an angle. The angle mode is selected in the menu cos(<regX>)-><regX>", new EvalDelegate(Funciones.Cos)));
            Add(new FuncionCalculadora("Tan", 1, false, true, "Tan of an angle. The angle mode is selected in the menu tan(<regX>)-><regX>", new EvalDelegate(Funciones.Tan)));
            Add(new FuncionCalculadora("Atan", 1, false, true, "Inverse of tan. The angle mode is selected in the menu atan(<regX>)-><regX>", new EvalDelegate(Funciones.Atan)));
            Add(new FuncionCalculadora("Acos", 1, false, true, "Inverse of cos. The angle mode is selected in the menu acos(<regX>)-><regX>", new EvalDelegate(Funciones.Acos)));
            Add(new FuncionCalculadora("Asin", 1, false, true, "Inverse of sin. The angle mode is selected in the menu asin(<regX>)-><regX>", new EvalDelegate(Funciones.Asin)));
            Add(new FuncionCalculadora("Atan2", 2, false, true, "Inverse of tan. The angle mode is selected in the menu atan(<regX>,<regY>)-><regX>", new EvalDelegate(Funciones.Atan2)));

            // Logaritmicas
            Add(new FuncionCalculadora("^", 2, false, false, "Power <regX>^<regY>-><regX>", new EvalDelegate(Funciones.Pow)));
            Add(new FuncionCalculadora("Log", 1, false, true, "logarithm log(regX)-><regX>", new EvalDelegate(Funciones.Log)));
            Add(new FuncionCalculadora("Ln", 1, false, true, "Natural logarithm log(regX)-><regX>", new EvalDelegate(Funciones.Ln)));
            Add(new FuncionCalculadora("Exp", 1, false, true, "exponent of e. e^<regx>-><regX>", new EvalDelegate(Funciones.Exp)));
            Add(new FuncionCalculadora("Sinh", 1, false, true, "Hiperbolic sin(<regX>)-><regX>", new EvalDelegate(Funciones.Sinh)));
            Add(new FuncionCalculadora("Cosh", 1, false, true, "Hiperbolic cos(<regX>)-><regX>", new EvalDelegate(Funciones.Cosh)));
            Add(new FuncionCalculadora("Tanh", 1, false, true, "Hiperbolic tan(<regX>)-><regX>", new EvalDelegate(Funciones.Tanh)));
            Add(new FuncionCalculadora("Sqrt", 1, false, true, "Square root. Inverse function of <regX>^2 sqrt(<regX>)-><regX>", new EvalDelegate(Funciones.Sqrt)));
            Add(new FuncionCalculadora("Sq", 1, false, true, "Square of a number. <regX>^2-><regX>", new EvalDelegate(Funciones.Sq)));

            Add(new FuncionCalculadora("Floor", 1, false, true, "Maximun integer lesser than a number", new EvalDelegate(Funciones.Floor)));
            Add(new FuncionCalculadora("Ceil", 1, false, true, "Minimun integer greater than a number", new EvalDelegate(Funciones.Ceil)));
            // Constants take no arguments. e is stored under key E, and PI and p both point at
            // Funciones.ConstPI under keys PI and P.
            Add(new FuncionCalculadora("e", 0, false, true, "e constant", new EvalDelegate(Funciones.ConstE)));
            Add(new FuncionCalculadora("PI", 0, false, true, "pi constant", new EvalDelegate(Funciones.ConstPI)));
            Add(new FuncionCalculadora("p", 0, false, true, "pi constant", new EvalDelegate(Funciones.ConstPI)));
            Add(new FuncionCalculadora("->Deg", 1, false, true, "Convert an angle from radians to degesimal", new EvalDelegate(Funciones.Deg)));
            Add(new FuncionCalculadora("->Rad", 1, false, true, "Convert an angle from degesimal to radians", new EvalDelegate(Funciones.Rad)));
            
            // stack
            Add(new FuncionCalculadora("Dup", 1, true, true, "Duplicate last entry. dup(<regX>)-><regX> <regY>", new EvalDelegate(Funciones.Dup)));
            Add(new FuncionCalculadora("Drop", 1, true, true, "eliminate de <regX>", new EvalDelegate(Funciones.Drop)));
            Add(new FuncionCalculadora("Debug", 1, true, true, "Enable/Disable debugger", new EvalDelegate(Funciones.Debug)));
            Add(new FuncionCalculadora("Swap", 2, true, true, "Interchange <regX> and <regY>", new EvalDelegate(Funciones.Swap)));
            
            // reales
            Add(new FuncionCalculadora("Inv", 1, false, true, "Inverse of X", new EvalDelegate(Funciones.Inv)));
            Add(new FuncionCalculadora("Mod", 2, false, true, "Remainder of X/Y", new EvalDelegate(Funciones.Mod)));
            Add(new FuncionCalculadora("Rand", 0, false, true, "Get a random number in <regX>", new EvalDelegate(Funciones.Rand)));
            Add(new FuncionCalculadora("Sgn", 1, false, true, "1 if the number is positive. -1 if is negative. 0 if it's 0", new EvalDelegate(Funciones.Sgn)));
            Add(new FuncionCalculadora("Size", 2, true, true, "Size of the <RegX> object", new EvalDelegate(Funciones.Size)));
            Add(new FuncionCalculadora("Round", 1, false, true, "The nearest integer of the number", new EvalDelegate(Funciones.Round)));
            Add(new FuncionCalculadora("Trunc", 1, false, true, "The number truncated to n decimals", new EvalDelegate(Funciones.Trunc)));
            Add(new FuncionCalculadora("Neg", 1, false, true, "Set the sign of the number", new EvalDelegate(Funciones.Neg)));
            // Chs is a second name for Funciones.Neg. The registry allows several names per
            // evaluator, as PI/p and Expand/Complex-> also show.
            Add(new FuncionCalculadora("Chs", 1, false, true, "Set the sign of the number", new EvalDelegate(Funciones.Neg)));
            Add(new FuncionCalculadora("10^", 2, false, true, "To enter numbers in scientific notation <regX>*10^<regY>", new EvalDelegate(Funciones.Eleve10)));
            Add(new FuncionCalculadora("Asinh", 1, false, true, "Hiperbolic arc sin", new EvalDelegate(Funciones.Asinh)));
            Add(new FuncionCalculadora("Acosh", 1, false, true, "Hiperbolic arc cos", new EvalDelegate(Funciones.Acosh)));
            Add(new FuncionCalculadora("Atanh", 1, false, true, "Hiporbolic atan", new EvalDelegate(Funciones.Atanh)));
            Add(new FuncionCalculadora("!", 1, false, true, "factorial of a number <regX>*(<regX>-1)*...*1", new EvalDelegate(Funciones.Factorial)));
            Add(new FuncionCalculadora("And", 2, false, true, "Bit and operation", new EvalDelegate(Funciones.And)));
            Add(new FuncionCalculadora("Or", 2, false, true, "Bit or operation", new EvalDelegate(Funciones.Or)));
            Add(new FuncionCalculadora("Xor", 2, false, true, "Bit xor operation", new EvalDelegate(Funciones.Xor)));
            Add(new FuncionCalculadora("Shl", 1, false, true, "Bit move to left operation", new EvalDelegate(Funciones.Shl)));
            Add(new FuncionCalculadora("Shr", 1, false, true, "Bit move to right operation", new EvalDelegate(Funciones.Shr)));
            
            // tiempo
            Add(new FuncionCalculadora("Now", 0, false, true, "Create a new DateTime with current time", new EvalDelegate(Funciones.Now)));
            Add(new FuncionCalculadora("DateTime", 6, false, true, "Create a DateTime from six parameters", new EvalDelegate(Funciones.DateTime)));
            Add(new FuncionCalculadora("TimeSpan", 4, false, true, "Create a TimeSpan from four parameters", new EvalDelegate(Funciones.TimeSpan)));
            // Expand takes no fixed arguments. Complex-> further down reuses the same evaluator
            // under a second name with one argument.
            Add(new FuncionCalculadora("Expand", 0, false, true, "Expands the components of a DateTime or a object in the stack", new EvalDelegate(Funciones.Expand)));
            Add(new FuncionCalculadora("DayOfWeek", 1, false, true, "Get the day of week number of a DateTime", new EvalDelegate(Funciones.DayOfWeek)));
            Add(new FuncionCalculadora("DayOfYear", 1, false, true, "Get the day of year number of a DateTime", new EvalDelegate(Funciones.DayOfYear)));
            
            // funciones
            Add(new FuncionCalculadora("Eval", -1, true, false, "", new EvalDelegate(Funciones.EvalExpresion)));
            Add(new FuncionCalculadora("Undo", 0, true, false, "Undo the last action", new EvalDelegate(Funciones._Undo)));
            Add(new FuncionCalculadora("Redo", 0, true, false, "Redo the last action", new EvalDelegate(Funciones.Redo)));
            Add(new FuncionCalculadora("Sto", 2, true, true, "Store in the variable", new EvalDelegate(Funciones.StoVar)));
            Add(new FuncionCalculadora("Rcl", 2, true, true, "recall a variable", new EvalDelegate(Funciones.RclVar)));
            Add(new FuncionCalculadora("Erase", 1, true, true, "Clear the content of a variable", new EvalDelegate(Funciones.Erase)));
            Add(new FuncionCalculadora("Draw", 2, true, true, "Draw a funcion. Generate a picture", new EvalDelegate(Funciones.Draw)));
            Add(new FuncionCalculadora("DrawX", 2, true, true, "Draw a funcion. Generate a picture", new EvalDelegate(Funciones.DrawX)));
            Add(new FuncionCalculadora("Func", 2, true, true, "Create a function", new EvalDelegate(Funciones.CreateFunc)));
            
            // arrays
            Add(new FuncionCalculadora("Array", 0, true, true, "Create a new empty array", new EvalDelegate(Funciones.EmptyArray)));
            Add(new FuncionCalculadora("ArrayAdd", 2, true, true, "Append an element to an array", new EvalDelegate(Funciones.AddArray)));
            Add(new FuncionCalculadora("ArrayNth", 2, true, true, "Get nth element from an array", new EvalDelegate(Funciones.NthArray)));
            Add(new FuncionCalculadora("ArrayRemove", 2, true, true, "Remove a element form an array", new EvalDelegate(Funciones.RemoveArray)));
            Add(new FuncionCalculadora("ArrayInsert", 3, true, true, "Insert a element into array", new EvalDelegate(Funciones.InsertArray)));

            // algebraico 
            Add(new FuncionCalculadora("Simplify", 1, true, true, "Simplify the expression", new EvalDelegate(Funciones.Simplify), "BASIC"));
            Add(new FuncionCalculadora("Derv", 2, false, true, "Derivate of a function", new EvalDelegate(Funciones.Derv)));
            Add(new FuncionCalculadora("DervX", 1, true, true, "Derivate of a function in X", new EvalDelegate(Funciones.DervX)));
            Add(new FuncionCalculadora("Integ", 2, false, true, "Integration", new EvalDelegate(Funciones.Integ)));
            Add(new FuncionCalculadora("IntegX", 1, true, true, "Integration", new EvalDelegate(Funciones.IntegX)));
            Add(new FuncionCalculadora("Convert", 2, true, true, "Convert the quantity in first argument to the units of two argument", new EvalDelegate(Funciones.Convert)));
            Add(new FuncionCalculadora("Root", 3, true, true, "Calculate a root of a function", new EvalDelegate(Funciones.Root)));
            
            // array-matrix
            Add(new FuncionCalculadora("->Array", -1, true, true, "Create an array with the first n elements in the stack", new EvalDelegate(Funciones.CreateArray)));
            Add(new FuncionCalculadora("->Matrix", -1, true, true, "Create a matrix", new EvalDelegate(Funciones.ToMatrix)));
            Add(new FuncionCalculadora("Ident", 1, true, true, "Create an identity matrix", new EvalDelegate(Funciones.Ident)));
            Add(new FuncionCalculadora("Set", -1, true, true, "Set an element from a matrix or an Array", new EvalDelegate(Funciones.Set)));
            Add(new FuncionCalculadora("Get", -1, true, true, "Get an element from a matrix or an array", new EvalDelegate(Funciones.Get)));
            Add(new FuncionCalculadora("Line", 4, true, true, "Create a new line for add to a picture", new EvalDelegate(Funciones.Line)));
            Add(new FuncionCalculadora("Box", 4, true, true, "Create a new box and add to a picture", new EvalDelegate(Funciones.Box)));
            Add(new FuncionCalculadora("Circle", 4, true, true, "Create a new circle and add to picture", new EvalDelegate(Funciones.Circle)));

            //booleanas
            Add(new FuncionCalculadora(">", 2, true, true, "Compares: <RegY> greater <RegX>", new EvalDelegate(Funciones.Greater)));
            Add(new FuncionCalculadora("<", 2, true, true, "Compares: <RegY> lesser <RegX>", new EvalDelegate(Funciones.Lesser)));
            Add(new FuncionCalculadora("=", 2, true, true, "Compares: <RegY> equals <RegX>", new EvalDelegate(Funciones.Equal)));
            Add(new FuncionCalculadora("<>", 2, true, true, "Compares: <RegY> distinct <RegX>", new EvalDelegate(Funciones.Distinct)));
            Add(new FuncionCalculadora(">=", 2, true, true, "Compares: <RegY> greater equal <RegX>", new EvalDelegate(Funciones.GreaterEqual)));
            Add(new FuncionCalculadora("<=", 2, true, true, "Compares: <RegY> lesser equal <RegX>", new EvalDelegate(Funciones.LesserEqual)));
            
            // memory
            Add(new FuncionCalculadora("Memory", 0, false, true, "Get current var names", new EvalDelegate(Funciones.Memory)));
            Add(new FuncionCalculadora("GetType", 0, true, true, "Get the type of <regX> object", new EvalDelegate(Funciones.GetType)));
            
            // functions
            Add(new FuncionCalculadora("Matrix", 2, true, true, "Create a matrix NxM N: <regY> M: <regX>", new EvalDelegate(Funciones.NewMatrix)));
            Add(new FuncionCalculadora("->Vector", -1, true, true, "Create a new vector", new EvalDelegate(Funciones.NewVector)));
            Add(new FuncionCalculadora("Version", 0, true, true, "Information about the version", new EvalDelegate(Funciones.Version)));
            Add(new FuncionCalculadora("Edit", 1, true, true, "Edit a expresion or matrix", new EvalDelegate(Funciones.Edit)));
            Add(new FuncionCalculadora("->Complex", 2, false, true, "Create a complex", new EvalDelegate(Funciones.NewComplex)));
            Add(new FuncionCalculadora("Complex->", 1, true, true, "Split a complex number", new EvalDelegate(Funciones.Expand)));
            
            // setup
            Add(new FuncionCalculadora("Std", 0, true, true, "Set the numeric format to std", new EvalDelegate(Funciones.SetStd)));
            Add(new FuncionCalculadora("Precis", 1, true, true, "Set the numeric format precis", new EvalDelegate(Funciones.SetPrecis)));
            Add(new FuncionCalculadora("Sci", 1, true, true, "Set the numeric format to sci <regX>->precision", new EvalDelegate(Funciones.SetSci)));
            Add(new FuncionCalculadora("Fix", 1, true, true, "Set the numeric format to fix <regX>->precision", new EvalDelegate(Funciones.SetFix)));
            Add(new FuncionCalculadora("Rad", 0, true, true, "Set angle mode to radians", new EvalDelegate(Funciones.SetRad)));
            Add(new FuncionCalculadora("Deg", 0, true, true, "Set angle mode to degesimal", new EvalDelegate(Funciones.SetDeg)));
            Add(new FuncionCalculadora("Base", 1, true, true, "Set the numeric base <regX>->new base", new EvalDelegate(Funciones.SetBase)));
            Add(new FuncionCalculadora("?Rad", 0, true, true, "1 if the angle mode is radians", new EvalDelegate(Funciones.GetRad)));
            Add(new FuncionCalculadora("?Deg", 0, true, true, "1 if the angle mode is deg", new EvalDelegate(Funciones.GetDeg)));
            Add(new FuncionCalculadora("?Base", 0, true, true, "Return the view numeric base", new EvalDelegate(Funciones.GetBase)));
            Add(new FuncionCalculadora("?Fractions", 0, true, true, "Return the fractions view mode", new EvalDelegate(Funciones.GetFractions)));
            Add(new FuncionCalculadora("Fractions", 1, true, true, "Set the fractions view mode <regX>->1 or 0", new EvalDelegate(Funciones.SetFractions)));
            Add(new FuncionCalculadora("?Expr", 0, true, true, "Is expression mode activated", new EvalDelegate(Funciones.GetExpressionMode)));
            Add(new FuncionCalculadora("Expr", 1, true, true, "Set expresion mode <regX>->1 or 0", new EvalDelegate(Funciones.SetExpressionMode)));
            // Algebraic and ?Algebraic are the only setup entries with paramFun false.
            Add(new FuncionCalculadora("Algebraic", 0, true, false, "Set the algebraic mode", new EvalDelegate(Funciones.SetAlgebraic)));
            Add(new FuncionCalculadora("?Algebraic", 0, true, false, "1 if the calculator is in the algebraic mode", new EvalDelegate(Funciones.GetAlgebraic)));
            Add(new FuncionCalculadora("Rpn", 0, true, true, "Set the RPN mode", new EvalDelegate(Funciones.SetRpn)));
            Add(new FuncionCalculadora("?Rpn", 0, true, true, "1 if the calculator is in the RPN mode", new EvalDelegate(Funciones.GetRpn)));

            Add(new FuncionCalculadora("Abs", 1, false, true, "Abs or module", new EvalDelegate(Funciones.Abs)));
            Add(new FuncionCalculadora("Arg", 1, false, true, "Argument of a complex", new EvalDelegate(Funciones.Arg)));
            Add(new FuncionCalculadora("Stack", -1, true, true, "All elements of the stack as an array", new EvalDelegate(Funciones.Stack)));
            Add(new FuncionCalculadora("StackNth", 1, true, true, "Get an element in the stack", new EvalDelegate(Funciones.StackNth)));
            Add(new FuncionCalculadora("Comb", 2, false, true, "Combinatorial number", new EvalDelegate(Funciones.Comb)));
            Add(new FuncionCalculadora("?Integer", 1, false, true, "Returns 1 if the number is integer", new EvalDelegate(Funciones.IsInteger)));
            Add(new FuncionCalculadora("Gamma", 1, false, true, "Compute an approximate result of the Gamma function", new EvalDelegate(Funciones.Gamma)));

            Add(new FuncionCalculadora("Clear", 0, true, true, "Clear stack", new EvalDelegate(Funciones.Clear)));
            Add(new FuncionCalculadora("Erf", 1, false, true, "Error function", new EvalDelegate(Funciones.Erf)));
            Add(new FuncionCalculadora("Erfc", 1, false, true, "Error function", new EvalDelegate(Funciones.Erfc)));
            Add(new FuncionCalculadora("Normal", 1, false, true, "Normal function", new EvalDelegate(Funciones.Normal)));
            Add(new FuncionCalculadora("Re", 1, false, true, "Real part of a complex number", new EvalDelegate(Funciones.Re)));
            Add(new FuncionCalculadora("Img", 1, false, true, "Real part of a complex number", new EvalDelegate(Funciones.Img)));
            Add(new FuncionCalculadora("Map", 0, true, true, "Create a new Map", new EvalDelegate(Funciones.Map)));
            Add(new FuncionCalculadora("Depth", 0, true, true, "Current depth of the stack", new EvalDelegate(Funciones.Depth)));
            Add(new FuncionCalculadora("SetStack", 1, true, true, "Set the stack to the content of a list", new EvalDelegate(Funciones.SetStack)));

            Add(new FuncionCalculadora("Form", 0, true, true, "Create a new form object", new EvalDelegate(Funciones.Form)));
            Add(new FuncionCalculadora("Back", 0, true, true, "Go menu one level back", new EvalDelegate(Funciones.Back)));
            Add(new FuncionCalculadora("grd->", 1, true, true, "Convert grad to decimal", new EvalDelegate(Funciones.FromGrad)));
            Add(new FuncionCalculadora("->grd", 1, true, true, "Convert decimal to grad", new EvalDelegate(Funciones.ToGrad)));
            // SetModoAlgebraico finds this entry by its exact name "<Enter>", both through GetFun
            // and by matching menu text. The name must stay as it is for the Op menu to toggle.
            Add(new FuncionCalculadora("<Enter>", 0, true, true, "Eval an algebraic expression", new EvalDelegate(Funciones.EnterExpression)));

            Add(new FuncionCalculadora("Replace", 3, true, true, "Replace in an object", new EvalDelegate(Funciones.Replace)));
            Add(new FuncionCalculadora("Factorize", 1, true, true, "Return prime factors", new EvalDelegate(Funciones.Factorize)));
            Add(new FuncionCalculadora("Timer", 2, true, true, "Calc function", new EvalDelegate(Funciones.FuncionTimer)));
            Add(new FuncionCalculadora("Frac", 2, true, true, "Return the fraction", new EvalDelegate(Funciones.Frac)));
            Add(new FuncionCalculadora("Primes", 0, true, true, "Return the primes <10000", new EvalDelegate(Funciones.Primes)));
            Add(new FuncionCalculadora("MatrixEditor", 0, true, true, "Edit a new matrix", new EvalDelegate(Funciones.MatrixEditor)));
            Add(new FuncionCalculadora("Alert", 1, true, true, "Show an alert", new EvalDelegate(Funciones.Alert)));
            Add(new FuncionCalculadora("->String", 1, true, true, "Convert to string", new EvalDelegate(Funciones.ToString)));
            Add(new FuncionCalculadora("->Num", 1, true, true, "Convert to number", new EvalDelegate(Funciones.ToNum)));
            Add(new FuncionCalculadora("IEEERemainder", 2, true, true, "IEEE remainder operation", new EvalDelegate(Funciones.IEEERemainder)));

            Add(new FuncionCalculadora("NewLib", 1, true, true, "Create a new Library of functions", new EvalDelegate(Funciones.NewLib)));
            Add(new FuncionCalculadora("RemoveLib", 1, true, true, "Drop a library of functions", new EvalDelegate(Funciones.RemoveLib)));
            Add(new FuncionCalculadora("ClearMem", 0, true, true, "Clear all memories", new EvalDelegate(Funciones.ClearMem)));
            Add(new FuncionCalculadora("ChLib", 1, true, true, "Change using library", new EvalDelegate(Funciones.ChLib)));

            Add(new FuncionCalculadora("GetUTCOffset", 1, true, true, "Get the utc offset", new EvalDelegate(Funciones.GetUTCOffset)));
            Add(new FuncionCalculadora("IsDaylightSavingTime", 1, true, true, "the time is in the daylight saving period", new EvalDelegate(Funciones.IsDaylightSavingTime)));

            Add(new FuncionCalculadora("Beep", 0, true, true, "Beep a default sound", new EvalDelegate(Funciones.Beep)));
            Add(new FuncionCalculadora("Sound", 1, true, true, "Beep a sound", new EvalDelegate(Funciones.PlaySound)));
            Add(new FuncionCalculadora("Sleep", 1, true, true, "Sleep", new EvalDelegate(Funciones.Sleep)));
            Add(new FuncionCalculadora("Wait", 1, true, true, "Show/hide wait cursor", new EvalDelegate(Funciones.Wait)));

            Add(new FuncionCalculadora("->rgb", 3, true, true, "Create a color number from three components", new EvalDelegate(Funciones.FromRGB)));
            Add(new FuncionCalculadora("rgb->", 1, true, true, "Create a color components from color number", new EvalDelegate(Funciones.ToRGB)));
            // _Load and Load are separate entries with different evaluators and argument counts.
            // Only Load is listed in the Libs menu.
            Add(new FuncionCalculadora("_Load", 1, true, true, "Load a source file", new EvalDelegate(Funciones.IntLoad)));
            Add(new FuncionCalculadora("Load", 0, true, true, "Load a source file", new EvalDelegate(Funciones.Load)));
            Add(new FuncionCalculadora("Path", 1, true, true, "Get the working path", new EvalDelegate(Funciones.Path)));
            Add(new FuncionCalculadora("->int", 1, true, true, "Convert a number to integer", new EvalDelegate(Funciones.ToInt)));
            Add(new FuncionCalculadora("Return", 1, true, true, "Return from a program with <regX>", new EvalDelegate(Funciones.Return)));
            // Every flow token shares one evaluator and is told apart by its own text, which is
            // passed as the parameter. These are registered after the explicit entries, and a flow
            // token that names one of them, as Return does, keeps that one.
            foreach (string s in funcionesFlow) {
                // The null check also keeps Hashtable.Add from throwing on a name that is already
                // registered.
                if (GetFun(s) == null)
                    Add(new FuncionCalculadora(s, -1, false, false, "Flow function", new EvalDelegate(Funciones.Type), s));
            }

            // First-level menus, added to root in this order.
            root.Add(new GrupoFunciones("Op", funcionesPrincipales));
            root.Add(new GrupoFunciones("Trig", funcionesTrigonometricas));
            root.Add(new GrupoFunciones("Log", funcionesLogaritmicas));
            root.Add(new GrupoFunciones("Stack", funcionesStack));
            root.Add(new GrupoFunciones("Real", funcionesReales));
            root.Add(new GrupoFunciones("Func", funcionesFunciones));
            root.Add(new GrupoFunciones("Alg", funcionesExpresion));
            root.Add(new GrupoFunciones("Draw", funcionesDraw));
            root.Add(new GrupoFunciones("Cmplx", funcionesComplex));
            root.Add(new GrupoFunciones("Array", funcionesArray));
            root.Add(new GrupoFunciones("Matrix", funcionesMatrix));
            root.Add(new GrupoFunciones("Flow", funcionesFlow));
            // The Object menu starts with a null name list. The assignment inside the call keeps a
            // static reference to the same group that is added to root.
            root.Add(grupoFuncionesObject = new GrupoFunciones("Object", null));
            
            // More collects secondary menus. It is added to root only after all its children and
            // AddBack, so it comes after Object.
            GrupoFunciones tools = new GrupoFunciones("More", null);
            
            tools.Add(new GrupoFunciones("Bool", funcionesBooleanas));
            tools.Add(new GrupoFunciones("Time functions", funcionesDeTiempo));
            tools.Add(new GrupoFunciones("Setup", funcionesSetup));

            tools.Add(new GrupoFunciones("Stat", funcionesEstadisticas));
            GrupoFunciones g;

            // Store
            g = new GrupoFunciones("Store", null);
            tools.Add(g);
            
            // Recall
            g = new GrupoFunciones("Recall", null);
            tools.Add(g);
            
            // Names
            g = new GrupoFunciones("Names", null);
            tools.Add(g);

            tools.Add(new GrupoFunciones("Memory", funcionesMemory));
            tools.AddBack();
            root.Add(tools);
            
            // In this method AddBack is called on More, Libs, Const and Units, but not on the
            // groups built straight from the name arrays.
            GrupoFunciones libs = new GrupoFunciones("Libs", funcionesLib);
            libs.AddBack();
            root.Add(libs);
            
            GrupoFunciones unidades = new GrupoFunciones("Units", funcionesConversion);
            root.Add(unidades);
            
            // constants
            GrupoFunciones constantes = new GrupoFunciones("Const", null);
            // Constant subgroups are read into Const before AddBack is called on it.
            // ReadConstantes swallows errors, so a missing or malformed file leaves Const empty or
            // partly filled.
            ReadConstantes(constantes, FormCalc.GetPath() + "\\constants.xml");
            constantes.AddBack();
            unidades.Add(constantes);

            // conversiones
            CategoriaConversion.AppendConversions(FormCalc.GetPath() + "\\units.xml");
            foreach (CategoriaConversion con in CategoriaConversion.categorias)
            {
                unidades.Add(con);
            }
            unidades.AddBack();
            // Runs last, once funciones is set, so the guard in CrearFuncionesAlmacen passes.
            CrearFuncionesAlmacen(form);
            // Counts distinct upper-cased keys, so aliases such as PI and p count separately.
            return funciones.Count;
        }

        /// <summary>
        /// Fills grupo with one subgroup per child of the file's root element, and one Constant per
        /// grandchild. Each constant needs name, value and desc attributes; units is optional and
        /// defaults to an empty string. The value text is parsed through EntradaStack.FromString.
        /// </summary>
        public static void ReadConstantes(GrupoFunciones grupo, string nombre) 
        {
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while loading.
            xmlDoc.XmlResolver = null;
            try
            {
                xmlDoc.Load(nombre);
                
                // Takes the second top-level node as the root element. This fits a file that
                // begins with an XML declaration, where the first node is that declaration.
                System.Xml.XmlNode n = xmlDoc.ChildNodes[1];
                foreach (System.Xml.XmlNode node in n.ChildNodes)
                {
                    // A child without a name attribute makes the attribute lookup null and throws
                    // here. The catch below then ends the whole load.
                    GrupoFunciones newGrupo = new GrupoFunciones(node.Attributes["name"].Value);
                    grupo.Add(newGrupo);
                    foreach (System.Xml.XmlNode n2 in node.ChildNodes)
                    {
                        String name = n2.Attributes["name"].Value;
                        EntradaStack val = EntradaStack.FromString(n2.Attributes["value"].Value);
                        String desc = n2.Attributes["desc"].Value;
                        String units = "";
                        // Only units is checked for null; name, value and desc are required on
                        // every constant.
                        if (n2.Attributes["units"] !=  null)
                            units = n2.Attributes["units"].Value;
                        newGrupo.Add(new Constant(name, val, desc, units));
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Removes the three menu entries for variable s, using the same text AddFuncionAlmacen
        /// builds; for A these are "-&gt; A", "A" and "'A'". Both methods must keep the same
        /// formats or removal will miss entries.
        /// </summary>
        public static void DelFuncionAlmacen(FormCalc form, String s)
        {
            GetGrupo("Store").RemoveFunction("-> "+s);
            GetGrupo("Recall").RemoveFunction(""+s);
            GetGrupo("Names").RemoveFunction("'"+s+"'");
        }

        /// <summary>
        /// Adds one entry to each variable menu: "-&gt; name" to Store, the bare name to Recall and
        /// the quoted name to Names. GetGrupo must find those groups, so this only works after
        /// CreateFunciones has made them.
        /// </summary>
        public static void AddFuncionAlmacen(FormCalc form, String s)
        {
            GetGrupo("Store").Add("-> "+s);
            GetGrupo("Recall").Add("" + s);
            GetGrupo("Names").Add("'" + s + "'");
        }
        /// <summary>
        /// Adds menu entries for each name in form.memoriasOrder, in that order. It returns without
        /// doing anything while funciones is still null.
        /// </summary>
        public static void CrearFuncionesAlmacen(FormCalc form) {
            if (funciones == null) return;
            foreach (string s in form.memoriasOrder) {
                AddFuncionAlmacen(form, s);
            }
        }
        /// <summary>
        /// Case-insensitive lookup: the name is upper-cased to match the keys. An unknown name
        /// returns null, which the flow-token loop uses to skip names already registered.
        /// </summary>
        public static FuncionCalculadora GetFun(string op) {
            op = op.ToUpper();
            if (funciones.ContainsKey(op)) {
                return (FuncionCalculadora)funciones[op.ToString()];
            }
            return null;
        }
        public bool FuncionInmediata() {
            return inmediata;
        }

        /// <summary>
        /// This name is the list item's text and also what SetModoAlgebraico compares menu entries
        /// against.
        /// </summary>
        public override string ToString()
        {
            return nombre;
        }

        /// <summary>
        /// nombre must be set before Text, because Text takes its value from ToString, which
        /// returns nombre.
        /// </summary>
        private FuncionCalculadora(string n, int nparam, bool i, bool f, string des, EvalDelegate eval, object param) {
            descripcion = des;
            evalDelegate = eval;
            nombre = n;
            Text=ToString();
            numParam = nparam;
            parameter = param;
            inmediata = i;
            paramFun = f;
        }
        /// <summary>
        /// Same as the constructor above, with parameter left null.
        /// </summary>
        private FuncionCalculadora(string n, int nparam, bool i, bool f, string des, EvalDelegate eval) {
            descripcion = des;
            evalDelegate = eval;
            nombre = n;
            Text=ToString();
            numParam = nparam;
            parameter = null;
            paramFun = f;
            inmediata = i;
        }
    }
}
