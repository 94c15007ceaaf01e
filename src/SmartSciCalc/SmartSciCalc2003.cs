/*
 * Implements symbolic rewriting and three value types for a stack calculator. Rules.CreateRules
 * reads rules.xml into named Rules tables, each keyed by the head token of its patterns, and keeps
 * them in the shared static table that Get fills on first use. Simpl folds constant subtrees
 * through the form's evaluator, simplifies children, then tries every rule for the node's head,
 * repeating until a pass changes nothing. A matching Rule builds its result by cloning its Action
 * template and filling placeholders with captured subtrees. Statistic gives normal-distribution
 * and error-function approximations, Complex is a stack entry with complex arithmetic, and
 * ViewCoords is a stack entry holding a view box that stack methods read, set, scale and zoom.
 */
namespace SmartSciCalc {
    using System;
    using System.Collections;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// The right-hand side of a rule, parsed once in the constructor into a ValorStack tree that
    /// serves as a template for each application.
    /// </summary>
    public class Action {
        public Parser.ValorStack valor; 
        public string expresion;
        public Action(string exp) {    
            Parser.Parser p = new Parser.Parser();
            // Validation is off because the template may hold placeholder identifiers beginning
            // with '#' or '$', which ClonarRec resolves against the captured matches.
            p.validarIdentificadores = false;
            expresion=exp;
            valor = p.parse(expresion);
        }
        public static implicit operator Parser.ValorStack(Action a)
        {
            return a.valor;
        }

