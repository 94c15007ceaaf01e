/*
 * A recursive-descent parser that turns a string into a ValorStack tree. parse makes a fresh Lexer
 * in expression mode and tokenizes the input. GetValorStack then picks a branch by the first
 * token: a "«" code block, a quoted expression, a "[" matrix or vector, a "{" list or plain
 * arithmetic. Arithmetic descends Expresion, Termino, FactorExp and Factor, while code goes
 * through Code, ListaOrdenes and Orden, one command at a time. Every routine shares the token list
 * and the cursor idxToken, and ParseComplex rewinds that cursor when its guess fails.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using SmartSciCalc;

namespace Parser
{
	class Parser
	{
		public Lexer lexer = null;

		public ArrayList tokens = null;
		
		/// <summary>
		/// Index of the next unread token. LastToken reads idxToken-1, so it needs at least one
		/// earlier GetNextToken.
		/// </summary>
		public int idxToken = 0;

		public string source;

		public bool validarIdentificadores=false;

		/// <summary>
		/// These two flags settle which of "do ... until/while ... end" and "while/until ... do ...
		/// end" a keyword belongs to; Orden reads and sets them.
		/// </summary>
		public bool inWhileUntil = false;
		public bool inDoWhile = false;

		/// <summary>
		/// Past the end of the list it reports "End of line" through SyntaxError.
		/// </summary>
		public Token GetNextToken()
		{
			if (idxToken >= tokens.Count)
				SyntaxError("End of line");

			return (Token) tokens[idxToken ++];
		}

		public Token LastToken()
		{
			return (Token) tokens[idxToken-1];
		}

		/// <summary>
		/// Peeks without consuming. Past the end it returns a new TokenNull token rather than null,
		/// so callers can test it directly.
		/// </summary>
		public Token LookAhead()
		{
			if(idxToken < tokens.Count)
				return (Token) tokens[idxToken];
			return new Token(TokenTipo.TokenNull, null);
		}

		public void SyntaxError(string s)
		{
			FormCalc.Error(ErrorCalc.ErrorCalcSyntaxError, this, s);
		}

		public void SyntaxError()
		{
			SyntaxError("");
		}

		/// <summary>
		/// The choice uses only LookAhead; the chosen routine consumes its own opening token,
		/// except for the quote, which is consumed here.
		/// </summary>
		public ValorStack GetValorStack()
		{
			ValorStack p = null;
			
			if (LookAhead().token == "«")
				p = Code();
			else if (LookAhead().token == "'")
			{
				GetNextToken();
				p = Expresion();
				Token t = GetNextToken();
				if (!t.IsOperador("'"))
					SyntaxError("Expected '");
			}
			else if (LookAhead().token == "[")
				p = ParseMatrixVector();
			else if (LookAhead().token == "{")
				p = ParseList();
			else
				p = Expresion();

			return p;
		}	

		public static ValorStack parseString(string expresion)
		{
			Parser p = new Parser();
			return p.parse(expresion);
		}

		/// <summary>
		/// Resets the lexer and cursor on each call, so one Parser can parse several strings. Empty
		/// or all-whitespace input gives null.
		/// </summary>
		public ValorStack parse(string expresion)
		{
			lexer = new Lexer();
			idxToken = 0;

			// Expression mode keeps "-" separate, so "2-3" lexes as 2, -, 3 and is parsed as a
			// subtraction, instead of as 2 followed by -3.
			lexer.bExpressionMode = true;
			tokens = lexer.Tokenize(expresion);
			source = expresion;
			if (tokens.Count == 0)
				return null;

			ValorStack p = GetValorStack();

			// After the top-level value only a terminal may follow; for example "1 2" fails with
			// "Unexpected 2".
			if (!LookAhead().IsTerminal())
				SyntaxError("Unexpected " + GetNextToken().token);
			return p;

		}

		/// <summary>
		/// Returns null at end of input or when the next token cannot start a factor, leaving the
		/// error decision to the caller.
		/// </summary>
		public ValorStack Factor()
		{
			Token t = LookAhead();
			if (t.IsTerminal())
				return null;

			// Unary minus reuses its token as an operator node with a single child, so "-x"
			// becomes a one-child "-" node; "-2" becomes the number -2.
			if (t.IsOperador("-"))
			{
				GetNextToken();
				ValorStack p = Factor();
				if (p != null && p.tipo == TokenTipo.TokenNumero)
					return new ValorStack(-p.valor);
				t.tipo = TokenTipo.TokenOperador;
				t.token = "-";
					
				return new ValorStack(t, new ValorStack[] {p});
			}

			// "(" is first tried as a complex literal "(a,b)". When there is no comma,
			// ParseComplex restores the cursor and the text is read as a parenthesised expression.
			if (t.IsOperador("("))
			{
				ValorStack c =ParseComplex();

				if (c != null)
					return c;
				GetNextToken();
				ValorStack p = Expresion();
				if (!GetNextToken().IsOperador(")"))
					SyntaxError ("Expected )");
				return p;
			}

			// A name with "(" becomes a call node whose children are the arguments. "f()" gives a
			// zero-length child array, while a plain "f" has null children.
			if (t.IsIdentifier())
			{
				ValorStack[] v=null;
				GetNextToken();
				Token t2 = LookAhead();
				if (t2.IsOperador("("))
				{
					ArrayList array = new ArrayList();
					GetNextToken();
					while (true)
					{
						ValorStack p = Expresion();
						if (p == null)
							break;
						array.Add(p);
						if (!LookAhead().IsOperador(","))
							break;
						GetNextToken();
					}
					if (!GetNextToken().IsOperador(")"))
						SyntaxError("Expected )");

					v = new ValorStack[array.Count];
					for (int i = 0; i < array.Count; i ++)
						v[i] = (ValorStack)array[i];
				}
				return new ValorStack(t, v);
			}
			else if (t.IsNumber())
			{
				t = GetNextToken();
				return new ValorStack(t,null);
			}

			return null;
		}


		/// <summary>
		/// The right side recurses into FactorExp, so powers group to the right: 2^3^2 builds
		/// 2^(3^2).
		/// </summary>
		public ValorStack FactorExp()
		{
			ValorStack p = Factor();

			Token t = LookAhead();
			if (t.IsTerminal())
				return p;

			if (t.IsOperador("^"))
			{
				GetNextToken();
				ValorStack p2 = FactorExp();

				if (p2 != null)
					return new ValorStack(t, new ValorStack[] {p, p2});
				SyntaxError("Expected exponent");
			}
			return p;
		}

		/// <summary>
		/// * and / group to the left: a/b*c builds (a/b)*c.
		/// </summary>
		public ValorStack Termino()
		{
			ValorStack p = FactorExp();

			Token t = LookAhead();
			while (t.IsOperador("*") || t.IsOperador("/"))
			{
				GetNextToken();
				ValorStack p2 = FactorExp();
				if (p2 == null)
					SyntaxError("Expected factor");
				p = new ValorStack(t, new ValorStack[] {p, p2});
				t = LookAhead();
			}
			return p;
		}


		/// <summary>
		/// + and - also group to the left: a-b+c builds (a-b)+c.
		/// </summary>
		public ValorStack Expresion()
		{
			ValorStack p = Termino();
			if (p == null)
				return null;
			Token t = LookAhead();

			while (t.IsOperador("+") || t.IsOperador("-"))
			{
				GetNextToken();
				ValorStack p2 = Termino();
				if (p2 == null)
					SyntaxError("Expected Term");
				p = new ValorStack(t, new ValorStack[] {p, p2});
				t = LookAhead();
			}
			return p;
		}


		/// <summary>
		/// Consumes "next" or "step". After "step" one command is parsed as the step part; after
		/// "next" the result is null.
		/// </summary>
		public ValorStack ClausulaStep()
		{
			Token t2 = GetNextToken();
			if (!t2.IsReserved(TipoReservada.ReservadaNext))
				if (!t2.IsReserved(TipoReservada.ReservadaStep))
					SyntaxError("Expected step/next");
			
			if (t2.IsReserved(TipoReservada.ReservadaStep))
				return Orden();
			return null;
		}

		/// <summary>
		/// Reads comma-separated values through GetValorStack, so elements may themselves be
		/// matrices, lists or code. It stops at the first value not followed by a comma, and "{}"
		/// gives an empty list.
		/// </summary>
		private ArrayList ListaExpresiones()
		{
			ValorStack p;
			ArrayList l1 = new ArrayList();
			do
			{
				p = GetValorStack();
				if (p != null)
					l1.Add(p);
				if (!LookAhead().IsOperador(","))
					break;
				GetNextToken();
			}
			while (p != null);
			return l1;
		}


		/// <summary>
		/// Entered with the cursor on "(". Both parts are read with Termino, so "(2*3,4)" is
		/// complex, but "(1+2,3)" rewinds at "+" and goes down the parenthesis path.
		/// </summary>
		private ValorObject ParseComplex()
		{
			int i = idxToken;
			GetNextToken();

			ValorStack p1 = Termino();
			// This consumes the tested token; rewinding to i puts the cursor back on "(".
			if (GetNextToken().token != ",")
			{
				idxToken = i;
				return null;
			}
			ValorStack p2 = Termino();
			if (p2 == null)
				SyntaxError("Expected Term");
			
			if (GetNextToken().token != ")")
				SyntaxError("Expected )");

			SmartSciCalc.Complex c = new Complex(p1.valor,p2.valor);
			return new ValorObject(c);
		}

		/// <summary>
		/// Entered after the outer "[" is consumed. Rows follow one another without commas, so
		/// "[[1,2][3,4]]" gives a 2x2 matrix; a comma after a row ends the loop and then fails
		/// "Expected ]".
		/// </summary>
		private ValorObject ParseMatrix()
		{
			ArrayList l2 = new ArrayList();

			do
			{
				// Parse una fila
				if (!GetNextToken().IsOperador("["))
					SyntaxError("Expected [");
				
				ArrayList l1 = ListaExpresiones();

				l2.Add(l1);
				if (!GetNextToken().IsOperador("]"))
					SyntaxError("Expected ]");
			}
			while (LookAhead().IsOperador("["));

			if (!GetNextToken().IsOperador("]"))
				SyntaxError("Expected ]");

			int filas=l2.Count;
			// The first row fixes the column count, and every other row must match it or "Invalid
			// dim" is reported.
			int columnas=((ArrayList)l2[0]).Count;
			Matrix m = new Matrix(filas,columnas);

			for (int i=0; i < filas; i ++)
			{
				ArrayList l3 = (ArrayList)l2[i];
				if (l3.Count != columnas)
					SyntaxError("Invalid dim");
				for (int j=0; j < columnas; j ++)
					m.Set(i,j,((ValorStack)l3[j]).GetEntradaStack());
			}

			return new ValorObject(m);
		}

		/// <summary>
		/// The opening "[" has already been consumed by ParseMatrixVector, so only the elements and
		/// the closing "]" are read here.
		/// </summary>
		public ValorObject ParseVector()
		{
			ArrayList l1 = new ArrayList();
			
			l1 = ListaExpresiones();
			if (!GetNextToken().IsOperador("]"))
				SyntaxError("Expected ]");

			SmartSciCalc.Vector v = new SmartSciCalc.Vector(l1.Count);
			for (int i=0; i < l1.Count; i ++)
				v.Set(i,((ValorStack)l1[i]).GetEntradaStack());

			return new ValorObject(v);
		}

		public ValorObject ParseMatrixVector()
		{
			if (!GetNextToken().IsOperador("["))
				SyntaxError("Expected [");
			// One token after "[" decides: a second "[" means rows of a matrix.
			if (LookAhead().IsOperador("[")) // Matriz
				return ParseMatrix();
			else
				return ParseVector();
		}

		public ValorObject ParseList()
		{
			if (!GetNextToken().IsOperador("{"))
				SyntaxError("Expected {");
			ArrayList l = ListaExpresiones();
			if (!GetNextToken().IsOperador("}"))
				SyntaxError("Expected }");

			SmartSciCalc.EntradaArray ea = new EntradaArray();
			for (int i = 0; i < l.Count; i ++)
			{
				ValorStack val = (ValorStack)l[i];
				ea.Add(val.GetEntradaStack());
			}

			return new ValorObject(ea);
		}
		

		/// <summary>
		/// Reads one command, or returns null without consuming anything at end of input, at "»",
		/// or at a reserved word no branch takes (else, end, until, catch, next, step). That null
		/// is what ends a ListaOrdenes body.
		/// </summary>
		public ValorStack Orden()
		{
			ValorStack p = null;
			Token t = LookAhead();
			if (t.IsTerminal())
				return null;
			
			switch(t.tipo)
			{
				case TokenTipo.TokenIdentificador: 
					p = new ValorStack(GetNextToken(), null);
					break;
				case TokenTipo.TokenNumero:
					p = new ValorStack(GetNextToken(), null);
					break;
				case TokenTipo.TokenString:
					p = new ValorStack(GetNextToken(), null);
					break;
				case TokenTipo.TokenOperador:
					// A quoted expression inside code becomes a TokenExpresion node whose only
					// child is the expression.
					if (t.token == "'")
					{
						GetNextToken();
						ValorStack p2 = Expresion();
						if (GetNextToken().token != "'")
							SyntaxError("Expected '");

						p = new ValorStack();
						p.token = "'";
						p.tipo = TokenTipo.TokenExpresion;
						p.tipoReservada = TipoReservada.ReservadaExpresion;
						p.hijos = new ValorStack[] {p2};
					}
					else if (t.token == "«")
					{
						// A nested block is marked TokenPushCodeBlock instead of the TokenCode
						// that Code sets.
						p=Code();
						p.tipo = TokenTipo.TokenPushCodeBlock;
					}
					else if (t.token == "»")
						return null;
					else
						p = new ValorStack(GetNextToken(), null);
					break;
				case TokenTipo.TokenReserved:
				{
					// "for i ... next" or "for i ... step ...": the loop name goes in token, and
					// the children are {body, step part or null}.
					if (t.tipoReservada == TipoReservada.ReservadaFor)
					{
						ValorStack p2 = null;
						GetNextToken();
						Token t2 = GetNextToken();
						if (t2.tipo != TokenTipo.TokenIdentificador)
							SyntaxError("Expected identifier");

						ValorStack p3 = ListaOrdenes();
						
						p2 = ClausulaStep();
						p = new ValorStack();
						p.token = t2.token;
						p.tipoReservada = TipoReservada.ReservadaFor;
						p.tipo = TokenTipo.TokenReserved;
						p.hijos = new ValorStack[] {p3, p2};
					}
					else if (t.tipoReservada == TipoReservada.ReservadaLoop)
					{
						// Built like the for node, but with a null token for the missing loop
						// name.
						GetNextToken();
						ValorStack p3 = ListaOrdenes();
						
						ValorStack p2 = ClausulaStep();
						p = new ValorStack();
						p.token = null;
						p.tipoReservada = TipoReservada.ReservadaFor;
						p.tipo = TokenTipo.TokenReserved;
						p.hijos = new ValorStack[] {p3, p2};
					}
					else if (t.tipoReservada == TipoReservada.ReservadaIf)
					{
						// "if ... else ... end": the children are the commands before else and, if
						// there is an else, those after it.
						ValorStack p1 = null;
						ValorStack p3 = null;
						GetNextToken();

						p1 = ListaOrdenes();
						if (LookAhead().IsReserved(TipoReservada.ReservadaElse))
						{
							GetNextToken();
							p3 = ListaOrdenes();
						}
						if (!GetNextToken().IsReserved(TipoReservada.ReservadaEnd))
							SyntaxError("Expected end");
						p = new ValorStack();
						p.token = "if";
						p.tipoReservada = TipoReservada.ReservadaIf;
						p.tipo = TokenTipo.TokenReserved;
						if (p3 != null)
							p.hijos = new ValorStack[] {p1,p3};
						else
							p.hijos = new ValorStack[] {p1};
					}
					else if (t.tipoReservada == TipoReservada.ReservadaDo && !inWhileUntil)
					{
						// While this flag is set, a nested while/until is not taken as a new loop,
						// so it can close the do body; an enclosing do gets its flag back after.
						bool inDoWhileFuera = inDoWhile;
						inDoWhile = true;
						GetNextToken();
						ValorStack p2 = ListaOrdenes();
						inDoWhile = inDoWhileFuera;
						// "do body until|while cond end": id records which keyword closed the
						// body, and the children are {cond, body}. Inside a while/until condition
						// a "do" falls through to null, which ends that condition.
						Token t2 = GetNextToken();
						if (!t2.IsReserved(TipoReservada.ReservadaUntil))
							if (!t2.IsReserved(TipoReservada.ReservadaWhile))
								SyntaxError("Expected until/while");
						ValorStack p1 = ListaOrdenes();
						if (!GetNextToken().IsReserved(TipoReservada.ReservadaEnd))
							SyntaxError("Expected end");
						p = new ValorStack();
						p.token = "do";
						p.tipoReservada = TipoReservada.ReservadaDo;
						p.tipo = TokenTipo.TokenReserved;
						p.id = (int)t2.tipoReservada;
						p.hijos = new ValorStack[] {p1, p2};
					}
					else if (t.tipoReservada == TipoReservada.ReservadaTry)
					{
						// "try body catch x handler end": the token right after catch is taken
						// whole as the node's token and is not parsed as a command.
						GetNextToken();
						ValorStack p2 = ListaOrdenes();
						if (!GetNextToken().IsReserved(TipoReservada.ReservadaCatch))
							SyntaxError("Expected catch");
						Token t2 =GetNextToken();
						ValorStack p1 = ListaOrdenes();
						if (!GetNextToken().IsReserved(TipoReservada.ReservadaEnd))
							SyntaxError("Expected end");
						p = new ValorStack();
						p.token = t2.token;
						p.tipoReservada = TipoReservada.ReservadaTry;
						p.tipo = TokenTipo.TokenReserved;
						// {body, handler}, as TryEval and the renderers read them.
						p.hijos = new ValorStack[] {p2, p1};
					}
					else if (!inDoWhile && (t.tipoReservada == TipoReservada.ReservadaWhile ||
							t.tipoReservada == TipoReservada.ReservadaUntil))
					{
						// The keyword's number, 4 for while and 12 for until, picks the test in Eval.
						int tipo = (int)t.tipoReservada;
						// Set while reading the condition so a "do" there ends it. It is reset to
						// false afterwards, not restored to an earlier value.
						inWhileUntil = true;
						GetNextToken();
						ValorStack p1 = ListaOrdenes();
						inWhileUntil = false;
						if (!GetNextToken().IsReserved(TipoReservada.ReservadaDo))
							SyntaxError("Expected do");
						ValorStack p2 = ListaOrdenes();
						if (!GetNextToken().IsReserved(TipoReservada.ReservadaEnd))
							SyntaxError("Expected end");
						p = new ValorStack();
						p.token = "while";
						p.tipoReservada = TipoReservada.ReservadaWhile;
						p.tipo = TokenTipo.TokenReserved;
						p.id = tipo;
						p.hijos = new ValorStack[] {p1, p2};
					}
					else if (t.tipoReservada == TipoReservada.ReservadaAssign ||
						t.tipoReservada == TipoReservada.ReservadaGlobalAssign)
					{
							// "-> X" or "=> X" gives a childless node whose token is the arrow, a
							// space and the name, such as "=> X". Both kinds get ReservadaAssign,
							// so only the token text tells them apart.
							GetNextToken();
							Token t2 = GetNextToken();
							if (t2.tipo != TokenTipo.TokenIdentificador)
								SyntaxError("Expected identifier");

							p = new ValorStack();
							p.token = t.token+" "+t2.token;
							p.tipoReservada = TipoReservada.ReservadaAssign;
							p.tipo = TokenTipo.TokenReserved;
					}

					break;
				}

			}

			return p;
		}

		/// <summary>
		/// Recursion depth equals the number of commands in the body.
		/// </summary>
		public void ListaOrdenesRec(ArrayList array)
		{
			ValorStack p2 = Orden();
			if (p2 != null)
			{
				array.Add(p2);
				ListaOrdenesRec(array);
			}
		}

		/// <summary>
		/// Wraps the commands in a "»" TokenCodeBlock node; an empty body gives zero children.
		/// </summary>
		public ValorStack ListaOrdenes()
		{
			ArrayList array = new ArrayList();
			
			ListaOrdenesRec(array);
			ValorStack p = new ValorStack("»", TokenTipo.TokenCodeBlock);
			p.hijos = new ValorStack[array.Count];
			for (int i = 0; i < array.Count; i ++)
				p.hijos[i]=(ValorStack)array[i];

			return p;
		}
	
		public ValorStack Code()
		{
			if (GetNextToken().token != "«")
				SyntaxError("Expected <<");

			ValorStack p = ListaOrdenes();
			p.tipo = TokenTipo.TokenCode;
			// IsTerminal is tested first, so input that ends inside a block reports "Expected >>"
			// rather than "End of line".
			if (LookAhead().IsTerminal() || GetNextToken().token != "»")
				SyntaxError("Expected >>");

			return p;
		}
	}
}
