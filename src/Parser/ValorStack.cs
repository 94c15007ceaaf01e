/*
 * Builds, compares, rewrites, prints and draws a tree of tokens, where each node has a token, a
 * type, an optional numeric value and a child array that is null for leaves. Text comes from the
 * static AsString, which resets the shared indentation counter. It then goes through AsStringCode
 * for program blocks or AsStringExpresion for infix formulas, which adds parentheses by operator
 * priority. Drawing is a two-step protocol. GetSize resets the static cursor, width and
 * RenderContext, walks the tree through GetSizeRec and AddToken to place every token with line
 * wrapping, and returns a SizeClip holding that context. Draw then paints from that SizeClip, so
 * GetSize must run first for the same tree.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
namespace Parser
{
	public class ValorStack:Token
	{

		/// <summary>
		/// Key source for tokens whose node id is already in the render context; GetSize resets it
		/// to -1 and it is decremented before each use, so the first extra token gets key -2.
		/// </summary>
		private static int idTokenFoo=-1;
		/// <summary>
		/// Current text indentation in spaces, changed by NewLine and shared by every node during
		/// one AsString call.
		/// </summary>
		private static int indentacion=0;
		/// <summary>
		/// When true, AsStringExpresion parenthesizes every infix operand and every unary-minus
		/// operand.
		/// </summary>
		public static bool bDebugExpresions=false;
		
		static System.Drawing.Font renderFont=new Font("Nina",10,FontStyle.Regular);
		/// <summary>
		/// Wrap width in pixels; GetSize resets it to 176 unless it is given a StackView.
		/// </summary>
		static int renderWidth=176;

		/// <summary>
		/// Caps layout indentation in pixels: with SIZETAB 12, levels go 12, 24, 36, 48, and a
		/// fifth level (60) is clamped to 50.
		/// </summary>
		static int MAXTAB=50;
		public const int SIZEESPACIO=6;
		public const int ALTURALINEA=15;
		public const int SIZETAB=12;
		
		private static int renderTabulacion=0;
		private static int renderX=0;
		private static int renderY=0;

		/// <summary>
		/// Code that prints or lays out operators, complex numbers, expressions and reserved blocks
		/// indexes hijos[0] and hijos[1] directly, so those node types need their children present.
		/// </summary>
		public ValorStack[] hijos;
		private static RenderContext renderContext=new RenderContext();
		/// <summary>
		/// Parsed from token only for TokenNumero nodes; every other type gets 0.
		/// </summary>
		public double valor;
		public object hook;

		/// <summary>
		/// Each inner array is one priority level, lowest first: + is 1, - is 2, * is 3, / is 4, ^
		/// is 5; Infix reports 6 for any other token.
		/// </summary>
		public string[][] operadoresInfijos={
											new string[]{"+"},
											new string[]{"-"},
											new string[]{"*"},
											new string[]{"/"},
											new string[]{"^"}
									};
		
		static Brush blackBrush=new SolidBrush(Color.Black);
		static Brush blueBrush=new SolidBrush(Color.Blue);
		static Brush greenBrush=new SolidBrush(Color.Green);
		static Brush ltblueBrush=new SolidBrush(Color.DarkBlue);
	
	/// <summary>
	/// Only tipo and token are taken from tok; ComputeValor must run after them because it reads
	/// both.
	/// </summary>
	public ValorStack(Token tok,ValorStack[] h)
	{
		this.tipo=tok.tipo;
		this.token=tok.token;
		this.hijos=h;
		ComputeValor();
	}

	private void ComputeValor()
	{
		if (tipo==TokenTipo.TokenNumero)
		{
			// Uses the calculator's number format, so a numeric token that does not fit it makes
			// double.Parse throw.
			valor=double.Parse(token,SmartSciCalc.FormCalc.nfi);
		}
		else
			valor=0;
	}

	public ValorStack(string s,TokenTipo t, params ValorStack[] h)
	{
		tipo=t;
		token=s;
		ComputeValor();
		hijos=h;
	}

	public ValorStack(string s,TokenTipo t)
	{
		tipo=t;
		token=s;
		ComputeValor();
		hijos=null;
	}

	public ValorStack(double n)
	{
		tipo=TokenTipo.TokenNumero;
		valor=n;
		// Formats with the same number format that ComputeValor parses with, so the token text and
		// valor agree.
		token= n.ToString(SmartSciCalc.FormCalc.nfi);
	}
	
	public SmartSciCalc.Breakpoint BreakPoint
	{
		// Yields null when hook holds anything other than a Breakpoint; the setter overwrites
		// whatever hook held.
		get{return(hook is SmartSciCalc.Breakpoint ? (SmartSciCalc.Breakpoint)hook : null);}
		set{hook=value;}
	}

	public ValorStack()
	{
		hijos=null;
	}

	/// <summary>
	/// Deep copy of tipo, token, valor, tipoReservada and, recursively, every child, keeping null
	/// child slots null; hook is not carried over.
	/// </summary>
	public ValorStack Clone()
	{
		ValorStack valor=new ValorStack();
		valor.tipo=tipo;
		valor.token=token;
		valor.valor=this.valor;
		valor.tipoReservada=tipoReservada;
		
		if (hijos!=null)
		{
			valor.hijos=new ValorStack[hijos.Length];
			for (int i=0;i<hijos.Length;i++)
			{
				valor.hijos[i]=hijos[i]==null ? null : hijos[i].Clone();
			}
		}
		return valor;
	}

	/// <summary>
	/// Returns por if this whole node structurally matches que; otherwise it rewrites matching
	/// children in place and returns this. Callers must use the return value for the root, and por
	/// is inserted by reference, so several matches share one node.
	/// </summary>
	public ValorStack Replace(ValorStack que, ValorStack por)
	{
		if (SonIguales(que))
		{
			return por;
		}
		
		if (hijos!=null)
		{
			for (int i=0;i<hijos.Length;i++)
			{
				if (hijos[i]!=null)
					hijos[i]=hijos[i].Replace(que,por);
			}
		}
		return this;
	}


	/// <summary>
	/// Expressions and identifiers wrap this node itself; numbers and strings wrap their value or
	/// text; every other type gives null.
	/// </summary>
	public virtual SmartSciCalc.EntradaStack GetEntradaStack()
	{
		switch(tipo)
		{
		case TokenTipo.TokenExpresion:
		case TokenTipo.TokenIdentificador:
			return new SmartSciCalc.EntradaExpresion(this);

		case TokenTipo.TokenNumero:
			return new SmartSciCalc.EntradaDouble(valor);
		
		case TokenTipo.TokenString:
			return new SmartSciCalc.EntradaString(token);
		}
		
		return null;
	}
	/// <summary>
	/// Sort key: numbers weigh 0, non-identifiers 10000, and identifiers 10 plus 256 per character
	/// code plus 100000 times each child's weight; for example "x" (code 120) weighs 10+30720 =
	/// 30730.
	/// </summary>
	public double ComputePeso()
	{
		double peso=0;
		if (tipo==TokenTipo.TokenIdentificador)
		{
			peso=10;
			for (int i=0;i<token.Length;i++)
				peso+=token[i]*256;
			if (hijos!=null)
			{
				for(int i=0;i<hijos.Length;i++)
				{
					peso+=100000.0*hijos[i].ComputePeso();
				}
			}
		}
		else
			if (tipo==TokenTipo.TokenNumero)
					peso=0;
				else peso=10000.0;
		return peso;
	}

	/// <summary>
	/// True when every leaf is a number; a node with children counts as constant whatever its own
	/// type, so a function applied to 2 is constant, and an empty child array is too.
	/// </summary>
	public bool Constante()
	{
		if (hijos==null)
		{
			if (tipo!=TokenTipo.TokenNumero)
			{
				return false;
			}
		}
		else
		{
			for (int i=0;i<hijos.Length;i++)
				if (!hijos[i].Constante())
					return false;
		}

		return true;
	}

	/// <summary>
	/// Rewrites only this node, not its subtree: SQ(x), in any letter case, becomes x^2, reusing
	/// the same child node.
	/// </summary>
	public ValorStack ReplaceSQ()
	{
		if (token.ToUpper()=="SQ")
		{
			return new ValorStack("^",TokenTipo.TokenOperador, new ValorStack[]{hijos[0],new ValorStack(2.0)});
		}
		return this;
	}
	
	public ValorStack ReplaceSQRT()
	{
		if (token.ToUpper()=="SQRT")
		{
			return new ValorStack("^",TokenTipo.TokenOperador, new ValorStack[]{hijos[0],new ValorStack(0.5)});
		}
		return this;
	}

	/// <summary>
	/// For + and * it swaps the first two children when the second weighs less, so x+2 becomes 2+x
	/// (0 &lt; 30730), then recurses; the result reports only whether this node swapped.
	/// </summary>
	public bool Sort()
	{
		bool bSwitched=false;

		if (hijos==null)
			return false;

		if (token=="*" || token=="+")
		{
			if (hijos.Length>1 && hijos[1].ComputePeso()<hijos[0].ComputePeso())
			{
				ValorStack vs=(ValorStack) hijos[1];
				hijos[1]=hijos[0];
				hijos[0]=vs;
				bSwitched=true;
			}
		}
		
		for (int i=0;i<hijos.Length;i++)
			if (hijos[i]!=null)
				hijos[i].Sort();
		
		return bSwitched;
	}
	public bool SonIguales(ValorStack s)
	{
		// Tokens compare without regard to case, so identifiers differing only in case match.
		if (tipo!=s.tipo || token.ToUpper()!=s.token.ToUpper())
		{
			return false;
		}
		
		if (hijos==null && s.hijos!=null)
			return false;
		if(s.hijos==null && hijos!=null)
			return false;

		if (hijos!=null)
		{
			if (hijos.Length!=s.hijos.Length)
				return false;
			for (int i=0;i<hijos.Length;i++)
			{
				// A null child matches only a null child in the same slot.
				if ((hijos[i]==null || s.hijos[i]==null) ? hijos[i]!=s.hijos[i] : !hijos[i].SonIguales(s.hijos[i]))
					return false;
			}
		}

		return true;
	}

	public bool Contains(ValorStack variable)
	{
		if (SonIguales(variable))
			return true;
		
		if (hijos!=null)
		{
			foreach (ValorStack v in hijos)
			{
				if (v.Contains(variable))
					return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Sets prioridad to the 1-based level of token in operadoresInfijos, for example 3 for "*",
	/// and as a side effect retypes the node as an operator when found; otherwise prioridad ends at
	/// 6.
	/// </summary>
	public bool Infix(ref int prioridad)
	{
		prioridad=0;
		foreach(string[] ss in operadoresInfijos)
		{
			prioridad++;
			foreach(string op in ss)
			{
				if (op==token)
				{
					tipo=TokenTipo.TokenOperador;
					return true;
				}
			}
		}
		prioridad++;
		return false;
	}

	public static string AsString(ValorStack s)
	{
		// Starts at no indentation, and gives the enclosing block its own back after.
		int indentacionFuera=indentacion;
		indentacion=0;
		// A null tree prints as this placeholder.
		string str="¤";
		if(s!=null)
			str=s.AsString();
		indentacion=indentacionFuera;
		return str;
	}

	public string AsString()
	{
		string s;
		if (token=="»")
			s=AsStringCode();
		else
			if (this is ValorObject)
				s=GetEntradaStack().ToString();
			else
				s=AsStringExpresion();
		
		// Collapses the blank lines left when one block ends with a line break and the next starts
		// with one.
		return s.Replace("\n\n","\n");
	}
	
	public string AsStringChilds()
	{
		string s="";
		if (hijos!=null)
			foreach(ValorStack s2 in hijos)
		{
			s+=s2.AsStringCode()+" ";
		}
		return s;
	}




	/// <summary>
	/// Adjusts indentation before building the break, so +1 indents the following line and -1
	/// outdents it; a count of zero or below adds no spaces.
	/// </summary>
	string NewLine (int f)
	{
		indentacion+=f;

		return "\n" + (indentacion>0 ? new String(' ',indentacion) : "");
	}
	void CheckNewLine (Size size)
	{
		if(renderX+size.Width>renderWidth)
			RenderNewLine(0);
	}	
	/// <summary>
	/// Moves down only if something was placed since the last break, so consecutive breaks leave no
	/// empty line; tab then shifts the indentation by SIZETAB, kept between 0 and MAXTAB.
	/// </summary>
	void RenderNewLine (int tab)
	{
		if(renderX!=renderTabulacion)
			renderY+=ALTURALINEA;
		
		renderTabulacion=Math.Max(Math.Min(renderTabulacion+SIZETAB*tab,MAXTAB),0);
		renderX=renderTabulacion;
	}
	/// <summary>
	/// Measures s, wraps if it overflows renderWidth, records it at the cursor, then advances past
	/// it plus SIZEESPACIO. Only the node's first token is keyed by its id and owned by it; later
	/// ones, such as END after IF, get a negative key and no owner, which Draw paints dark blue.
	/// </summary>
	void AddToken (Graphics g,string s)
	{
		Size size=g.MeasureString(s,renderFont).ToSize();
		CheckNewLine(size);
		if (!renderContext.Contains(id))
		{
			renderContext.Add(id,new TokenRender(this, s, renderX, renderY,size));
		}else
		{
			renderContext.Add(--idTokenFoo,new TokenRender(null, s, renderX, renderY,size));
		}
		renderX+=size.Width+ValorStack.SIZEESPACIO;
	}

	void GetSizeChilds(Graphics g, object n)
	{
		if(hijos!=null)
			foreach (ValorStack v in hijos)
		{
			v.GetSizeRec(g,n);
		}

	}
	void GetSizeRec(Graphics g,object n)
	{
		switch (this.tipo)
		{
		case TokenTipo.TokenNumero:
			AddToken(g,token);
			break;
		
		case TokenTipo.TokenComplex:
			// Complex numbers and quoted expressions are measured as one token each, so they are
			// never wrapped internally.
			AddToken(g, "("+hijos[0].AsStringExpresion()+","+hijos[1].AsStringExpresion()+")");
			break;
		
		case TokenTipo.TokenExpresion:
			AddToken(g, "'"+hijos[0].AsStringExpresion()+"'");
			break;
		
		case TokenTipo.TokenOperador:
			AddToken(g,token);
			break;
		
		case TokenTipo.TokenString:
			AddToken(g,token);
			break;
		
		case TokenTipo.TokenReserved:
			if (tipoReservada==TipoReservada.ReservadaIf)
			{
				AddToken(g,"IF");
				RenderNewLine(+1);
				hijos[0].GetSizeRec(g,n);
				if (hijos.Length>1)
				{
					RenderNewLine(-1);
					AddToken(g,"ELSE");
					RenderNewLine(+1);
					hijos[1].GetSizeRec(g,n);
				}
				RenderNewLine(-1);
				AddToken(g,"END");
				RenderNewLine(0);
			}
			else
				if (tipoReservada==TipoReservada.ReservadaFor)
			{
				// A null token means a counterless LOOP; a null second child ends with NEXT,
				// otherwise STEP and its expression.
				if (token!=null)
				{
					AddToken(g, "FOR "+token);
				}
				else
				{
					AddToken(g,"LOOP");
				}
				RenderNewLine(+1);
				hijos[0].GetSizeRec(g,n);
				RenderNewLine(-1);

				if (hijos[1]==null)
				{
					AddToken(g,"NEXT");
				}
				else
				{
					AddToken(g,"STEP");
					hijos[1].GetSizeRec(g,n);
				}
				RenderNewLine(0);
			}
			else
				if (tipoReservada==TipoReservada.ReservadaTry)
			{
				AddToken(g,"TRY");
				RenderNewLine(+1);
				hijos[0].GetSizeRec(g,n);
				RenderNewLine(-1);
				AddToken(g, "CATCH "+token);
				RenderNewLine(+1);
				hijos[1].GetSizeRec(g,n);
				RenderNewLine(-1);
				AddToken(g,"END");
				RenderNewLine(0);
			}
			else
				if (tipoReservada==TipoReservada.ReservadaWhile)
			{
				RenderNewLine(0);
				// An id of 4 selects WHILE; any other id prints UNTIL, and the Do branch below
				// uses the same rule.
				AddToken(g,id==4?"WHILE":"UNTIL");
				hijos[0].GetSizeRec(g,n);
				AddToken(g,"DO");
				RenderNewLine(+1);
				hijos[1].GetSizeRec(g,n);
				RenderNewLine(-1);
				AddToken(g,"END");
				RenderNewLine(0);
			}
			else
				if (tipoReservada==TipoReservada.ReservadaDo)
			{
				RenderNewLine(0);
				AddToken(g,"DO");
				RenderNewLine(+1);
				hijos[1].GetSizeRec(g,n);
				RenderNewLine(-1);
				AddToken(g,id==4?"WHILE":"UNTIL");
				hijos[0].GetSizeRec(g,n);
				AddToken(g,"END");
				RenderNewLine(0);
			}
			else
				if (tipoReservada==TipoReservada.ReservadaAssign)
			{
				AddToken(g,token);
				RenderNewLine(0);
			}
			else
				SmartSciCalc.FormCalc.Error(SmartSciCalc.ErrorCalc.ErrorCalcInternal);
			break;

		case TokenTipo.TokenIdentificador:
			AddToken(g,token);
			break;
			
		case TokenTipo.TokenCode:
		case TokenTipo.TokenPushCodeBlock:
			AddToken(g, "«");
			GetSizeChilds(g,n);
			AddToken(g, "»");
			RenderNewLine(0);
			break;
		
		case TokenTipo.TokenCodeBlock:
			GetSizeChilds(g,n);
			break;
		
		case TokenTipo.TokenObject:
			break;
		}
	}
	
	public SmartSciCalc.SizeClip GetSize(Graphics g, object n)
	{

		renderX=0;
		renderY=0;
		renderTabulacion=0;
		
		// A fresh context per call keeps tokens from a previously laid-out tree out of this one.
		renderContext=new RenderContext();

		renderWidth=176;
		
		if (n is SmartSciCalc.StackView)
		{
			SmartSciCalc.StackView sv=(SmartSciCalc.StackView) n;
			// Subtracts both margins and 10 more pixels from the view's width.
			renderWidth=sv.Width - sv.MargenDerecho()- sv.MargenIzquierdo()-10;
		}

		idTokenFoo=-1;
		GetSizeRec(g,n);
		SmartSciCalc.SizeClip size=new SmartSciCalc.SizeClip();
		// The size is the bounding box: the largest right edge and largest bottom edge of any
		// placed token.
		foreach(int i in renderContext.Keys)
		{
			TokenRender tok=(TokenRender)renderContext[i];
			size.Width=Math.Max(size.Width,tok.pos.X+tok.size.Width);
			size.Height=Math.Max(size.Height,tok.pos.Y+tok.size.Height);
		}

		size.context=renderContext;
		
		return size;
	}

	/// <summary>
	/// Paints the tokens in the order they were added, offset by rect. A SourceView may draw a
	/// token itself by returning true, which skips default painting; nToken counts only tokens
	/// offered to it. Reserved words are blue, numbers green, other owned tokens black and
	/// ownerless ones dark blue.
	/// </summary>
	public bool Draw(Graphics g, Rectangle rect, SmartSciCalc.SizeClip size, SmartSciCalc.Alineacion a, object n, Color fondo)
	{
		using (Brush brushFondo=new SolidBrush(fondo))
			g.FillRectangle(brushFondo,rect);
		Brush brush;
		int nToken=0;
		// The tokens are those that GetSize laid out for this block, kept in size.
		RenderContext context=(RenderContext)size.context;
		foreach(int i in context.orden)
		{
				TokenRender tok=(TokenRender)context[i];
				int x=(int)(rect.Left + tok.pos.X);
				int y=(int)(rect.Top + tok.pos.Y);
				
				if (n is SmartSciCalc.SourceView)
				{
					SmartSciCalc.SourceView sw=(SmartSciCalc.SourceView)n;
					if (sw.OnRenderToken(g,tok,x,y,nToken++)) continue;
				}

				if (tok.token!=null)
				{
					switch(tok.token.tipo)
					{
					case TokenTipo.TokenReserved:
						brush=blueBrush;
						break;
					case TokenTipo.TokenNumero:
					case TokenTipo.TokenComplex:
						brush=greenBrush;
						break;
					default:
						brush=blackBrush;
						break;
					}
				}
				else
					brush=ltblueBrush;

				g.DrawString(tok.str, renderFont, brush, x, y);
		}
		return true;
	}

	/// <summary>
	/// Prints program structure with NewLine indentation, mirroring GetSizeRec's layout; an unknown
	/// reserved kind yields "*invalidflow*", and a type with no case yields an empty string.
	/// </summary>
	public string AsStringCode()
	{
		string s="";
		string s3;
		switch(tipo)
		{
		case TokenTipo.TokenNumero:
			s+=token;
			break;
		
		case TokenTipo.TokenComplex:
			s+="("+hijos[0].AsStringExpresion()+","+hijos[1].AsStringExpresion()+")";
			break;
		
		case TokenTipo.TokenExpresion:
			s+="'"+hijos[0].AsStringExpresion()+"'";
			break;
		
		case TokenTipo.TokenOperador:
			s+=token;
			break;
		
		case TokenTipo.TokenString:
			s+=token;
			break;
		
		case TokenTipo.TokenReserved:
			if (tipoReservada==TipoReservada.ReservadaIf)
			{
				s="IF" + NewLine(1);
				s+=hijos[0].AsStringCode();
				if (hijos.Length>1)
				{
					s+=NewLine(-1);
					s+="ELSE";
					s+=NewLine(1);
					s+=hijos[1].AsStringCode();
				}
				s+=NewLine(-1)+"END" + NewLine(0);
			}
			else
				if (tipoReservada==TipoReservada.ReservadaFor)
			{
				// The closing text, NEXT or STEP plus its expression, is built before the header
				// and body.
				if (hijos[1]==null)
					s3="NEXT ";
				else
					s3="STEP "+hijos[1].AsStringCode();

				if (token!=null)
				{
					s= "FOR "+token+NewLine(1);
				}
				else
				{
					s="LOOP"+NewLine(1);
				}
				s+=hijos[0].AsStringCode()+NewLine(-1);

				s+=s3+NewLine(0);

			}
			else
				if (tipoReservada==TipoReservada.ReservadaTry)
			{
				s=s+NewLine(0)+"TRY"+NewLine(+1)+hijos[0].AsStringCode()+NewLine(-1)+"CATCH "+token+NewLine(+1)+hijos[1].AsStringCode()+NewLine(-1)+"END"+NewLine(0);
			}
			else
				if (tipoReservada==TipoReservada.ReservadaWhile)
			{
				s=NewLine(0)+(id==4?"WHILE ":"UNTIL ")+hijos[0].AsStringCode()+"DO"+NewLine(+1)+hijos[1].AsStringCode()+NewLine(-1)+"END"+NewLine(0);
			}
			else
				if (tipoReservada==TipoReservada.ReservadaDo)
			{
				s=NewLine(0)+"DO"+NewLine(+1)+hijos[1].AsStringCode()+NewLine(-1)+(id==4?"WHILE ":"UNTIL ")+hijos[0].AsStringCode()+"END"+NewLine(0);
			}
			else
				if (tipoReservada==TipoReservada.ReservadaAssign)
			{
				s=token+NewLine(0);
			}
			else
				s="*invalidflow*";
			break;
			
		case TokenTipo.TokenIdentificador:
			s+=token;
			break;
			
		case TokenTipo.TokenCode:
		case TokenTipo.TokenPushCodeBlock:
			s="« "+AsStringChilds()+"»"+NewLine(0);
			break;

		case TokenTipo.TokenCodeBlock:
			s+=AsStringChilds();
			break;
		}
		return s;
	}

	/// <summary>
	/// Prints a formula, adding parentheses from the priorities Infix reports for this node and
	/// each child.
	/// </summary>
	public string AsStringExpresion()
	{
		int prioridad=0;
		int prioridadw=0;

		string[] args=new string[2];
		
		if (Infix(ref prioridad))
		{
			for (int cont=0;cont<hijos.Length;cont++)
			{
				hijos[cont].Infix(ref prioridadw);
				// A child is parenthesized when its priority is lower, or equal but the child is
				// neither + nor *. For example, in (a+b)*c the + (1) is below * (3), so it keeps
				// its parentheses; in a-(b-c) both are 2 and the child is "-", so it keeps them
				// too; a+(b+c) prints as a+b+c.
				if (bDebugExpresions || prioridad>prioridadw || (prioridad==prioridadw && (hijos[cont].token != "+" && hijos[cont].token != "*")))
				{
					args[cont]="("+AsString(hijos[cont])+")";
				}
				else
				{
					args[cont]=AsString(hijos[cont]);
				}
			}
			if (hijos.Length==2)
			{
				return(args[0]+token+args[1]);
			}
			else
				if (hijos.Length==1)
			{
				return(token+args[0]);
			}
			else
				if (hijos.Length==0)
			{
				return(token);
			}
			else
			{
				SmartSciCalc.FormCalc.Error(SmartSciCalc.ErrorCalc.ErrorCalcSyntaxError);
			}
		}
		else
		{
			if (tipo==TokenTipo.TokenIdentificador)
			{
				// An identifier with children prints as a call, such as f(a,b).
				if (hijos!=null && hijos.Length>0)
				{
					string s="";
					for (int cont=0;cont<hijos.Length;cont++)
					{
						s+=AsString(hijos[cont]);
						if (cont<hijos.Length-1)
							s+=",";
					}
					return token+"("+s+")";
				}
				else
				{
					return token;
				}
			}
			else
				if (tipo==TokenTipo.TokenOperador && hijos.Length == 1)
				{
					if (bDebugExpresions)
						return "-("+AsString(hijos[0])+")";
					return "-"+AsString(hijos[0]);
				}
				else
					if (tipo==TokenTipo.TokenComplex)
				{
					return "("+AsString(hijos[0])+","+AsString(hijos[1])+")";
				}
				else
					if (tipo==TokenTipo.TokenNumero)
				{
					return token;
				}
				else
					if (tipo==TokenTipo.TokenOperador)
				{
					if (hijos.Length == 1)
						return token+AsString(hijos[0]);
					else if(hijos.Length==2)
						return AsString(hijos[0])+token+AsString(hijos[1]);
					else
						return token;
				}
		}
		// Reached for types no branch handles, and after the syntax error for an infix node with
		// more than two children.
		return "(*error*)";
	}
	}
}