        /// <summary>
        /// Builds a rule's result by walking the template. Placeholders are replaced by subtrees
        /// taken from matches, and every other node is rebuilt. Subtrees taken from matches are
        /// returned as stored, so the result can share nodes with the expression that was matched.
        /// </summary>
        public Parser.ValorStack ClonarRec(FormCalc form,Hashtable matches,Parser.ValorStack valor,Pattern pat) {
            bool aplicada=false;
 
            // This test comes before the '#' test and ignores the token type. The text after "##"
            // is split on '_' and its second part is the key, so "##f_a" returns matches["a"]. A
            // key that is absent yields null from the Hashtable.
            if (valor.token.StartsWith("##")) {
                string[] parts=valor.token.Substring (2).Split ("_".ToCharArray ());
                return (Parser.ValorStack)matches[parts[1]];
            }
            // A '#' placeholder is simplified with the BASIC set, or with DERV when its head is
            // Derv, before it is inserted. The local aplicada flag from that call is discarded.
            if (valor.tipo==Parser.TokenTipo.TokenIdentificador && valor.token[0]=='#') { // Aplicar regla a eso
                return Rules.Simplify (form,(Parser.ValorStack)matches[valor.token.Substring (1)],ref aplicada);
            }
            // A '$' placeholder is inserted exactly as captured, with no simplification.
            if (valor.tipo==Parser.TokenTipo.TokenIdentificador && valor.token[0]=='$') {
                return (Parser.ValorStack)matches[valor.token.Substring (1)];
            }

            // Any other node is copied by type and token. Its children are rebuilt recursively,
            // and a leaf keeps hijos as null.
            Parser.ValorStack clon = new Parser.ValorStack();
            clon.tipo=valor.tipo;
            clon.token=valor.token;

            if (valor.hijos != null) {
                clon.hijos = new Parser.ValorStack[valor.hijos.Length];
                for (int i=0;i<valor.hijos.Length;i++) {
                    clon.hijos[i] = ClonarRec (form,matches,valor.hijos[i],pat);
                }
            }
            return clon;
        }
        public Parser.ValorStack Clonar(FormCalc form,Hashtable matches,Pattern pattern)
		{
            // A template whose root token is "Error" is reported through FormCalc.Error as not a
            // function before cloning goes ahead.
            if (valor.token=="Error") {
                FormCalc.Error (ErrorCalc.ErrorCalcNotAFunction);
            }
			return ClonarRec(form,matches,valor,pattern);
        }
    }
    /// <summary>
    /// Pairs a match pattern with the Action that rewrites whatever it matches.
    /// </summary>
    public class Rule {
        public Pattern pattern;
        public Action action;
        public Rule(string pat,string a) {
            pattern=new Pattern(pat);
            action=new Action(a);
        }
        public Rule() {}
        /// <summary>
        /// Uses a fresh matches table on each call, so captures from an earlier rule never leak
        /// into this one. On no match it returns the same instance it received and leaves aplicada
        /// false.
        /// </summary>
        public Parser.ValorStack ApplyRule(FormCalc form,Rules rules,Parser.ValorStack expresion,ref bool aplicada) {
            aplicada=false;
            Hashtable matches=new Hashtable();
            if (pattern.Match(matches,expresion)) {                
                aplicada=true;
                return action.Clonar(form,matches,pattern);
            }
            return expresion;
        }
    }
    /// <summary>
    /// One named rule set. Keys are the head tokens of the patterns and values are ArrayLists of
    /// Rule in insertion order. The static rules table holds every set under its upper-cased name.
    /// </summary>
    public class Rules : Hashtable{
        public const string INTEGRALNAME="Integ";
        public string name;
        public static Hashtable rules=null;
        public void Add(Rule regla) {
            // The key is the pattern root converted to Parser.Token and then to string. Simpl
            // looks rules up by e.token, so the two forms must agree.
            string val=(string)(Parser.Token) regla.pattern.valor;
            // Rules sharing a head stay in file order, and Simpl applies them in that order.
            if (ContainsKey (val)) {
                ((ArrayList)this[(object)val]).Add ((object)regla);
            }
            else {
                ArrayList al=new ArrayList ();
                Add ((object)val,(object)al);
                al.Add ((object)regla);
            }
        }
        public Parser.ValorStack Simpl(FormCalc form,Parser.ValorStack e, ref bool aplicada) {
            return Simpl(form,e,ref aplicada,true);
        }
        /// <summary>
        /// Rewrites e towards a fixed point. Each pass folds a constant subtree to a number,
        /// simplifies the children, then chains every rule for the head. With completa false a
        /// single pass runs.
        /// </summary>
        public Parser.ValorStack Simpl(FormCalc form,Parser.ValorStack e, ref bool aplicada,bool completa) {

            Parser.ValorStack p1=null;

            do {
                // AssertDepth checks at each exit that evaluation left the form's stack at the
                // depth it had at the start of the pass.
                int cdepth=form.Depth();
                bool subaplicada=false;
                aplicada=false;
                // p1 is the state before this pass. The loop ends once SonIguales finds the pass
                // left e equal to it.
                if (completa) p1=e.Clone();
                // A non-number subtree that Constante reports as constant is evaluated
                // numerically, and the popped result replaces the whole subtree.
                if (e.tipo != Parser.TokenTipo.TokenNumero && 
                    e.Constante() ){
                    try {
                        FormCalc.theFormCalc.Eval (e);
                        aplicada=true;
                        EntradaStack re=form.popStack();
                        Parser.ValorStack res=re.AsValorStack ();
                        form.AssertDepth(cdepth);
                        return res;
                    }
                    catch (Exception ex) {
                        // Only CalcAbort propagates. Any other evaluation failure falls through to
                        // symbolic rewriting of the same node.
                        if (ex is CalcAbort) throw ex;
                    }
                }
                if (e.hijos != null) {
                    for (int i=0;i<e.hijos.Length;i++) {
                        // Children go through the static Simplify, which uses the BASIC set (or
                        // DERV for Derv heads) rather than this set, and they are replaced in
                        // place.
                        e.hijos[i] = Simplify (form, e.hijos[i], ref subaplicada);
                        aplicada = aplicada || subaplicada;
                    }
                }
                // The rule list is fetched once for the original head. Each rule receives the
                // previous rule's output even if that output's head differs. A head with no rules
                // gives null and is skipped.
                ArrayList reglas = (ArrayList)this[e.token];
                if (reglas != null) {
                    for (int i=0;i<reglas.Count;i++) {
                        Rule r=(Rule)reglas[i];
                        Parser.ValorStack ue=e;
                        e = r.ApplyRule (form,this,ue,ref subaplicada);
                        aplicada = aplicada || subaplicada;
                    }
                }
                form.AssertDepth(cdepth);
            }while(completa && !p1.SonIguales(e));

            return e;
        }
        /// <summary>
        /// Loads every set on first use. An unknown name returns null, and because set names are
        /// upper-cased when loaded, callers must pass upper-case names.
        /// </summary>
        static public Rules Get(string name) {
            if (rules==null) CreateRules();
            return (Rules)rules[name];
        }
        /// <summary>
        /// Parses rules.xml from the directory given by FormCalc.GetPath. Each non-comment child of
        /// the document's second node is a set named by its name attribute, and each child of a set
        /// is a rule with from and to attributes. A wait cursor and the form's wait state cover the
        /// load.
        /// </summary>
        static public Hashtable CreateRules() {
            long cr=0;
            Rules baserules=null;
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
            FormCalc.theFormCalc.DoWait();
            try {
                string c=FormCalc.GetPath ();
                rules=new Hashtable ();
                XmlDocument doc=new XmlDocument ();
                doc.Load (c+"\\rules.xml");
                // Item(1) is taken as the element holding the sets, so the file's first node must
                // be something else, such as the XML declaration.
                XmlNode n = doc.ChildNodes.Item (1);
                for (int i=0;i<n.ChildNodes.Count;i++) {
                    XmlNode rs=n.ChildNodes.Item (i);
                    // Comments are skipped only at the set level. Every child of a set must carry
                    // from and to attributes.
                    if (!(rs is XmlComment)) {
                        string nombre=rs.Attributes["name"].Value;
                        nombre=nombre.ToUpper ();
                        Rules cr2=new Rules ();
                        cr2.name=nombre;
                        rules.Add (nombre,cr2);
                        for (int j=0;j<rs.ChildNodes.Count;j++) {
                            XmlNode rule=rs.ChildNodes.Item (j);
                            Rule r=new Rule (rule.Attributes["from"].Value,rule.Attributes["to"].Value);
                            cr2.Add (r);
                            // Each two-argument Derv rule also yields an integration rule. From
                            // "Derv(Sin(x),x)" to "Cos(x)", the pattern becomes Integ(Cos(x),x)
                            // with each "Derv(" in the text rewritten to "$Derv(", and the action
                            // becomes Sin(x).
                            if (r.pattern.valor.token.ToUpper ()=="DERV" && r.pattern.valor.hijos.Length==2) {
                                Rule r2=new Rule ();
                                Pattern p2=new Pattern ();
                                p2.expresion="Integ("+rule.Attributes["to"].Value+","+r.pattern.valor.hijos[1].token+")";
                                p2.expresion=p2.expresion.Replace ("Derv(","$Derv(");
                                Parser.Parser parser=new  Parser.Parser ();
                                parser.validarIdentificadores = false;
                                p2.valor=parser.parse (p2.expresion);
                                r2.pattern=p2;
                                // The integral of the derivative is the function derived.
                                r2.action=new Action (Parser.ValorStack.AsString (r.pattern.valor.hijos[0]));
                                // The generated rules go into the BASIC set, which is looked up
                                // when the first one is made. BASIC must therefore appear in the
                                // file before any set holding such a Derv rule.
                                if (baserules!=null) baserules.Add (r2);
                                else {
                                    baserules=(Rules)rules["BASIC"];
                                    baserules.Add (r2);
                                }
                            }
                            cr++;
                        }
                    }
                }
            }
            catch (Exception e) {
                // Any exception ends loading with a message box. Sets read before the failure stay
                // in rules, and the wait state is still ended below because the exception is
                // swallowed here.
                MessageBox.Show ("Error in rules file "+e.Message);
            }
            FormCalc.theFormCalc.TerminateWait();
            System.Windows.Forms.Cursor.Current = Cursors.Default;
            return rules;
        }

