namespace Parser
{
	using System;

	public class Token
	{
		public String       token;
		public TokenTipo    tipo;
		public int 		    id;
		public TipoReservada  tipoReservada;

		public static IsValidIdentifierDelegate validator = null;

		public Token(TokenTipo t,String s)
		{
			// Every token gets a new id from a static counter shared by all tokens, so ids are
			// unique only within the process.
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
		/// Lets a token be used where a string is expected; yields null for a terminal token.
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
				// With no validator installed, every string is accepted as an identifier.
				return true;
			}

			return validator(s);
		}

		public bool IsReserved(TipoReservada t)
		{
			return tipo == TokenTipo.TokenReserved && tipoReservada == t;
		}

		public bool IsTerminal()
		{
			return tipo == TokenTipo.TokenNull;
		}

		public static int idunico = 1;
	}
}
