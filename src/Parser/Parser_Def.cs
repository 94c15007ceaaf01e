namespace Parser
{
	/// <summary>
	/// Kind of token or parse node. The numbering starts at TokenNull = 0, which is the default for
	/// a new token.
	/// </summary>
	enum TokenTipo
	{
		TokenNull = 0,
		TokenOperador,
		TokenNumero,
		TokenIdentificador,
		TokenReserved,
		TokenCode, 
		TokenPushCodeBlock, 
		TokenCodeBlock,
		TokenObject,
		TokenString,
		TokenExpresion
	};

	public enum TipoReservada
	{
	ReservadaNull = 0, 
	ReservadaFor, 
	ReservadaIf, 
	ReservadaElse, 
	ReservadaEnd, 
	ReservadaWhile, 
	ReservadaDo,
	ReservadaAssign,
	ReservadaGlobalAssign,
	ReservadaLoop,
	ReservadaTry,
	ReservadaCatch,
	ReservadaUntil,
	ReservadaNext,
	ReservadaStep,
	ReservadaExpresion, 
	ReservadaMathExpresion};


}