        static public Parser.ValorStack Simplify(FormCalc form,Parser.ValorStack e,string tag,ref bool aplicada) {
            // The match is case-sensitive. A root token of exactly "Derv" always uses the DERV
            // set, whatever tag was passed.
            if (e.token=="Derv") tag="DERV";
            e = Get (tag).Simpl (form,e,ref aplicada);
            return e;
        }
        static public Parser.ValorStack Simplify(FormCalc form,Parser.ValorStack e,ref bool aplicada) {
            return Simplify (form,e,"BASIC",ref aplicada);
        }
    }
    /// <summary>
    /// Phi is odd and Normal adds 0.5 to it, so Normal(0)=0.5 and Normal(x)+Normal(-x)=1.
    /// </summary>
    public class Statistic
    {
        /// <summary>
        /// The value depends only on x², so x and -x give the same non-negative result.
        /// </summary>
        public static double __Phi(double x) {
            double a=Math.Exp(-(x*x)/2);
            double b=Math.Exp(-(x*x)-(2-Math.Sqrt (2)));
            double c=Math.Exp(-(x*x));
            return 0.5*Math.Sqrt(1-(1.0/30)*(7*a+16*b+(7+Math.PI/4*x*x)*c));
        }
        /// <summary>
        /// A truncated series in odd powers up to x⁹ times a fixed factor, so PhiMin(0)=0.
        /// </summary>
        public static double PhiMin(double x) {
            return 0.3989422804014328*(x-Math.Pow (x,3)/6+Math.Pow (x,5)/40-Math.Pow (x,7)/336+Math.Pow (x,9)/3456);
        }
        /// <summary>
        /// As x grows, the exponential drives the value towards 0.5. The divisor equals
        /// Complex.raiz2pi, and Phi only calls this for x&gt;5, so x is never 0 here.
        /// </summary>
        public static double PhiMax(double x) {
            return 0.5-(Math.Exp(-(x*x)/2))/2.506628274631*(Math.Pow (x,-1)-Math.Pow (x,-3)+3*Math.Pow (x,-5)-15*Math.Pow (x,-7)+105*Math.Pow (x,-9));
        }
        /// <summary>
        /// A continued fraction alternating x and 2x terms, with numerators 1, 2, 3 and so on. With
        /// max=1 and x=1 it is 1 + 1/(2·1) = 1.5. Recursion stops once i passes max, so a max of
        /// 100 means 101 nested calls.
        /// </summary>
        public static double Fraccion(double x,int i,int max) {
            return (i%2==1 ? 1.0:2.0)*x+(i>max ? 0.0 : i/Fraccion (x,i+1,max));
        }
        /// <summary>
        /// Subtracts exp(-x²)/2 divided by the 100-level fraction from √π/2.
        /// </summary>
        public static double Integral(double x) {
            return (Math.Sqrt (Math.PI))/2 - (Math.Exp (-(x*x)))/2/Fraccion(x,1,100);
        }
        /// <summary>
        /// Rescales x by 1/√2 and multiplies by 1/√π, so the result is on the same scale as PhiMin
        /// and PhiMax.
        /// </summary>
        public static double PhiMed(double x) {
            return 1/Math.Sqrt (Math.PI)*Integral (x/Math.Sqrt (2));
        }
        public static double Phi(double x) {
            if (x<0) return -Phi (-x);
            // Below 0.8 the series is used, above 5 the tail form, and the continued fraction in
            // between, where each is good to 1e-6.
            if (x<0.8) return PhiMin (x);
            if (x>5) return PhiMax (x);
            return PhiMed (x);
        }
        /// <summary>
        /// Erf(0)=0 because Phi is odd.
        /// </summary>
        public static double Erf(double x) {
            return 2*Phi(Math.Sqrt (2)*x);
        }
        public static double Erfc(double x) {
            return 1-Erf (x);
        }
        public static double Normal(double x) {
            return 0.5 + Phi (x);
        }
        /// <summary>
        /// Standardizes before evaluating: media 10, tipica 2 and x 14 give Normal(2). With tipica
        /// 0 and x above media the argument is +∞, PhiMax returns 0.5, and the result is 1.
        /// </summary>
        public static double Normal(double media,double tipica,double x) {
            return Normal ((x-media)/tipica);
        }
    }
    /// <summary>
    /// A complex stack entry with real part x and imaginary part y.
    /// </summary>
    public class Complex : EntradaStack
    {
        public const double raiz2pi=2.506628274631;
        public double x,y;
        public static Complex E=new Complex(Math.E,0);
        /// <summary>
        /// i is (0,-1). The sin and cos formulas below are written so that this sign cancels.
        /// </summary>
        public static Complex i=new Complex(0,-1);
        /// <summary>
        /// Used by Gamma. The first value is the constant term, and the next six are divided by z+1
        /// through z+6.
        /// </summary>
        public static double[] factoresP={1.000000000190015,76.18009172947146, -86.50532032941678,24.01409824083091,-1.231739572450155, 0.001208650973866179, -0.000005395239384953};

