/*
 * Measures and draws parsed Parser.ValorStack trees as two-dimensional math: fractions stacked
 * over a bar, exponents raised in a smaller font, square roots under a radical, and function calls
 * with bracketed arguments. Measuring (GetSize, GetSizeRec, GetSizeOperador) and drawing (Draw,
 * DrawRec, RenderOperador) recurse in parallel. The drawing code asks the measuring code for child
 * sizes, so both must reserve the same space for each construct. Static state links them: sizeFont
 * picks the font level and is reset by both entry points, nReducedNumbers switches number
 * formatting inside nested expressions, and cx and cy hold the pen for MoveTo and LineTo.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SmartSciCalc {
  // Clase para implementaviones específicas de Type y dibujar. Si alguna es genérica y está en SSC
  // se puede mover.
	
	public class RenderExpresion {

    /// <summary>
    /// Vertical gap in pixels between numerator and denominator; the fraction bar is drawn at its
    /// middle.
    /// </summary>
    public const int SIZEDIV = 4;
    /// <summary>
    /// Horizontal space reserved between the operands of a binary operator, with the symbol centred
    /// in it.
    /// </summary>
    public const int SIZEOP = 15;
    /// <summary>
    /// Width of one parenthesis, and also the space reserved in front of an operand for a unary
    /// sign.
    /// </summary>
    public const int SIZEPARENTESIS = 5;
    /// <summary>
    /// Extra height added both above and below an operand that is drawn in parentheses.
    /// </summary>
    public const int ALTURAPARENTESIS = 2;
    /// <summary>
    /// Height added above a square root's operand for the radical's bar.
    /// </summary>
    public const int ALTURASQRT = 3;
    /// <summary>
    /// Width of the radical's hook; it is also the total width SizeParentesis adds for a pair of
    /// parentheses, which DrawParentesis takes back.
    /// </summary>
    public const int ANCHURASQRT = 10;
    /// <summary>
    /// A number is shown as a fraction only when both numerator and denominator are below this in
    /// magnitude.
    /// </summary>
    public const int VALORMAXFRACCION = 2000;
    /// <summary>
    /// Space after each function argument except the last, with the comma drawn inside it.
    /// </summary>
    public const int SIZECOMA = 15;

    // Fonts defined globally
    public static Font[] fonts = {new Font("Nina", 11, System.Drawing.FontStyle.Regular), // Normal
				new Font("Nina", 8, System.Drawing.FontStyle.Regular), // Reducido en 1
				new Font("Nina",6,System.Drawing.FontStyle.Regular) // Reducido en 2
				};
    /// <summary>
    /// Index into fonts. DecFont raises it for smaller type and IncFont lowers it, and GetFont
    /// clamps it to 0 through 2, so levels past 2 keep the smallest font.
    /// </summary>
    static public int sizeFont = 0; // Exponente de elevación global
    static public Brush blackBrush = new SolidBrush(Color.Black);
    static public Pen blackPen = new Pen(Color.Black);
    static int nReducedNumbers = 0;

    static public Font IncFont() { sizeFont--; return GetFont(); }
    static public Font DecFont() { sizeFont++; return GetFont(); }
    static public Font GetFont() { return fonts[Math.Min(Math.Max(sizeFont, 0), fonts.Length - 1)]; }
    /// <summary>
    /// A counter rather than a flag, so nested expressions stay balanced: each SetReduced needs a
    /// matching ReleaseReduced, and numbers use the reduced format while any remain open.
    /// </summary>
    static public void SetReduced() { nReducedNumbers++; }
    static public void ReleaseReduced() { nReducedNumbers--; }
    static public bool bReducedNumbers { get { return (nReducedNumbers != 0); } }

    /// <summary>
    /// An operand gets parentheses when the parent's level prefijo is above the level Infix writes
    /// for the operand. At equal levels it also gets them, unless the operand's token is + or *.
    /// </summary>
    static bool HasParentesis(int prefijo, Parser.ValorStack valor) {
      int p2 = 0;
      valor.Infix(ref p2);
      return (prefijo > p2 || 
        (prefijo == p2 && valor.token != "+" && valor.token != "*"));
    }

    /// <summary>
    /// Measures an operand and, when HasParentesis says it will be bracketed, adds ANCHURASQRT of
    /// width for the pair and ALTURAPARENTESIS above and below.
    /// </summary>
    static SizeClip SizeParentesis(Parser.ValorStack valor, int prefijo, System.Drawing.Graphics g, object n) {
      int nUnused = 0;
      valor.Infix(ref nUnused);
      SizeClip size = GetSizeRec(valor, g, n);
      if (HasParentesis(prefijo, valor)) {
        size.Width += ANCHURASQRT;
        size.Height += 2 * ALTURAPARENTESIS;
      }
      return size;
    }

    // Ajusta las alturas para que esten una a la misma altura en su linea de mensuracion
    static int AjustaAlturas(SizeClip s1, SizeClip s2, ref int upper, ref int lower) {
      int up1, up2, lw1, lw2;
      // Subir un lado los necesarios para que los ajustes sean iguales.
      // Calcular el nuevo tamaño y el ajuste correcto
      // devolver medidas
      up1 = s1.ajusteIzquierda;
      up2 = s2.ajusteDerecha;
      // upper is the larger distance from the top to the alignment line and lower the larger
      // distance below it, so both boxes fit when their lines coincide. For example, heights 20
      // and 8 with offsets 10 and 4 give upper 10, lower 10 and a total of 20.
      upper = Math.Max(up1, up2);
      lw1 = s1.Height - up1;
      lw2 = s2.Height - up2;
      lower = Math.Max(lw1, lw2);
      return upper+lower;
    }

    /// <summary>
    /// Adds ALTURASQRT above the operand for the bar and ANCHURASQRT on the left for the hook, and
    /// shifts the alignment offset down by the same ALTURASQRT.
    /// </summary>
    static SizeClip SizeRaizCuadrada(Parser.ValorStack valor, Graphics g, object n) {
      SizeClip rect = GetSizeRec(valor, g, n);
      rect.Height += ALTURASQRT;
      rect.Width += ANCHURASQRT;
      rect.SetAjuste(rect.GetAjuste() + ALTURASQRT);
      return rect;
    }

    /// <summary>
    /// Pen position shared by MoveTo and LineTo. LineTo draws from it and then moves it there, so
    /// each figure starts with MoveTo.
    /// </summary>
    static int cx, cy;
    static void MoveTo(Graphics g, int x, int y) {
      cx = x; cy = y;
    }

    static void LineTo(Graphics g, int x, int y) {
      g.DrawLine(blackPen, cx, cy, x, y);
      cx = x; cy = y;
    }

    /// <summary>
    /// NaN prints as text. Any other token is parsed with FormCalc.nfi and formatted in reduced
    /// form while a nested expression is open, or in standard form otherwise.
    /// </summary>
    static public string GetNumber(Parser.ValorStack valor) {
      if ( valor.token == "NaN" )
        return "Not a number";
      else if (bReducedNumbers)
	      return FormCalc.ReducedNumber(double.Parse(valor.token,FormCalc.nfi));
      else
	      return FormCalc.StdNumber(double.Parse(valor.token,FormCalc.nfi));
    }
    
    // Comentario sobre las mensuras:
    // Las mensuras de todas las funciones recursivas comienza desde arriba a la izquierda,
    // con lo que si tienes un - a la derecha de un cociente que tiene un nivel, el width
    // detectado será el width de la linea de fracción, y la comparación del ajuste será con la
    // altura del cociente a su mitad (es lo tipico en las ecuaciones).
    static SizeClip GetSizeOperador(Parser.ValorStack valor, Graphics g, object n) {
      int nPrefijo = 0;
      // An operator that Infix rejects measures as empty.
      if (!valor.Infix(ref nPrefijo))
        return new SizeClip(0, 0, 0);
      SizeClip mensuraSup, mensuraInf;
      switch ( valor.token ) {
        // A fraction is as wide as its wider part, plus SIZEOP when either part would be
        // bracketed, and as tall as both parts plus SIZEDIV. Its alignment line is the bar; for
        // example, a numerator 20 high over a denominator 16 high gives height 40 and offset 22.
        case "/" : {
          mensuraSup = GetSizeRec(valor.hijos[0], g, n);
          mensuraInf = GetSizeRec(valor.hijos[1], g, n);
          int nYouDontWantThisWithWidth111 = 0;
          if (HasParentesis(nPrefijo, valor.hijos[0]) ||
            HasParentesis(nPrefijo, valor.hijos[1])) {
            nYouDontWantThisWithWidth111 = SIZEOP;
          }
          return new SizeClip(Math.Max(mensuraSup.Width, mensuraInf.Width) + nYouDontWantThisWithWidth111,
                              mensuraSup.Height + mensuraInf.Height + SIZEDIV,
                              (mensuraSup.Height + SIZEDIV / 2));
        }
        case "-":
        case "*":
        // Binary +, - and * set their operands side by side with SIZEOP between them, aligned on
        // one line by AjustaAlturas.
        case "+": {
          mensuraSup = SizeParentesis(valor.hijos[0], nPrefijo, g, n);
          if (valor.hijos.Length > 1) {
            int upper=0, lower=0;
            mensuraInf = SizeParentesis(valor.hijos[1], nPrefijo, g, n);
            int altura = AjustaAlturas(mensuraSup, mensuraInf, ref upper, ref lower);
            return new SizeClip(mensuraSup.Width + mensuraInf.Width + SIZEOP, altura, upper);
          }
          // With a single operand the operator is a sign, and SIZEPARENTESIS of width is reserved
          // for it in front, as RenderOperadorUnario expects.
          return new SizeClip(mensuraSup.Width + SIZEPARENTESIS, mensuraSup.Height, mensuraSup.GetAjuste());
        }
        case "^": {
          // An exponent of exactly 0.5 is measured as a square root, as RenderOperador draws it.
          if (valor.hijos[1].tipo == Parser.TokenTipo.TokenNumero 
            && valor.hijos[1].valor == 0.5) {
              return SizeRaizCuadrada(valor.hijos[0], g, n);
          }
          mensuraSup = SizeParentesis(valor.hijos[0], nPrefijo, g, n);
          // The exponent is measured one font level smaller, and the level is restored before
          // anything else is measured.
          DecFont();
          mensuraInf = SizeParentesis(valor.hijos[1], nPrefijo, g, n);
          IncFont();
          // The exponent sits above the base, so the alignment line falls at the exponent's height
          // plus half the base; for example, an exponent 10 high over a base 20 high gives 20.
          int ajuste = mensuraInf.Height + mensuraSup.Height / 2;
          SizeClip mensura;
          mensura = new SizeClip(mensuraSup.Width + mensuraInf.Width,
              mensuraSup.Height + mensuraInf.Height,
              mensuraSup.GetAjuste());
          mensura.ajusteIzquierda = ajuste;
          mensura.ajusteDerecha = ajuste;
          return mensura;
        }
        default:
          break;
      }
      // Unknown operators take no space.
      return new SizeClip(0, 0, 0);
    }

    static SizeClip GetSizeRec(Parser.ValorStack valor, Graphics g, object n) {
      SizeClip mensura;
      // Si es un ValorExpresion no es NULL, sino dará un error y se desmoronará el programa
      if ( valor == null) {
        SizeF size2 = g.MeasureString("''", GetFont());
        return new SizeClip(size2.ToSize());
      }
      switch (valor.tipo) {
        case Parser.TokenTipo.TokenNumero:
          double n1 = 0, d1 = 0;
          // When fractions are shown and the number simplifies to n1/d1 with d1 not 1 and both
          // parts under VALORMAXFRACCION, the number is measured as that division. DrawRec draws
          // the same division tree.
          if (EntradaDouble.bMostrarFracciones && Primos.FraccionSimplificada(valor.valor, ref n1, ref d1)) {
            if (d1 != 1.0 && Math.Abs(n1) < VALORMAXFRACCION && Math.Abs(d1) < VALORMAXFRACCION) {
              return GetSizeRec(new Parser.ValorStack("/", Parser.TokenTipo.TokenOperador,
                        new Parser.ValorStack(n1), new Parser.ValorStack(d1)), g, n);
            }
          }
          SizeF size = g.MeasureString(GetNumber(valor), GetFont());
          return new SizeClip(size.ToSize());
        case Parser.TokenTipo.TokenOperador:
          return GetSizeOperador(valor, g, n);
        case Parser.TokenTipo.TokenIdentificador:
          // sqrt and sq, in any letter case, are rewritten by ReplaceSQRT and ReplaceSQ, and the
          // rewritten tree is measured instead, as DrawRec does.
          if ( valor.token.ToUpper() == "SQRT")
            return GetSizeRec(valor.ReplaceSQRT(), g, n);
          else if (valor.token.ToUpper() == "SQ")
            return GetSizeRec(valor.ReplaceSQ(), g, n);
          else {
            SizeF size2 = g.MeasureString(valor.token, GetFont());
            mensura = new SizeClip(size2.ToSize());
            // A call's width is the name plus one SIZEPARENTESIS per bracket, each argument's
            // width, and SIZECOMA between arguments. For example, a 15-wide name with arguments 20
            // and 30 wide gives 15+10+50+15 = 90.
            if (valor.hijos != null) {
              mensura.Width += SIZEPARENTESIS * 2;
              foreach (Parser.ValorStack hijo in valor.hijos) {
                // Arguments are measured in the font they are drawn in.
                SizeClip hyo = (SizeClip)GetSizeRec(hijo, g, n);
                mensura.Width += hyo.Width;
                mensura.Height = Math.Max(mensura.Height, hyo.Height);
              }
              mensura.Width += SIZECOMA * (valor.hijos.Length - 1);
            }
            return mensura;
          }
        case Parser.TokenTipo.TokenExpresion:
		      // A nested expression is measured with reduced number formatting on, because its
		      // numbers will be drawn that way.
		      SetReduced();
          mensura = GetSizeRec(valor.hijos[0], g, n);
   		  ReleaseReduced();
        return mensura;
        case Parser.TokenTipo.TokenObject:
          // Objects report their own size through their EntradaStack.
          return valor.GetEntradaStack().GetSize(g, n);
      }
      // Unknown token types take no space.
      return new SizeClip(0, 0, 0);
    }

    // La mensura tiene el tamaño en pixels de la fórmula que tenemos
    static public SizeClip GetSize(Parser.ValorStack valor, Graphics g, object n) {
      // Starts every measurement at the normal font, as Draw does before drawing.
      sizeFont = 0;
      return GetSizeRec(valor, g, n);
    }

    /// <summary>
    /// Draws the sign in the SIZEPARENTESIS that GetSizeOperador reserves, then the operand.
    /// </summary>
    static public bool RenderOperadorUnario(Parser.ValorStack valor, Graphics g, Rectangle rect, object n, Color fondo) {
      int prefijo = 0;
      valor.Infix(ref prefijo);
      SizeClip mensura = SizeParentesis(valor.hijos[0], prefijo, g, n);
      // The operand is placed SIZEPARENTESIS to the right, and the sign is centred in that gap at
      // the operand's alignment offset.
      Rectangle drawIn = new Rectangle(rect.X + SIZEPARENTESIS, rect.Y, mensura.Width, mensura.Height);
      if (HasParentesis(prefijo, valor.hijos[0])) {
        DrawParentesis(g, n, ref drawIn);
      }
      DrawSimboloOperador(g, valor.token, rect.X + SIZEPARENTESIS / 2, rect.Y + mensura.GetAjuste());
      return DrawRec(valor.hijos[0], g, drawIn, n, fondo);
    }

    /// <summary>
    /// Centres the symbol on (x, y) in the current font; multiplication is shown as a middle dot.
    /// </summary>
    public static void DrawSimboloOperador(Graphics g, string op, int x, int y) {
      if (op == "*") op = "·";
      Size size1 = g.MeasureString(op, RenderExpresion.GetFont()).ToSize();
      g.DrawString(op, RenderExpresion.GetFont(), blackBrush, x - size1.Width / 2, y - size1.Height / 2);
    }

    /// <summary>
    /// Draws the pair at the box's edges, then shrinks the box through ref to the space between
    /// them, taking back the width SizeParentesis added. The changed box is also returned.
    /// </summary>
    private static Rectangle DrawParentesis(Graphics g, object n, ref Rectangle rect) {
      DrawOpenParentesis(g, rect.X, rect.Y, rect.Height);
      DrawCloseParentesis(g, rect.X + rect.Width, rect.Y, rect.Height);
      rect.X += SIZEPARENTESIS;
      rect.Width -= ANCHURASQRT;
      return rect;
    }
    
    /// <summary>
    /// Draws the radical as one polyline with fixed pixel offsets: a short tick, a stroke down to
    /// the bottom, a stroke up to the top at ANCHURASQRT, and a bar across the top. The operand
    /// then goes in the space SizeRaizCuadrada reserved, right of the hook and below the bar.
    /// </summary>
    private static bool DrawRaizCuadrada(Parser.ValorStack valor, Rectangle rect, Graphics g, object n, Color fondo) { 
      MoveTo(g, rect.Left, rect.Top + 20);
      LineTo(g, rect.Left + 3, rect.Top + 14);
      LineTo(g, rect.Left + 8, rect.Bottom);
      LineTo(g, rect.Left + ANCHURASQRT, rect.Top);
      LineTo(g, rect.Right, rect.Top);
      Rectangle rect2 = new Rectangle(rect.Left + ANCHURASQRT, rect.Top +ALTURASQRT,
        rect.Width - ANCHURASQRT, rect.Height - ALTURASQRT);
      return DrawRec(valor, g, rect2, n, fondo);      
    }

    public static bool RenderOperador(Parser.ValorStack valor, Graphics g, Rectangle rect, object n, Color fondo) {
      int prefijo = 0;
      valor.Infix(ref prefijo);
			
      // Numerator and denominator are each centred horizontally in rect, and the bar spans the
      // full width of rect at the middle of the SIZEDIV gap.
      if (valor.token == "/") {
        SizeClip tam1 = GetSizeRec(valor.hijos[0], g, n);
        SizeClip tam2 = GetSizeRec(valor.hijos[1], g, n);
        DrawRec(valor.hijos[0], g, new Rectangle(rect.X + rect.Width / 2 - tam1.Width / 2,
          rect.Y, tam1.Width, tam1.Height), n, fondo);
        DrawRec(valor.hijos[1], g, new Rectangle(rect.X + rect.Width / 2 - tam2.Width / 2,
          rect.Y + tam1.Height + SIZEDIV, tam2.Width, tam2.Height), n, fondo);
        g.DrawLine(blackPen, rect.X, rect.Y + tam1.Height + SIZEDIV / 2,
                             rect.X + rect.Width, rect.Y + tam1.Height + SIZEDIV / 2);
      } else if (valor.token == "^") {
				// Es raiz cuadrada
        if (valor.hijos[1].tipo == Parser.TokenTipo.TokenNumero 
            && valor.hijos[1].valor == 0.5) {
              // An exponent of 0.5 is drawn as a radical over the base only, matching
              // GetSizeOperador.
              return DrawRaizCuadrada(valor.hijos[0], rect, g, n, fondo);
        }
        SizeClip mensuraSup = SizeParentesis(valor.hijos[0], prefijo, g, n);
        SizeClip mensuraInf = SizeParentesis(valor.hijos[1], prefijo, g, n);
				// Definir el rectangulo
        Rectangle drawIn = new Rectangle(rect.X, rect.Y + rect.Height - mensuraSup.Height,
                                                 mensuraSup.Width, mensuraSup.Height);
        if (HasParentesis(prefijo, valor.hijos[0])) {
          DrawParentesis(g, n, ref drawIn);
        }
        DrawRec(valor.hijos[0], g, drawIn, n, fondo);
        // Cambiar la fuente
        DecFont();
				drawIn = new Rectangle(rect.X+mensuraSup.Width, rect.Y, mensuraInf.Width, mensuraInf.Height);
        if (HasParentesis(prefijo, valor.hijos[1])) {
          DrawParentesis(g, n, ref drawIn);
        }
        DrawRec(valor.hijos[1], g, drawIn, n, fondo);
        // Restores the font level before the parent goes on drawing.
        IncFont();
      } else {
        SizeClip mensuraSup = SizeParentesis(valor.hijos[0], prefijo, g, n);
        SizeClip mensuraInf = SizeParentesis(valor.hijos[1], prefijo, g, n);
        // Each operand is moved down so that its alignment line lands at the larger offset. For
        // example, offsets 22 and 6 leave the left operand at the top and put the right one 16
        // pixels lower.
        int nAjusteMaximo = Math.Max(mensuraSup.ajusteDerecha, mensuraInf.ajusteIzquierda);
        Rectangle drawIn = new Rectangle(rect.X,
          rect.Top + (nAjusteMaximo - mensuraSup.ajusteDerecha),
          mensuraSup.Width, mensuraSup.Height);
        if (HasParentesis(prefijo, valor.hijos[0])) {
          DrawParentesis(g, n, ref drawIn);
        }
        DrawRec(valor.hijos[0], g, drawIn, n, fondo);
				// Para hijos de distinta altura alinear
        drawIn = new Rectangle(rect.X + mensuraSup.Width + SIZEOP,
          rect.Top + (nAjusteMaximo - mensuraInf.ajusteIzquierda),
          mensuraInf.Width, mensuraInf.Height);
        if (HasParentesis(prefijo, valor.hijos[1])) {
          DrawParentesis(g, n, ref drawIn);
        }
        DrawRec(valor.hijos[1], g, drawIn, n, fondo);
        // Con un - a la derecha de una división el width de la operación es de la linea
        // que hace de divisor
        DrawSimboloOperador(g, valor.token, rect.X + mensuraSup.Width + SIZEOP / 2,
          (rect.Top + nAjusteMaximo));
      }
      return true;
    }

    /// <summary>
    /// Draws the opening bracket as three lines spanning dY: a 5-pixel slant at each end joined by
    /// a vertical stroke at x.
    /// </summary>
    public static void DrawOpenParentesis(Graphics g, int x, int y, int dY) {
      g.DrawLine(blackPen, x + 5, y, x, y + 5);
      g.DrawLine(blackPen, x, y + 5, x, y + dY - 5);
      g.DrawLine(blackPen, x, y + dY - 5, x + 5, y + dY);
    }

    /// <summary>
    /// Mirror of DrawOpenParentesis, with the slants pointing left from x.
    /// </summary>
    public static void DrawCloseParentesis(Graphics g, int x, int y, int dY) {
      g.DrawLine(blackPen, x - 5, y, x, y + 5);
      g.DrawLine(blackPen, x, y + 5, x, y + dY - 5);
      g.DrawLine(blackPen, x, y + dY - 5, x - 5, y + dY);
    }

    static public bool DrawRec(Parser.ValorStack valor, Graphics g, Rectangle rect, object n, Color fondo) {
      if (valor == null) {
        // The null placeholder matches what GetSizeRec measured for a missing value.
        g.DrawString("''", GetFont(), blackBrush, rect.X, rect.Y);
        return true;
      }
      switch (valor.tipo) {
          case Parser.TokenTipo.TokenNumero:
            double n1 = 0, d1 = 0;
            // Same rewriting into a fraction as in GetSizeRec, so the drawing fits the measured
            // box.
            if (EntradaDouble.bMostrarFracciones && Primos.FraccionSimplificada(valor.valor,
                ref n1, ref d1)) {
              if (d1 != 1.0 && Math.Abs(n1) < VALORMAXFRACCION && Math.Abs(d1) < VALORMAXFRACCION) {
                return DrawRec(new Parser.ValorStack("/", Parser.TokenTipo.TokenOperador,
                        new Parser.ValorStack(n1), new Parser.ValorStack(d1)), g, rect, n, fondo);
              }
            }
            g.DrawString(GetNumber(valor), GetFont(), blackBrush, rect.X, rect.Y);
            return true;
					case Parser.TokenTipo.TokenOperador:
            if ( valor.hijos.Length == 1) {
              // Relamente es una mentira, el - no es un operador unario
							return RenderOperadorUnario(valor, g, rect, n, fondo);
            }
            else
              return RenderOperador(valor, g, rect, n, fondo);
          case Parser.TokenTipo.TokenIdentificador: {
							if (valor.token.ToUpper() == "SQRT") {
								return DrawRec(valor.ReplaceSQRT(), g, rect, n, fondo);
							} else if (valor.token.ToUpper() == "SQ") {
								return DrawRec(valor.ReplaceSQ(), g, rect, n, fondo);
							}
              Size tam = g.MeasureString(valor.token, GetFont()).ToSize();
              // The name is centred vertically in rect, while each argument is bottom-aligned at
              // its measured size and followed by SIZECOMA, with the comma drawn inside that gap.
              g.DrawString(valor.token, GetFont(), blackBrush, rect.X, rect.Y+rect.Height/2-tam.Height/2);
              int pos = rect.X + tam.Width;
              if (valor.hijos != null) {
                DrawOpenParentesis(g, pos, rect.Y, rect.Height);
                pos += SIZEPARENTESIS;
                for (int i = 0; i < valor.hijos.Length; i++) {
                  Parser.ValorStack hijo = valor.hijos[i];
                  Size tam2 = (Size) GetSizeRec(hijo, g, n);
                  Rectangle drawIn = new Rectangle(pos, rect.Y + rect.Height - tam2.Height,
                                                    tam2.Width, tam2.Height);
                  DrawRec(hijo, g, drawIn, n, fondo);
                  pos += tam2.Width + SIZECOMA;
                  if (i < valor.hijos.Length - 1) {
                    g.DrawString(",", GetFont(), blackBrush, pos - 7, rect.Bottom - 18);
                  }
                }
                // The closing bracket goes at rect's right edge, so rect needs the width
                // GetSizeRec gave the call.
                DrawCloseParentesis(g, rect.Right, rect.Y, rect.Height);
              }
              return true;
						}
					case Parser.TokenTipo.TokenExpresion: {
						// Drawn in the reduced format it was measured in.
						SetReduced();
						bool rc = DrawRec(valor.hijos[0], g, rect, n, fondo);
						ReleaseReduced();
						return rc;
					}
					case Parser.TokenTipo.TokenObject: {
              EntradaStack es = valor.GetEntradaStack();
              // Objects draw themselves centred in rect at their own measured size.
              return es.Draw(g, rect, es.GetSize(g, n), Alineacion.AlineacionCentro, n, fondo);
					}
			}
			// Unknown token types draw nothing and report false.
			return false;	
		}

    // Renderiza el valor, los símbolos que representan a funciones no se renderizan
    static public bool Draw(Parser.ValorStack valor, Graphics g, Rectangle rect, SizeClip size, Alineacion a, object n, Color fondo) {
      sizeFont = 0; // Poner la fuente por defecto
			// Pintar en blanco el rectangulo
			using (Brush brushFondo = new SolidBrush(fondo))
				g.FillRectangle(brushFondo, rect);
      // The background fill covers all of rect. The expression is drawn in the box ComputeDrawRect
      // places from size, which is expected to come from GetSize on the same value.
      return DrawRec(valor, g, ComputeDrawRect(rect, size, a), n, fondo);
    }

    /// <summary>
    /// Places a box of the measured size inside world: centred both ways, at the bottom-right
    /// corner, or by default at the bottom-left, and then applies the SizeClip's OffsetRectangle.
    /// For example, a 40 by 20 box centred in a 100 by 60 world at the origin starts at (30, 20).
    /// </summary>
    static public Rectangle ComputeDrawRect(Rectangle world, SizeClip obj, Alineacion a) {
      switch (a) {
          case Alineacion.AlineacionCentro:
            return obj.OffsetRectangle(new Rectangle(world.X + world.Width / 2 - obj.Width / 2,
            world.Y + world.Height / 2 - obj.Height / 2, obj.Width, obj.Height));
          case Alineacion.AlineacionDerecha:
            return obj.OffsetRectangle(new Rectangle(
                  world.X + world.Width - obj.Width,
                  world.Y + world.Height - obj.Height, obj.Width, obj.Height));
          default:
            return obj.OffsetRectangle(new Rectangle(world.X, world.Y + world.Height - obj.Height,
                                                   obj.Width, obj.Height));
      }
    }

  }
}
