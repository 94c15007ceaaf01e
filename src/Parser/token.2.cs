using SmartSciCalc;

namespace Parser
{
    /// <summary>
    /// Explicit values give each token kind a fixed number, so existing members should not be
    /// renumbered.
    /// </summary>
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

    /// <summary>
    /// Reserved word kinds, with ReservadaNull meaning none; the values should keep their numbers.
    /// </summary>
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
   };
}