        public Complex(double _x,double _y) {
            x=_x;y=_y;
        }

        public Complex() {
            x=y=0;
        }
        public Complex(EntradaStack s) {
            Complex c=s.ToComplex ();
            x=c.x;
            y=c.y;
        }
        public override string ToString() {
            return "("+FormCalc.ReducedNumber (x)+","+FormCalc.ReducedNumber (y)+")";
        }
        /// <summary>
        /// The comparison is exact, so a tiny residue such as 1.2e-16 still counts as complex.
        /// </summary>
        public override bool IsReal() {
            return y==0;
        }
        public override bool IsIgual(EntradaStack s) {
            return x==s.Re () && y==s.Im ();
        }
        /// <summary>
        /// Its output holds the same x and y attributes that BuildFromXML reads back.
        /// </summary>
        public override string ToStringRecoverable() {
            return String.Format ("<Complex x='{0}' y='{1}'/>",x,y);
        }
        public override bool BuildFromXML(XmlNode node) {
            x=double.Parse (node.Attributes["x"].Value);
            y=double.Parse (node.Attributes["y"].Value);
            return true;
        }
        /// <summary>
        /// A nonzero imaginary part is reported as an invalid parameter, and 0 is returned in its
        /// place.
        /// </summary>
        public override double ToDouble() {
            if (y!=0) {
                FormCalc.Error (ErrorCalc.ErrorCalcInvalidParameter);
                return 0;
            }
            else return x;
        
        }
        /// <summary>
        /// Builds the series sum, multiplies by raiz2pi, divides by z, multiplies by
        /// (z+5.5)^(z+0.5) and by exp(-(z+5.5)), and casts each operator result back to Complex.
        /// </summary>
        public override EntradaStack Gamma()
        {
            Complex res=new Complex(factoresP[0],0);
            int i;
            for (i=1;i<=6;i++) {
                res = (Complex)(res + (new Complex(factoresP[i],0))/(this + new Complex(i,0)));
            }
            res = (Complex)(res * new Complex(raiz2pi,0));
            res = (Complex)(res / this);
            Complex c = ((this + new Complex(5.5,0))^(this + new Complex (0.5,0))).ToComplex ();
            res = (Complex)(res * c);
            Complex e=((this+new Complex(5.5,0))*new Complex (-1,0)).Exp ().ToComplex ();
            res = (Complex)(res * e);
            // An exactly zero imaginary part collapses the result to an EntradaDouble.
            if (res.IsReal ()) {
                return new EntradaDouble (res.ToDouble ());
            }
            return res;
        }
        public override EntradaStack Neg()
        {
            return new Complex(-x,-y);
        }
        /// <summary>
        /// Computes e^x·(cos y, sin y) directly. For (0,π) this gives (-1, about 1.2e-16).
        /// </summary>
        public override EntradaStack Exp()
        {
            return new Complex(Math.Cos(y)*Math.Exp (x),Math.Sin(y)*Math.Exp (x));
        }
        /// <summary>
        /// Pushes the real part and then the imaginary part, so the imaginary part ends on top.
        /// </summary>
        public override void Expand(FormCalc form)
        {
            form.pushStack (x);
            form.pushStack (y);
        }
        public override Complex ToComplex() {
            return this;
        }
        public override EntradaStack Abs() {
            return new EntradaDouble (Math.Sqrt (x*x+y*y));
        }
        public override EntradaStack Arg() {
            return new EntradaDouble (Math.Atan2 (y, x));
        }

