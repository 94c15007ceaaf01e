/*
 * Splits a source string into a list of Token objects and records each token's start and end
 * offsets in a per-lexer table keyed by token id. Tokenize skips leading whitespace, then tries
 * the number, identifier, two-character operator and string patterns in that order, and the first
 * match at the start of the remaining text wins. Identifiers found in the shared reserved-word
 * table become reserved tokens, and ">>" and "<<" are rewritten as single characters. The flags
 * bExpressionMode and bBlancosDelante decide whether a "-" directly before a number is folded into
 * it.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace Parser
{

	/// <summary>
	/// A Regex that carries the token type for the text it matches, so Tokenize can read the type
	/// off whichever pattern wins.
	/// </summary>
	class TokenRegex : System.Text.RegularExpressions.Regex
	{
		public TokenTipo tipo;
		public TokenRegex(TokenTipo t, string match, RegexOptions op) : base(match, op)
		{
			tipo = t;
		}
	}


	/// <summary>
	/// A token's character span in the original input: start is the offset of its first character
	/// and final the offset just past its last; leading whitespace is excluded.
	/// </summary>
	class TokenPosition
	{
		public int id;
		public int start;
		public int final;

		public TokenPosition(int i, int s, int f)
		{
			id = i;
			start = s;
			final = f;
		}

	}

	class Lexer
	{
		public const string matchAlternativos = @"<<|>>|>=|<=|<>";
		/// <summary>
		/// Digits with an optional point, fraction and exponent; with IgnoreCase "1.5e-3" is one
		/// number and "3." also matches, but ".5" does not start with a match, so its "." becomes a
		/// one-character operator followed by 5.
		/// </summary>
		public const string matchNumber = @"[0-9]+\.?[0-9]*([E][-+]?[0-9]+)?";
		/// <summary>
		/// Besides names, this matches a bare "-&gt;", "=&gt;" or "?", so the two arrows come out
		/// as identifiers and are then turned into reserved words by the lookup in Tokenize.
		/// </summary>
		public const string matchID = @"([A-Z$#_]|->|=>|\?)[A-Z0-9_#]*(->)?"; 
		public const string matchString = @"""[^""]*""";
		/// <summary>
		/// This pattern can match the empty string, so every use also checks that Value is
		/// non-empty before treating it as whitespace.
		/// </summary>
		public const string matchBlanco = "[ \t\n\r\0]*";

		public static Regex blancos = new Regex(matchBlanco);

		/// <summary>
		/// Order matters because the first match wins. Regex.Match searches the whole string, so
		/// callers also require Index == 0, or a match further along would be taken as the current
		/// token.
		/// </summary>
		public static Regex[] regexs = new Regex[] 
		{
			new TokenRegex(TokenTipo.TokenNumero, matchNumber, RegexOptions.IgnoreCase),
			new TokenRegex(TokenTipo.TokenIdentificador, matchID, RegexOptions.IgnoreCase),
			new TokenRegex(TokenTipo.TokenOperador, matchAlternativos, RegexOptions.IgnoreCase),
			new TokenRegex(TokenTipo.TokenString, matchString, RegexOptions.IgnoreCase)
		};

		/// <summary>
		/// Shared by all Lexer instances and built on the first Tokenize. Keys are lowercase and
		/// lookups use ToLower, so "IF" and "if" are the same keyword.
		/// </summary>
		public static System.Collections.Hashtable reservadas = null;

		/// <summary>
		/// Set during Tokenize when whitespace came right before the current token; it blocks
		/// folding a preceding "-" into a number.
		/// </summary>
		public bool bBlancosDelante;

		/// <summary>
		/// While true, a "-" before a number stays a separate operator. A quote toggles it and "«"
		/// clears it.
		/// </summary>
		public bool bExpressionMode=false;

		private bool bComillas=false;

		
		/// <summary>
		/// Maps token id to TokenPosition; setting an id again replaces its earlier span.
		/// </summary>
		private System.Collections.Hashtable posicionesToken = new System.Collections.Hashtable();


		public void SetTokenPosition(Token t, int s, int f)
		{
			posicionesToken[t.id] = new TokenPosition(t.id, s,f);
		}

		public TokenPosition GetTokenPosition(Token t)
		{
			return (TokenPosition) posicionesToken[t.id];
		}
		/// <summary>
		/// Calling this again replaces the whole table, because Hashtable.Add would throw on a
		/// repeated key.
		/// </summary>
		public static void CreateReservadas()
		{
			reservadas = new System.Collections.Hashtable();
			reservadas.Add("for", TipoReservada.ReservadaFor);
			reservadas.Add("if", TipoReservada.ReservadaIf);
			reservadas.Add("else", TipoReservada.ReservadaElse);
			reservadas.Add("end", TipoReservada.ReservadaEnd);
			reservadas.Add("while", TipoReservada.ReservadaWhile);
			reservadas.Add("do", TipoReservada.ReservadaDo);
			reservadas.Add("->", TipoReservada.ReservadaAssign);
			reservadas.Add("=>", TipoReservada.ReservadaGlobalAssign);
			reservadas.Add("loop", TipoReservada.ReservadaLoop);
			reservadas.Add("try", TipoReservada.ReservadaTry);
			reservadas.Add("catch", TipoReservada.ReservadaCatch);
			reservadas.Add("until", TipoReservada.ReservadaUntil);
			reservadas.Add("next", TipoReservada.ReservadaNext);
			reservadas.Add("step", TipoReservada.ReservadaStep);
		}

		/// <summary>
		/// Returns true for a string of at most one character that does not start identifier text.
		/// For example "+" gives true, "x" false and "&lt;=" false by length; "" and single digits
		/// also give true, because only the identifier pattern is tested.
		/// </summary>
		public static bool IsOperador(string str)
		{
			if (str.Length > 1)
				return false;

			Match m;
			m = regexs[1].Match(str);
			if (m.Value != "" && m.Index == 0)
				return false;
			return true;
		}

		/// <summary>
		/// str is eaten from the front while idx keeps the offset into the original text, so
		/// recorded spans refer to the full input.
		/// </summary>
		public ArrayList Tokenize(string str)
		{
			int idx=0;
			if (reservadas == null)
				CreateReservadas();

			ArrayList tokenList = new ArrayList();

			while (str != "")
			{
				Token token = new Token();

				bBlancosDelante=false;
				Match blancoEncontrado;
				// Repeats until no whitespace is left at the front. If only whitespace remains, it
				// returns at once, so trailing blanks add no token.
				do
				{
					blancoEncontrado = blancos.Match(str);
					if (blancoEncontrado.Value != "" && blancoEncontrado.Index == 0)
					{
						bBlancosDelante=true;
						idx += blancoEncontrado.Length;
						str = str.Substring(blancoEncontrado.Length);
					}

					if (str == "")
						return tokenList;
				}
				while (blancoEncontrado.Value != "" && blancoEncontrado.Index == 0);

				// Recorded after the whitespace is skipped, so the token's span starts at its
				// first real character.
				int inicioToken = idx;
				token.token = null;

				// Probar contra el match del identificador
				Match m = null;

				// m keeps the winning match for advancing str later. If no pattern matches,
				// token.tipo keeps the value the new Token started with.
				foreach (Regex regex in regexs)
				{
					TokenRegex regexToken = (TokenRegex)regex;
					m = regexToken.Match(str);
					if (m.Value != "" && m.Index == 0)
					{
						token.token = m.Value;
						token.tipo = regexToken.tipo;
						break;
					}
				}

				// For example "While" is looked up as "while", its keyword kind is stored and the
				// token becomes TokenReserved.
				if (token.tipo == TokenTipo.TokenIdentificador && reservadas.ContainsKey(token.token.ToLower()))
				{
					token.tipoReservada = (TipoReservada) reservadas[token.token.ToLower()];
					token.tipo = TokenTipo.TokenReserved;
				}

				// Only the two shift forms are rewritten; "<=", ">=" and "<>" keep their text.
				if (token.tipo == TokenTipo.TokenOperador)
					switch (token.token)
					{
						case ">>" :
						{
							token.token = "»";
							break;
						}

						case "<<" :
						{
							token.token = "«";
							break;
						}
					}

				// Folding: with bExpressionMode false, "3 -5" gives tokens 3 and -5, because the 5
				// directly follows "-"; "3 - 5" keeps three tokens. The "-" slot is overwritten
				// and continue skips the Add, so the list does not grow.
				if (token.tipo == TokenTipo.TokenNumero && tokenList.Count > 0)
				{
					Token tPrev = (Token)tokenList[tokenList.Count-1];
					if (tPrev.token == "-" && !bExpressionMode && !bBlancosDelante)
					{
						{
							token.token = "-"+token.token;
							tokenList[tokenList.Count-1] = token;
							str = str.Substring(m.Index + m.Length);
							idx += m.Length;
							// The folded token's span runs from the start of the "-" to the end of
							// the digits.
							SetTokenPosition(token, GetTokenPosition(tPrev).start, idx);
							continue;
						}
					}
				}


				// A character no regex matched becomes a one-character operator. An opening quote
				// switches expression mode on and its closing quote off.
				if (token.tipo == TokenTipo.TokenNull)
				{
					token.token = str.Substring(0,1);
					token.tipo =  TokenTipo.TokenOperador;
					str = str.Substring(1);

					// The quote token itself is still added as an operator.
					if (token.token[0] == '\'')
						bExpressionMode = bComillas = !bComillas;

					idx ++;
				}
				else
				{
					str = str.Substring(m.Index + m.Length);
					idx += m.Length;
				}

				// Inside a "« ... »" code block, negative literals are folded again.
				if (token.tipo == TokenTipo.TokenOperador && token.token == "«")
					bExpressionMode = false;

				SetTokenPosition(token, inicioToken, idx);
				tokenList.Add(token);

			}

			return tokenList;
		}

	}
}
