/*
 * Token stores one lexical token: its text, its kind, a numeric id and, for reserved words, which
 * reserved word it is. Both constructors take the id from the shared static counter idunico and
 * start the token with no reserved-word kind. The parameterless constructor builds the terminal
 * token, which has kind TokenNull and null text. Identifier checks go through one static delegate
 * that all tokens share.
 */
namespace Parser
{
	using System;

    public enum TokenTipo
    {
        TokenNull=0,
        TokenNumero=1,
        TokenIdentificador=2,
        TokenOperador=3,
        TokenReserved=4,
        TokenCode=5,
        TokenExpresion=6,
        TokenString=7,
        TokenCodeBlock=8,
        TokenObject=9,
        TokenPushCodeBlock=10,
        TokenComplex=11
    };

    public enum TipoReservada
    {
        ReservadaNull=0,
        ReservadaFor=1,
        ReservadaIf=2,
        ReservadaElse=3,
        ReservadaWhile=4,
        ReservadaDo=5,
        ReservadaExpresion=6,
        ReservadaAssign=7,
        ReservadaLoop=8,
        ReservadaGlobalAssign=9,
        ReservadaTry=10,
        ReservadaCatch=11,
        ReservadaUntil=12,
        ReservadaNext=13,
        ReservadaStep=14,
        ReservadaComplex=15,
        ReservadaEnd=16,
        ReservadaMathExpresion=17
   };


	public class Token
	{
		public String       token;
		public TokenTipo    tipo;
		public int 		    id;
		public TipoReservada  tipoReservada;

		/// <summary>
		/// The delegate is shared by every token; while it is null, IsValidIdentifier accepts any
		/// string.
		/// </summary>
		public static IsValidIdentifierDelegate validator = null;

		public Token(TokenTipo t,String s)
		{
			// The token takes the current counter value and then increments it, so the first token
			// built gets id 1.
			id        = idunico++;
			tipo      = t;
			token     = s;
			tipoReservada = TipoReservada.ReservadaNull;
		}

		// Construye un token terminal
		public Token()
		{
			id        = idunico++;
			tipo      = TokenTipo.TokenNull;
			token     = null;
			tipoReservada = TipoReservada.ReservadaNull;
		}

		/// <summary>
		/// Lets a Token be used wherever a String is expected, giving its text; the terminal token
		/// converts to null.
		/// </summary>
		public static implicit operator String(Token t)
		{
			return t.token;
		}

		public override String ToString()
		{
			return token;
		}

		public bool IsOperador(String op)
		{
			return tipo == TokenTipo.TokenOperador && token == op;
		}

		public bool IsIdentifier()
		{
			return tipo == TokenTipo.TokenIdentificador;
		}

		public bool IsNumber()
		{
			return tipo == TokenTipo.TokenNumero;
		}

		public bool IsValidIdentifier(String s)
		{
			if( validator == null )
			{
				return true;
			}

			return validator(s);
		}

		public bool IsReserved(TipoReservada t)
		{
			// Both conditions must hold; because the constructors set ReservadaNull, a caller must
			// assign tipoReservada for this to match.
			return tipo == TokenTipo.TokenReserved && tipoReservada == t;
		}

		public bool IsTerminal()
		{
			return tipo == TokenTipo.TokenNull;
		}

		public static int idunico = 1;
	}
}