        /// <summary>
        /// Raises c1 to c2 in polar form, with modulus m^(c/2)·e^(-dφ) and angle cφ + (d/2)·ln m.
        /// For c1=(0,1) and c2=(2,0), φ=π/2 and m=1, giving r=1 and fi=π, so the result is (-1,
        /// about 1.2e-16).
        /// </summary>
        public static Complex Power (Complex c1,Complex c2) {
            double phi=c1.Arg ().ToDouble ();
            double a=c1.x;
            double b=c1.y;
            double c=c2.x;
            double d=c2.y;
            double m=a*a+b*b;
            double r=Math.Pow (m,c*0.5)*Math.Exp (-d*phi);
            double fi=c*phi+d*.5*Math.Log (m);
            double cosfi=r*Math.Cos (fi);
            double senfi=r*Math.Sin (fi);
            return new Complex (cosfi,senfi);
        }
        /// <summary>
        /// Goes through E^c and Power, which is a different route from the instance Exp above.
        /// </summary>
        public static Complex Exp (Complex c) {
            return E.Op ("^",c).ToComplex ();
        }
        public override bool  EvalMethod (string op,FormCalc form)
        {
			switch (op.ToLower ()) { // Metodos
            // Each case pops one entry and pushes a result computed from this object rather than
            // from the popped value.
            case "exp":
                form.popStack ();
                form.pushStack (Exp ());
                return true;
            case "sin": {
                form.popStack();
                // With i=(0,-1) this is (e^(-iz) − e^(iz))/(−2i), which equals the usual sine.
                // Both sides flip sign, so the result is unchanged.
                Complex z=((Exp ((i*ToComplex()).ToComplex ()) - Exp ((i*ToComplex().Neg ()).ToComplex ())) / (i*new Complex(2,0)).ToComplex ()).ToComplex ();
                form.pushStack (z);
                return true;
            }
            case "cos": {
                form.popStack();
                Complex z=((Exp ((i*ToComplex()).ToComplex ()) + Exp ((i*ToComplex().Neg ()).ToComplex ())) / new Complex(2,0).ToComplex ()).ToComplex ();
                form.pushStack (z);
                return true;
            }
            case "tan": {
                // Dup leaves two copies. sin replaces one copy and its result is popped, then cos
                // replaces the other, so the net effect is one entry in and one entry out.
                Funciones.Dup (form);
                EvalMethod ("sin",form);
                Complex a=form.popStack().ToComplex ();
                EvalMethod ("cos",form);
                Complex c=form.popStack().ToComplex ();
                EntradaStack t=(a/c);
                form.pushStack (t);
                return true;
            }
            }
            return base.EvalMethod (op,form);

        }
        /// <summary>
        /// The operand is converted to Complex. An operator other than the five listed returns
        /// null.
        /// </summary>
        public override EntradaStack Op(string op,EntradaStack param) {
			switch (op) { // Operators
			
			case "+":
			{
				Complex c2=param.ToComplex ();
				return new Complex(x+c2.x,y+c2.y);
			}
			case "-":
			{
				Complex c2=param.ToComplex ();
				return new Complex(x-c2.x,y-c2.y);
			}
			case "*":
			{
				Complex c2=param.ToComplex ();
				return new Complex(x*c2.x-y*c2.y,x*c2.y+y*c2.x);
			}
			case "/":
			{
				// For (1,2)/(3,4), m=25, giving (11/25, 2/25) = (0.44, 0.08). A zero divisor
				// yields IEEE infinities or NaN.
				Complex c2=param.ToComplex ();
				double m=(c2.x*c2.x+c2.y*c2.y);
				return new Complex((x*c2.x+y*c2.y)/m, (y*c2.x- x* c2.y) / m);
			}
			case "^":
			{
				Complex c2=param.ToComplex ();
				return Power (this,c2);
			}
			}
            return null;
        }
    }
    /// <summary>
    /// A three-axis view box kept as min/max pairs and carried on the calculator stack.
    /// </summary>
    public class ViewCoords: EntradaStack {
        public double minx,maxx,miny,maxy,minz,maxz;
        /// <summary>
        /// The default box is x in [-10,10] and y, z in [-2,2].
        /// </summary>
        public ViewCoords() {
            minx=-10;
            maxx=10;
            miny=-2;
            maxy=2;
            minz=-2;
            maxz=2;
        }
        public override bool BuildFromXML (XmlNode node) {
            minx=double.Parse (node.Attributes["minx"].Value);
            miny=double.Parse (node.Attributes["miny"].Value);
            minz=double.Parse (node.Attributes["minz"].Value);
            maxx=double.Parse (node.Attributes["maxx"].Value);
            maxy=double.Parse (node.Attributes["maxy"].Value);
            maxz=double.Parse (node.Attributes["maxz"].Value);
            return true;
        }
        public double Width {
            get {
                return maxx-minx;
            }
        }
        public double Height {
            get {
                return maxy-miny;
            }
        }
        public override string ToString() {
            return string.Format ("<View: ({0},{1})-({2},{3})-({4},{5})>",minx,maxx,miny,maxy,minz,maxz);
        }
        public override string ToStringRecoverable() {
            return string.Format ("<ViewCoords minx='{0}' miny='{1}' maxx='{2}' maxy='{3}' minz='{4}' maxz='{5}'/>",minx,miny,maxx,maxy,minz,maxz);
        }
        // Methods and properties
        public static string[] metodos={
                                           "X*","Y*","Z*","MINX","MAXX","MINY","MAXY","MINZ","MAXZ",
                                           "SETMINX","SETMAXX","SETMINY","SETMAXY","SETMINZ","SETMAXZ","ZOOMBOX"
                                       };
        /// <summary>
        /// Registers the names in metodos as this type's function group. Dispatch goes through the
        /// af index map, not through the order of this array.
        /// </summary>
        public override void BuildGrupoFunciones (GrupoFunciones g)
        {
            g.SetFunciones (metodos);
        }

