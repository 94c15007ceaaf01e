/*
 * Parses a pattern expression and matches other ValorStack trees against it. MatchRec walks the
 * pattern and the candidate in parallel. Identifiers starting with $, # or _ bind subtrees by
 * name, and a name that repeats must bind equal subtrees, while other nodes must agree in type and
 * token, ignoring case. Checks that need every binding ("##" not-contains and $Derv) are recorded
 * as PostCondicion objects, and Match runs them after the walk. ReplaceExpresiones substitutes
 * bindings into a template tree in place.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace SmartSciCalc
{
	using Parser;

	public class Pattern
	{
		public ValorStack valor;
		public string expresion;
		public Pattern()
		{}

		public Pattern(string exp)
		{
			expresion = exp;
			Parser p = new Parser();
			p.validarIdentificadores = false;
			valor = p.parse(expresion);
		}

		public bool MatchRec(Hashtable matches, ArrayList postCondiciones, ValorStack match, ValorStack valorComprobar)
		{
			if (match.token == "$Derv")
			{
				postCondiciones.Add(new PostCondicion("derv", match, valorComprobar));
				// $Derv matches any subtree; its post-condition is checked once all is bound.
				return true;
			}

			// Child counts are compared only when the pattern node has children, so a childless
			// literal "f" also matches "f(x)".
			if (match.hijos!=null)
			{
				if (valorComprobar.hijos == null)
					return false;
				else if (match.hijos.Length != valorComprobar.hijos.Length)
					return false;
			}
			string token;
			if (match.tipo == TokenTipo.TokenIdentificador &&
				(match.token[0]=='$' || match.token[0]=='#' || match.token[0]=='_'))
			{
				// "##x_A" binds the value under "A" and defers a check that it does not contain
				// x's binding.
				if (match.token.Substring(0,2) == "##")
				{
					string t = match.token.Substring(2);
					string[] str = t.Split("_".ToCharArray());
					postCondiciones.Add(new PostCondicion("notcontains", str[0], valorComprobar));
					token = str[1];
				}
				else
					if (match.token[0]=='#')
					{
						if (valorComprobar.tipo != TokenTipo.TokenNumero)
							return false;

						// "#1" needs an odd number and "#2" an even one. IEEERemainder(3,2) is -1,
						// which is why -1 also counts as odd; 4 gives 0.
						switch (match.token[1])
						{
							case '1':
							case '2' :
							{
								double d = double.Parse(valorComprobar.token, FormCalc.nfi);
								double mod = Math.IEEERemainder(d, 2);
								if (match.token[1]=='1' && mod !=1 && mod != -1)
									return false;
								else
									if (match.token[1]=='2' && mod !=0)
										return false;
									else
										token = match.token.Substring(2);
								break;
							}
							// Only negative numbers match, and the candidate's token is rewritten
							// to its absolute value, so -5 binds as "5" and the checked tree
							// changes.
							case '_' :
							{
								double d = double.Parse(valorComprobar.token, FormCalc.nfi);
								if (d>=0)
									return false;
								else
								{
									token = match.token.Substring(2);
									valorComprobar.token = (-d).ToString(FormCalc.nfi);
								}
								break;
							}
							// Any other "#name" needs only a number and binds under the text after
							// "#".
							default :
								token = match.token.Substring(1);
								break;
						}
					}
					else
						if (match.token[0]=='_')
					{
						if (valorComprobar.tipo != TokenTipo.TokenIdentificador)
							return false;
						token = match.token.Substring(1);
					}
					else
						token = match.token.Substring(1);

				// The first occurrence binds the name; later ones must match it through
				// SonIguales.
				if (matches.ContainsKey(token))
					return valorComprobar.SonIguales((ValorStack)matches[token]);
				else
					matches.Add(token, valorComprobar);
			}
			else
			{
				// Literal nodes must have the same type and the same token, ignoring case.
				if (valorComprobar.tipo != match.tipo || valorComprobar.token.ToUpper() != match.token.ToUpper())
					return false;
			}

			if (match.hijos != null)
				for (int v=0; v < match.hijos.Length; v ++)
					if (!MatchRec(matches, postCondiciones, match.hijos[v], valorComprobar.hijos[v]))
						return false;

			return true;
		}

		/// <summary>
		/// The bindings go into the caller's table and are left there even when matching fails.
		/// Post-conditions run only after the structure has matched.
		/// </summary>
		public bool Match(Hashtable matches, ValorStack valorComprobar)
		{
			ArrayList postCondiciones = new ArrayList();
			bool bResult = MatchRec(matches, postCondiciones, valor, valorComprobar);

			if (bResult)
				foreach (PostCondicion p in postCondiciones)
				{
					switch (p.condicion)
					{
						case "notcontains" :
							if (p.valor.Contains((ValorStack)matches[p.variable]))
								return false;
							break;
						// Succeeds only when every variable in the $Derv argument is bound, and it
						// rewrites that pattern subtree in place with the bound values.
						case "derv" :
							ValorStack v = ReplaceExpresiones(matches, p.expresion.hijos[0]);
							if (v == null)
								return false;
							break;
					}
				}
			return bResult;
		}

		public static implicit operator ValorStack(Pattern pat)
		{
			return pat.valor;
		}

		/// <summary>
		/// A $ or # node is replaced by the binding named by the rest of its token; children are
		/// replaced in place, and null means some variable is unbound.
		/// </summary>
		public ValorStack ReplaceExpresiones(Hashtable matches, ValorStack v)
		{
			if (v.token[0]=='$' || v.token[0] == '#')
			{
				if (!matches.Contains(v.token.Substring(1)))
					return null;
				return (ValorStack)matches[v.token.Substring(1)];
			}

			if (v.hijos != null)
				for (int i = 0; i < v.hijos.Length; i ++)
				{
					v.hijos[i] = ReplaceExpresiones(matches, v.hijos[i]);
					if (v.hijos[i] == null)
						return null;
				}

			return v;
		}

		/// <summary>
		/// Renames, in place, every node whose token equals t1 ignoring case.
		/// </summary>
		public void ReplaceExpresion(string t1, string t2, ValorStack v)
		{
			if (v.token.ToUpper()==t1.ToUpper())
				v.token=t2;
			if (v.hijos != null)
				for (int i = 0; i < v.hijos.Length; i ++)
					ReplaceExpresion(t1, t2, v.hijos[i]);
		}

		public void ReplaceExpresion(string t1, string t2)
		{
			ReplaceExpresion(t1, t2, valor);			
		}
	}
}