        /// <summary>
        /// Scales the x range about its centre. From [-10,10] with d=0.5, the centre is 0 and the
        /// range is 20, giving [-5,5]. A negative d swaps min and max.
        /// </summary>
        public void MulX(double d) {
            double x0=(maxx+minx)/2, r0=(maxx-minx);
            minx=x0-r0/2*d;
            maxx=x0+r0/2*d;
        }
        public void MulY(double d) {
            double y0=(maxy+miny)/2, r0=(maxy-miny);
            miny=y0-r0/2*d;
            maxy=y0+r0/2*d;
        }
        public void MulZ(double d) {
            double z0=(maxz+minz)/2, r0=(maxz-minz);
            minz=z0-r0/2*d;
            maxz=z0+r0/2*d;
        }
        /// <summary>
        /// Changes c in place and returns the same instance.
        /// </summary>
        static public ViewCoords operator *(ViewCoords c,double d) {
            c.MulX (d);
            c.MulY (d);
            c.MulZ (d);
            return c;
        }
        /// <summary>
        /// Maps each upper-cased method name to its case number. It is built once and then shared
        /// by all instances.
        /// </summary>
        static Hashtable af=null;
        public override bool EvalMethod(string op,FormCalc form)
        {
            if (af==null) {
                Hashtable h=new Hashtable (32,0.5f);
                h.Add ("X*",0);
                h.Add ("Y*",1);
                h.Add ("Z*",2);
                h.Add ("MINX",3);
                h.Add ("MINY",4);
                h.Add ("MINZ",5);
                h.Add ("MAXX",6);
                h.Add ("MAXY",7);
                h.Add ("MAXZ",8);
                h.Add ("SETMINX",9);
                h.Add ("SETMINY",10);
                h.Add ("SETMINZ",11);
                h.Add ("SETMAXX",12);
                h.Add ("SETMAXY",13);
                h.Add ("SETMAXZ",14);
                h.Add ("ZOOMBOX",15);
                af=h;
            }
            // The lookup ignores case. A null or unknown name returns false so that the caller can
            // try other handlers.
            object idx = op != null ? af[op.ToUpper ()] : null;
            if (idx == null) return false;
            switch ((int)idx) { // Metodos
            // Pops the top entry, then takes the scale factor from the entry beneath it.
            case 0:
                form.popStack();
                MulX (form.popStack().ToDouble ());
                return true;
            case 1:
                form.popStack();
                MulY (form.popStack().ToDouble ());
                return true;
            case 2:
                form.popStack();
                MulZ (form.popStack().ToDouble ());
                return true;
            // The getters push the value without popping anything.
            case 3:
                form.pushStack (new EntradaDouble(minx));
                return true;
            case 4:
                form.pushStack (new EntradaDouble(miny));
                return true;
            case 5:
                form.pushStack (new EntradaDouble(minz));
                return true;
            case 6:
                form.pushStack (new EntradaDouble(maxx));
                return true;
            case 7:
                form.pushStack (new EntradaDouble(maxy));
                return true;
            case 8:
                form.pushStack (new EntradaDouble(maxz));
                return true;
            // The setters pop the top entry, then store the next entry as the new bound without
            // checking it against the opposite bound.
            case 9:
                form.popStack(); minx=form.popStack().ToDouble();
                return true;
            case 10:
                form.popStack(); miny=form.popStack().ToDouble();
                return true;
            case 11:
                form.popStack(); minz=form.popStack().ToDouble();
                return true;
            case 12:
                form.popStack(); maxx=form.popStack().ToDouble();
                return true;
            case 13:
                form.popStack(); maxy=form.popStack().ToDouble();
                return true;
            case 14:
                form.popStack(); maxz=form.popStack().ToDouble();
                return true;
            // Takes two corners as complex numbers, real part as x and imaginary part as y, in
            // either order; z is left unchanged. Corners (3,1) and (-1,4) give x in [-1,3] and y
            // in [1,4].
            case 15:
                form.popStack();
                {
                    Complex c2=form.popStack().ToComplex ();
                    Complex c1=form.popStack().ToComplex ();
                    minx=Math.Min (c1.x,c2.x);maxx=Math.Max (c1.x,c2.x);
                    miny=Math.Min (c1.y,c2.y);maxy=Math.Max (c1.y,c2.y);
                }
                return true;
            }
            return false;
        }
    }
}
