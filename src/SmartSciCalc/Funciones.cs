/*
 * Implements the calculator's built-in commands as static methods that each receive the calculator
 * form and work on its stack of EntradaStack entries. A typical command pops its operands with
 * popStack, the former top first. It computes a result through the entries' own operators and
 * methods or through Math, pushes it with pushStack and labels it with the operation. Other
 * commands read or change form settings, named memories, libraries, undo state or the display, or
 * open dialogs. Inverse trigonometric results pass through ConvertAngulo, which reads the static
 * angle mode held by FormCalc. Many commands return the entry they pushed, while commands that
 * only change state return null.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

namespace SmartSciCalc
{
	/// <summary>
	/// Objeto contenedor de las funciones de la calculadora
	/// </summary>
	public class Funciones
	{
		/// <summary>
		/// Adapts a radian result to the current angle mode. It is returned unchanged in radian
		/// mode and goes through FormCalc.DEG in any other mode. In this file it is applied only to
		/// results of Atan, Atan2, Acos, Asin and Arg; the forward functions convert their input
		/// with ToRadianes instead.
		/// </summary>
		public static double ConvertAngulo(double a)
		{
			if (FormCalc.modoAngulo==FormCalc.ModoAngulo.ModoRadianes) return a;
			return FormCalc.DEG(a);
		}

		/// <summary>
		/// op2 is popped first, so it is the former top and the right operand. With 5 then 3
		/// entered, op1 is 5 and op2 is 3. The sum comes from the EntradaStack + operator, and the
		/// label is built from both operands' text.
		/// </summary>
		public static EntradaStack Add(FormCalc form)
		{
			EntradaStack op2 = form.popStack();
			EntradaStack op1 = form.popStack();
			return form.pushStack(op1+op2).SetLabel(op1+"+"+op2);
		}

		/// <summary>
		/// The pop order is the same as in Add, so entering 10 then 4 gives op1 = 10 and op2 = 4,
		/// and the result is 10 - 4 = 6, not -6.
		/// </summary>
		public static EntradaStack Sub(FormCalc form)
		{
			EntradaStack op2 = form.popStack();
			EntradaStack op1 = form.popStack();
			return form.pushStack(op1-op2).SetLabel(op1+"-"+op2);
		}

		public static EntradaStack Mul(FormCalc form)
		{
			EntradaStack op2 = form.popStack();
			EntradaStack op1 = form.popStack();
			return form.pushStack(op1*op2).SetLabel(op1+"*"+op2);
		}

		/// <summary>
		/// Entering 8 then 2 gives 8 / 2 = 4. What a zero divisor yields is left to the entry's
		/// division operator.
		/// </summary>
		public static EntradaStack Div(FormCalc form)
		{
			EntradaStack op2 = form.popStack();
			EntradaStack op1 = form.popStack();
			return form.pushStack(op1/op2).SetLabel(op1+"/"+op2);
		}

		/// <summary>
		/// The operand is converted with its own ToRadianes before Math.Sin. The result is always a
		/// new EntradaDouble, whatever type the operand was; Cos and Tan follow the same pattern.
		/// </summary>
		public static EntradaStack Sin(FormCalc form)
		{
			EntradaStack e = form.popStack();
			return form.pushStack(new EntradaDouble(Math.Sin(e.ToRadianes()))).SetLabel("Sin("+e+")");
		}

		public static EntradaStack Cos(FormCalc form)
		{
			EntradaStack e = form.popStack();
			return form.pushStack(new EntradaDouble(Math.Cos(e.ToRadianes()))).SetLabel("Cos("+e+")");
		}

    public static EntradaStack Tan(FormCalc form)
		{
			EntradaStack e = form.popStack();
			return form.pushStack(new EntradaDouble(Math.Tan(e.ToRadianes()))).SetLabel("Tan("+e+")");
		}

		/// <summary>
		/// The operand is read as a plain double. Math.Atan returns radians in (-π/2, π/2), and
		/// ConvertAngulo then adapts the result to the angle mode.
		/// </summary>
		public static EntradaStack Atan(FormCalc form)
		{
			EntradaStack e = form.popStack();
			return form.pushStack(new EntradaDouble(ConvertAngulo(Math.Atan(e.ToDouble())))).SetLabel("Atan("+e+")");
		}

		/// <summary>
		/// e1, the former top, is passed as Math.Atan2's first argument and e2 beneath it as the
		/// second. The label lists them in that order, and the radian result goes through
		/// ConvertAngulo.
		/// </summary>
		public static EntradaStack Atan2(FormCalc form)
		{
			EntradaStack e1 = form.popStack();
			EntradaStack e2 = form.popStack();
			return form.pushStack(new EntradaDouble(ConvertAngulo(Math.Atan2(e1.ToDouble(),e2.ToDouble())))).SetLabel("Atan2("+e1+","+e2+")");
		}

		/// <summary>
		/// Base-10 logarithm, so 1000 gives 3. As Math.Log10 defines it, zero gives negative
		/// infinity and a negative operand gives NaN; Ln behaves the same way with base e.
		/// </summary>
		public static EntradaStack Log(FormCalc form)
		{
			EntradaStack e = form.popStack();
			return form.pushStack(new EntradaDouble(Math.Log10(e.ToDouble()))).SetLabel("Log10("+e+")");
		}

		public static EntradaStack Ln(FormCalc form)
		{
			EntradaStack e = form.popStack();
			return form.pushStack(new EntradaDouble(Math.Log(e.ToDouble()))).SetLabel("Ln("+e+")");
		}

		/// <summary>
		/// The result comes from EntradaStack's ^ operator applied as op1 ^ op2, where op1 was
		/// entered first and op2 is the former top.
		/// </summary>
		public static EntradaStack Pow(FormCalc form)
		{
			EntradaStack op2 = form.popStack();
			EntradaStack op1 = form.popStack();
			return form.pushStack(op1^op2).SetLabel(op1+"^"+op2);
		}

		/// <summary>
		/// Built from entry operations rather than Math.Sinh, so it works on any entry type that
		/// supports Exp, Neg, subtraction and division. It computes (e^x - e^-x) / 2; for x = 0
		/// that is (1 - 1) / 2 = 0.
		/// </summary>
		public static EntradaStack Sinh(FormCalc form)
		{
			EntradaStack x = form.popStack();
			EntradaStack two = new EntradaDouble(2);
			EntradaStack sinhx = (x.Exp()-x.Neg().Exp())/two;
			return form.pushStack(sinhx).SetLabel("Sinh("+x+")");
		}

		/// <summary>
		/// Same construction with a sum, (e^x + e^-x) / 2, so x = 0 gives (1 + 1) / 2 = 1.
		/// </summary>
		public static EntradaStack Cosh(FormCalc form)
		{
			EntradaStack x = form.popStack();
			EntradaStack two = new EntradaDouble(2);
			EntradaStack coshx = (x.Exp()+x.Neg().Exp())/two;
			return form.pushStack(coshx).SetLabel("Cosh("+x+")");
		}

		/// <summary>
		/// Tanh divides the sinh and cosh formulas; a real number goes to Math.Tanh, as for large
		/// |x| both terms would overflow to infinity and the quotient become NaN instead of ±1.
		/// </summary>
		public static EntradaStack Tanh(FormCalc form)
		{
			EntradaStack x = form.popStack();
			if (x is EntradaDouble)
				return form.pushStack(Math.Tanh(x.ToDouble())).SetLabel("Tanh("+x+")");
			EntradaStack two = new EntradaDouble(2);
			EntradaStack sinhx = (x.Exp()-x.Neg().Exp())/two;
			EntradaStack coshx = (x.Exp()+x.Neg().Exp())/two;
			return form.pushStack(sinhx/coshx).SetLabel("Tanh("+x+")");
		}

		public static EntradaStack Exp(FormCalc form)
		{
			EntradaStack x = form.popStack();
			return form.pushStack(x.Exp()).SetLabel("Exp("+x+")");
		}

		/// <summary>
		/// Works on the double value and sets no label; Floor does the same. Ceil of -2.5 gives -2,
		/// while Floor of it gives -3.
		/// </summary>
		public static EntradaStack Ceil(FormCalc form)
		{
			double x = form.popStack().ToDouble();
			return form.pushStack(new EntradaDouble(Math.Ceiling(x)));
		}

		public static EntradaStack Floor(FormCalc form)
		{
			double x = form.popStack().ToDouble();
			return form.pushStack(new EntradaDouble(Math.Floor(x)));
		}

		public static EntradaStack Sqrt(FormCalc form)
		{
			EntradaStack x = form.popStack();
			return form.pushStack(new EntradaDouble(Math.Sqrt(x.ToDouble()))).SetLabel("Sqrt("+x+")");
		}

		/// <summary>
		/// The label is built from the double x rather than from the popped entry, so it shows the
		/// number's default text.
		/// </summary>
		public static EntradaStack Sq(FormCalc form)
		{
			double x = form.popStack().ToDouble();
			return form.pushStack(new EntradaDouble(x*x)).SetLabel("Sq("+x+")");
		}

		/// <summary>
		/// Math.Acos returns NaN outside [-1, 1]. Its result lies in [0, π] before ConvertAngulo
		/// adapts it.
		/// </summary>
		public static EntradaStack Acos(FormCalc form)
		{
			EntradaStack e = form.popStack();
			return form.pushStack(new EntradaDouble(ConvertAngulo(Math.Acos(e.ToDouble())))).SetLabel("Acos("+e+")");
		}

		/// <summary>
		/// Math.Asin returns NaN outside [-1, 1]. Its result lies in [-π/2, π/2] before
		/// ConvertAngulo adapts it.
		/// </summary>
		public static EntradaStack Asin(FormCalc form)
		{
			EntradaStack e = form.popStack();
			return form.pushStack(new EntradaDouble(ConvertAngulo(Math.Asin(e.ToDouble())))).SetLabel("Asin("+e+")");
		}

		public static EntradaStack ConstE(FormCalc form)
		{
			return form.pushStack(new EntradaDouble(Math.E)).SetLabel("e Number");
		}

		public static EntradaStack ConstPI(FormCalc form)
		{
			return form.pushStack(new EntradaDouble(Math.PI)).SetLabel("pi Number");
		}

		/// <summary>
		/// Computes ln(x + sqrt(1 + x²)) on the double value, and the double is pushed directly; x
		/// = 0 gives ln(1) = 0.
		/// </summary>
		public static EntradaStack Asinh(FormCalc form)
		{
			EntradaStack e = form.popStack();
			double op1 = e.ToDouble();
			return form.pushStack(Math.Log(op1+Math.Sqrt(1+op1*op1))).SetLabel("Asinh("+e+")");
		}

		/// <summary>
		/// Computes 2·ln(sqrt((x+1)/2) + sqrt((x-1)/2)). x = 1 gives 2·ln(1 + 0) = 0, and any x
		/// below 1 makes the second square root NaN.
		/// </summary>
		public static EntradaStack Acosh(FormCalc form)
		{
			EntradaStack e = form.popStack();
			double op1 = e.ToDouble();
			return form.pushStack(2*Math.Log(Math.Sqrt((op1+1)/2.0)+Math.Sqrt((op1-1)/2.0))).SetLabel("Acosh("+e+")");
		}

		/// <summary>
		/// Computes (ln(1+x) - ln(1-x)) / 2. x = 0 gives 0, x = 1 gives positive infinity because
		/// ln(0) is negative infinity, and |x| &gt; 1 gives NaN.
		/// </summary>
		public static EntradaStack Atanh(FormCalc form)
		{
			EntradaStack e = form.popStack();
			double op1 = e.ToDouble();
			return form.pushStack((Math.Log(1+op1)-Math.Log(1-op1))/2).SetLabel("Atanh("+e+")");
		}

		/// <summary>
		/// Converts radians to degrees without looking at the angle mode, so π gives 180. Rad does
		/// the reverse and turns 180 into π.
		/// </summary>
		public static EntradaStack Deg(FormCalc form)
		{
			EntradaStack e = form.popStack();
			double x = e.ToDouble();
			return form.pushStack(new EntradaDouble(x*180.0/Math.PI)).SetLabel("Deg("+e+")");
		}

		public static EntradaStack Rad(FormCalc form)
		{
			EntradaStack e = form.popStack();
			double x = e.ToDouble();
			return form.pushStack(new EntradaDouble(Math.PI*x/180.0)).SetLabel("Rad("+e+")");
		}

		/// <summary>
		/// Reads register 0, the top entry, without popping it, and pushes e.Clone() rather than
		/// the same object.
		/// </summary>
		public static EntradaStack Dup(FormCalc form)
		{
			EntradaStack e = form.GetReg(0);
			return form.pushStack(e.Clone());
		}

		/// <summary>
		/// Removes the top entry and hands it back as the command's result; nothing is pushed.
		/// </summary>
		public static EntradaStack Drop(FormCalc form)
		{
			return form.popStack();
		}

		/// <summary>
		/// Exchanges registers 0 and 1 in place with SetReg, without popping either. A missing
		/// second register is reported as ErrorCalcNoParm before the exchange. The returned entry
		/// is the one that now sits on top.
		/// </summary>
		public static EntradaStack Swap(FormCalc form)
		{
			EntradaStack t = form.GetReg(1);
			if (t == null)
				FormCalc.Error(ErrorCalc.ErrorCalcNoParm,null,"Stack empty");
			form.SetReg(1,form.GetReg(0));
			form.SetReg(0,t);
			return t;
		}

		/// <summary>
		/// Draws from the form's shared Random instance, so the value lies in [0, 1) as
		/// Random.NextDouble gives it.
		/// </summary>
		public static EntradaStack Rand(FormCalc form)
		{
			return form.pushStack(form.random.NextDouble()).SetLabel("Rand");
		}

		/// <summary>
		/// Takes two points either as two entries converted with ToComplex or as four numbers; only
		/// register 0 is type-tested. In the numeric form the top is c1.y, then c1.x, then c2.y,
		/// then c2.x. So entering 0 0 3 4 gives c2 = (0, 0) and c1 = (3, 4).
		/// </summary>
		public static EntradaStack Line(FormCalc form)
		{
			Complex c1,c2;
			if (form.GetReg(0) is Complex)
			{
				c1 = form.popStack().ToComplex();
				c2 = form.popStack().ToComplex();
			}
			else
			{
				c1 = new Complex();
				c2 = new Complex();
				c1.y=(double)form.popStack();
				c1.x=(double)form.popStack();
				c2.y=(double)form.popStack();
				c2.x=(double)form.popStack();
			}
			EntradaLine el = new EntradaLine(c1,c2);
			return form.pushStack(el);
		}

		/// <summary>
		/// Same operand layout as Line; the two points are passed to EntradaBox.
		/// </summary>
		public static EntradaStack Box(FormCalc form)
		{
			Complex c1,c2;
			if (form.GetReg(0) is Complex)
			{
				c1 = form.popStack().ToComplex();
				c2 = form.popStack().ToComplex();
			}
			else
			{
				c1 = new Complex();
				c2 = new Complex();
				c1.y=(double)form.popStack();
				c1.x=(double)form.popStack();
				c2.y=(double)form.popStack();
				c2.x=(double)form.popStack();
			}
			EntradaBox el = new EntradaBox(c1,c2);
			return form.pushStack(el);
		}

		/// <summary>
		/// Same operand layout as Line; the two points are passed to EntradaCircle, which decides
		/// how it reads them.
		/// </summary>
		public static EntradaStack Circle(FormCalc form)
		{
			Complex c1,c2;
			if (form.GetReg(0) is Complex)
			{
				c1 = form.popStack().ToComplex();
				c2 = form.popStack().ToComplex();
			}
			else
			{
				c1 = new Complex();
				c2 = new Complex();
				c1.y=(double)form.popStack();
				c1.x=(double)form.popStack();
				c2.y=(double)form.popStack();
				c2.x=(double)form.popStack();
			}
			EntradaCircle el = new EntradaCircle(c1,c2);
			return form.pushStack(el);
		}

		public static EntradaStack Neg(FormCalc form)
		{
			EntradaStack e = form.popStack();
			return form.pushStack(e.Neg());
		}

		/// <summary>
		/// With a non-empty stack, the top entry is popped and passed, together with the form, to
		/// its own Edit. On an empty stack, a blank Edit dialog opens, and on OK its text is parsed
		/// by EntradaStack.FromString and pushed. Either way the value returned is register 0 read
		/// afterwards, which can be null.
		/// </summary>
		public static EntradaStack Edit(FormCalc form)
		{
			if (form.SizeStack()>0)
			{
				EntradaStack e = form.popStack();
				e.Edit(form);
				form.Refresh();
			}
			else
			{
				Edit dlg = new Edit("",true);
				if (dlg.ShowDialog()==DialogResult.OK)
				{
					form.pushStack(EntradaStack.FromString(dlg.texto));
					form.Refresh();
				}
			}
			return form.GetReg(0);
		}

		/// <summary>
		/// Needs an entry in register 0; without one, ErrorCalcNoParm is reported. The method
		/// returns null in both cases.
		/// </summary>
		public static EntradaStack View(FormCalc form)
		{
			if (form.GetReg(0)!=null)
			{
				// View pushes the entry back once shown.
				form.popStack().View(form);
			}
			else
			{
				FormCalc.Error(ErrorCalc.ErrorCalcNoParm);
			}
			return null;
		}

		public static EntradaStack Factorial(FormCalc form)
		{
			EntradaStack e = form.popStack();
			return form.pushStack(e.Factorial()).SetLabel("Factorial("+e+")");
		}

		/// <summary>
		/// The three tests push 1, -1 or 0, so -7.5 gives -1. The result is read back from register
		/// 0 rather than taken from pushStack.
		/// </summary>
		public static EntradaStack Sgn(FormCalc form)
		{
			double op1 = (double)form.popStack();
			if (op1>0) form.pushStack(1);
			if (op1<0) form.pushStack(-1);
			if (op1==0) form.pushStack(0);
			return form.GetReg(0);
		}

		/// <summary>
		/// Math.Round with no mode argument rounds halves to the even neighbour, so 2.5 gives 2 and
		/// 3.5 gives 4.
		/// </summary>
		public static EntradaStack Round(FormCalc form)
		{
			EntradaStack op1 = form.popStack();
			double n = op1.ToDouble();
			return form.pushStack(Math.Round(n)).SetLabel("Round("+op1+")");
		}

		/// <summary>
		/// Truncates to nd decimals. The top of the stack is the digit count and the value sits
		/// beneath it. For 2.678 with nd = 2: pot = 100, Truncate(267.8) = 267, result 2.67.
		/// </summary>
		public static EntradaStack Trunc(FormCalc form)
		{
			EntradaStack nd = form.popStack();
			EntradaStack n = form.popStack();
			if (!nd.IsInteger())
			{
				FormCalc.Error(ErrorCalc.ErrorCalcNotInteger);
			}
			// A negative digit count truncates to the left of the point. nd = -1 makes pot = 0.1,
			// so 267 becomes Truncate(26.7) / 0.1 = 260.
			double pot = Math.Pow(10,nd.ToInteger());
			double valor = Math.Truncate(pot*n.ToDouble())/pot;
			return form.pushStack(valor).SetLabel("Trunc("+n+","+nd+")");
		}		

		/// <summary>
		/// The top of the stack is the divisor bd and the dividend nd is beneath it.
		/// Math.IEEERemainder can return a value of the other sign than the divisor, and that value
		/// is shifted by bd into the divisor's range. Example: 7 mod 4 gives IEEERemainder(7,4) =
		/// -1, then 4 + -1 = 3; 7 mod -4 gives -1.
		/// </summary>
		public static EntradaStack Mod(FormCalc form)
		{
			EntradaStack bd = form.popStack();
			EntradaStack nd = form.popStack();
			double op1 = bd.ToDouble();
			double n = nd.ToDouble();
			double r = Math.IEEERemainder(n,op1);
			// The shift is skipped when r is 0, so 8 mod 4 stays 0 instead of becoming 4.
			double valor = (r!=0 && (r<0)!=(op1<0))?op1+r:r;
			return form.pushStack(valor).SetLabel("Mod("+nd+","+bd+")");
		}

		/// <summary>
		/// The top entry is the divisor and the entry beneath the dividend, as in Mod.
		/// </summary>
		public static EntradaStack IEEERemainder(FormCalc form)
		{
			EntradaStack bd = form.popStack();
			EntradaStack nd = form.popStack();
			// IEEERemainder rounds the quotient to the nearest integer, taking the even one on
			// ties. 7 and 4 give 7 - 2·4 = -1, and 5 and 2 give 5 - 2·2 = 1.
			double valor = Math.IEEERemainder((double)nd,(double)bd);
			return form.pushStack(valor).SetLabel("IEEERemainder("+nd+","+bd+")");
		}		

		/// <summary>
		/// The entry is read as a double, so the reciprocal is always a real number: 4 gives 0.25,
		/// and 0 gives infinity.
		/// </summary>
		public static EntradaStack Inv(FormCalc form)
		{
			EntradaStack op1 = form.popStack();
			return form.pushStack(1.0/(double)op1).SetLabel("Inv("+op1+")");
		}

		/// <summary>
		/// op1, the former top, is the exponent, and op2 beneath it is the factor. Entering 3 then
		/// 2 gives 3 · 10² = 300. No label is set.
		/// </summary>
		public static EntradaStack Eleve10(FormCalc form)
		{
			EntradaStack op1 = form.popStack();
			EntradaStack op2 = form.popStack();
			return form.pushStack((double)op2*Math.Pow(10,(double)op1));
		}

		/// <summary>
		/// Both entries are cast to long before the bitwise operation, and the result is an
		/// EntradaInteger. 12 and 10 give 1100 &amp; 1010 = 1000, which is 8. The label lists the
		/// former top first; Or gives 14 and Xor gives 6 for the same pair.
		/// </summary>
		public static EntradaStack And(FormCalc form)
		{
			long op1 = (long)form.popStack();
			long op2 = (long)form.popStack();
			return form.pushStack(new EntradaInteger(op1 & op2)).SetLabel("And("+op1+","+op2+")");
		}

		public static EntradaStack Or(FormCalc form)
		{
			long op1 = (long)form.popStack();
			long op2 = (long)form.popStack();
			return form.pushStack(new EntradaInteger(op1 | op2)).SetLabel("Or("+op1+","+op2+")");
		}

		public static EntradaStack Xor(FormCalc form)
		{
			long op1 = (long)form.popStack();
			long op2 = (long)form.popStack();
			return form.pushStack(new EntradaInteger(op1 ^ op2)).SetLabel("Xor("+op1+","+op2+")");
		}

		/// <summary>
		/// Shifts by exactly one bit, so 5 becomes 10.
		/// </summary>
		public static EntradaStack Shl(FormCalc form)
		{
			long op1 = (long)form.popStack();
			return form.pushStack(new EntradaInteger(op1 << 1)).SetLabel("Shl("+op1+")");
		}

		/// <summary>
		/// On a long, &gt;&gt; shifts arithmetically and keeps the sign, so 5 becomes 2 and -5
		/// becomes -3.
		/// </summary>
		public static EntradaStack Shr(FormCalc form)
		{
			long op1 = (long)form.popStack();
			return form.pushStack(new EntradaInteger(op1 >> 1)).SetLabel("Shr("+op1+")");
		}

		/// <summary>
		/// Creates the EntradaLapso without a start argument, unlike Lapso, which passes the
		/// DateTime held by an entry.
		/// </summary>
		public static EntradaStack Timer(FormCalc form)
		{
			return form.pushStack(new EntradaLapso());
		}

		public static EntradaStack UtcNow(FormCalc form)
		{
			return form.pushStack(new EntradaDateTime(System.DateTime.UtcNow)).SetLabel("UTC Now");
		}

		/// <summary>
		/// The name comes from popNombre and is looked up in upper case in form.memorias. The
		/// command pushes 1 or 0 rather than a boolean entry.
		/// </summary>
		public static EntradaStack IsVar(FormCalc form)
		{
			string memoria = form.popNombre();
			return form.pushStack(form.memorias.Contains(memoria.ToUpper()) ?1 : 0);
		}

		/// <summary>
		/// Uses EntradaDateTime's parameterless constructor, while UtcNow passes DateTime.UtcNow
		/// explicitly.
		/// </summary>
		public static EntradaStack Now(FormCalc form)
		{
			return form.pushStack(new EntradaDateTime()).SetLabel("Now");
		}

		/// <summary>
		/// Pops six integers, top first, into d[0]..d[5]. They are then read in reverse as year,
		/// month, day, hour, minute and second, so the year is entered first and the second last.
		/// Out-of-range parts make the DateTime constructor throw ArgumentOutOfRangeException.
		/// </summary>
		public static EntradaStack DateTime(FormCalc form)
		{
			int[] d = new int[6];
			for (int i=0;i<6;i++)
			{
				d[i] = (int)form.popStack();
			}
			return form.pushStack(new EntradaDateTime(new System.DateTime(d[5],d[4],d[3],d[2],d[1],d[0]))).SetLabel("DateTime");
		}

		/// <summary>
		/// Same reversal with four values entered as days, hours, minutes and seconds, the seconds
		/// on top. Entering 1 2 3 4 builds one day, 2 hours, 3 minutes and 4 seconds.
		/// </summary>
		public static EntradaStack TimeSpan(FormCalc form)
		{
			int[] d = new int[4];
			for (int i=0;i<4;i++)
			{
				d[i] = (int)form.popStack();
			}
			return form.pushStack(new EntradaTimeSpan(new System.TimeSpan(d[3],d[2],d[1],d[0]))).SetLabel("TimeSpan");
		}

		/// <summary>
		/// Pops the entry and lets its own Expand act on the form. Nothing is pushed here, and the
		/// method returns null.
		/// </summary>
		public static EntradaStack Expand(FormCalc form)
		{
			EntradaStack e = form.popStack();
			e.Expand(form);
			return null;
		}

		/// <summary>
		/// Pushes the DayOfWeek enum as an int, 0 for Sunday through 6 for Saturday. Any other
		/// entry type is reported as ErrorCalcInvalidParameter.
		/// </summary>
		public static EntradaStack DayOfWeek(FormCalc form)
		{
			EntradaStack e = form.popStack();
			if (e is EntradaDateTime)
			{
				EntradaDateTime d = (EntradaDateTime)e;
				return form.pushStack((int)d.dateTime.DayOfWeek).SetLabel("DayOfWeek");
			}
			else FormCalc.Error(ErrorCalc.ErrorCalcInvalidParameter,e,"DateTime expected");
			return null;
		}

		/// <summary>
		/// Pushes the day within the year, 1 to 366. Non-DateTime entries are reported as in
		/// DayOfWeek.
		/// </summary>
		public static EntradaStack DayOfYear(FormCalc form)
		{
			EntradaStack e = form.popStack();
			if (e is EntradaDateTime)
			{
				EntradaDateTime d = (EntradaDateTime)e;
				return form.pushStack(d.dateTime.DayOfYear).SetLabel("DayOfYear");
			}
			else FormCalc.Error(ErrorCalc.ErrorCalcInvalidParameter,e,"DateTime expected");
			return null;
		}

		public static EntradaStack Lapso(FormCalc form)
		{
			EntradaStack e = form.popStack();
			if (e is EntradaDateTime)
			{
				EntradaDateTime d = (EntradaDateTime)e;
				return form.pushStack(new EntradaLapso(d.dateTime));
			}
			else FormCalc.Error(ErrorCalc.ErrorCalcInvalidParameter,e,"DateTime expected");
			return null;
		}

		/// <summary>
		/// An unknown name does not fail. It pushes a symbolic expression holding the identifier,
		/// labelled as a recall, so the name can take part in algebra. A known name pushes the
		/// stored entry.
		/// </summary>
		public static EntradaStack Rcl(FormCalc form, string nombre)
		{
			EntradaStack v = (EntradaStack)form.memorias[nombre];
			if (v==null)
			{
				return form.pushStack(new EntradaExpresion(new Parser.ValorStack(nombre,Parser.TokenTipo.TokenIdentificador))).SetLabel("'"+nombre+"' Rcl");
			}
			else
			{
				return form.pushStack(v);
			}
		}

		public static EntradaStack ToExpresion(FormCalc form)
		{
			FormCalc.Error(ErrorCalc.ErrorCalcNotAFunction);
			return null;
		}

		/// <summary>
		/// The memory name comes from form.parameterFunction, which must hold a string, and not
		/// from the stack. Only the value is popped before AddMemoria stores it.
		/// </summary>
		public static EntradaStack StoMem(FormCalc form)
		{
			string nombre = (string)form.parameterFunction;
			EntradaStack e = form.popStack();
			form.AddMemoria(nombre,e);
			return e;
		}

		/// <summary>
		/// Unlike Rcl, a missing name is reported as ErrorCalcEmptyEntry together with the name,
		/// instead of pushing a symbolic value. The method returns null even when it succeeds.
		/// </summary>
		public static EntradaStack RclMem(FormCalc form)
		{
			string nombre = (string)form.parameterFunction;
			EntradaStack e = (EntradaStack)form.memorias[nombre];
			if (e!=null) 
				form.pushStack(e).SetLabel("'"+nombre+"' Rcl");
			else 
				FormCalc.Error(ErrorCalc.ErrorCalcEmptyEntry,null,nombre);
			return null;
		}

		/// <summary>
		/// Pushes the name from parameterFunction as an expression without looking it up in memory.
		/// </summary>
		public static EntradaStack VarMem(FormCalc form)
		{
			string nombre = (string)form.parameterFunction;
			EntradaStack e = new EntradaExpresion(nombre);
			form.pushStack(e).SetLabel("'"+nombre+"' var");
			return e;
		}

		/// <summary>
		/// Stack order is value below and name on top. The top is turned into an expression, and
		/// IsNombre fills nombre through ref. Anything other than a plain name is reported as
		/// ErrorCalcNotAName before the value is popped.
		/// </summary>
		public static EntradaStack StoVar(FormCalc form)
		{
			string nombre = "";
			EntradaExpresion nombred = form.popStack().AsExpresion();
			if (nombred==null || !nombred.IsNombre(ref nombre)) 
			{
				FormCalc.Error(ErrorCalc.ErrorCalcNotAName);
			}
			EntradaStack e = form.popStack();
			form.AddMemoria(nombre,e);
			return e;
		}

		/// <summary>
		/// Applies the same name check and then looks the name up through GetMemoria; a name with
		/// no stored value is reported as ErrorCalcNotValue.
		/// </summary>
		public static EntradaStack RclVar(FormCalc form)
		{
			string nombre="";
			EntradaExpresion nombred = form.popStack().AsExpresion();
			if (nombred==null || !nombred.IsNombre(ref nombre)) 
			{
				FormCalc.Error(ErrorCalc.ErrorCalcNotAName);
			}
			EntradaStack e = form.GetMemoria(nombre);
			if (e!=null)
			{
				return form.pushStack(e);
			}
			else 
			{
				FormCalc.Error(ErrorCalc.ErrorCalcNotValue);
			}
			return null;
		}

		/// <summary>
		/// Applies the same name check as StoVar, then DelMemoria removes the entry. Nothing is
		/// pushed.
		/// </summary>
		public static EntradaStack Erase(FormCalc form)
		{
			string nombre="";
			EntradaExpresion nombred = form.popStack().AsExpresion();
			if (nombred==null || !nombred.IsNombre(ref nombre)) 
			{
				FormCalc.Error(ErrorCalc.ErrorCalcNotAName);
			}
			form.DelMemoria(nombre);
			return null;
		}

		/// <summary>
		/// Pushes 0 without popping anything; Integ does the same.
		/// </summary>
		public static EntradaStack Derv(FormCalc form)
		{
			return form.pushStack(0);
		}

		/// <summary>
		/// Builds the tree Derv(x, X): an identifier node whose two children are the popped operand
		/// and the variable X. The tree is pushed as an expression and then handed to Simplify,
		/// which uses parameterFunction, or BASIC, as its level.
		/// </summary>
		public static EntradaStack DervX(FormCalc form)
		{
			Parser.ValorStack x = form.popStack().AsValorStack();
			Parser.ValorStack dervX = new Parser.ValorStack("Derv",Parser.TokenTipo.TokenIdentificador);
			dervX.hijos = new Parser.ValorStack[2];
			dervX.hijos[0] = x;
			dervX.hijos[1] = new Parser.ValorStack("X",Parser.TokenTipo.TokenIdentificador);
			form.pushStack(new EntradaExpresion(dervX)).SetLabel("Derv("+x+")");
			return Simplify(form);
		}

    public static EntradaStack Integ(FormCalc form)
		{
			return form.pushStack(0);
		}

		/// <summary>
		/// Same construction with an Integ node; the local variable keeps the name dervX.
		/// </summary>
		public static EntradaStack IntegX(FormCalc form)
		{
			Parser.ValorStack x = form.popStack().AsValorStack();
			Parser.ValorStack dervX = new Parser.ValorStack("Integ",Parser.TokenTipo.TokenIdentificador);
			dervX.hijos = new Parser.ValorStack[2];
			dervX.hijos[0] = x;
			dervX.hijos[1] = new Parser.ValorStack("X",Parser.TokenTipo.TokenIdentificador);
			form.pushStack(new EntradaExpresion(dervX)).SetLabel("Integ("+x+")");
			return Simplify(form);
		}

		/// <summary>
		/// Any exception from form.Redo is caught and ignored, and the method returns null. _Undo
		/// handles PopUndo the same way.
		/// </summary>
		public static EntradaStack Redo(FormCalc form)
		{
			try
			{
				form.Redo();
			}
			catch(Exception)
			{
			}
			return null;
		}

		public static EntradaStack _Undo(FormCalc form)
		{
			try
			{
				form.PopUndo();
			}
			catch(Exception)
			{
			}
			return null;
		}

		public static EntradaStack StartExpression(FormCalc form)
		{
			return form.pushStack((EntradaExpresion)form.popStack().AsExpresion());
		}

		/// <summary>
		/// Stack order is formula below and name on top. The name is checked with IsNombre only
		/// after both pops. The new Funcion pairs the formula with the name expression, and it is
		/// both pushed and returned.
		/// </summary>
		public static EntradaStack CreateFunc(FormCalc form)
		{
			string nombre = "";
			EntradaExpresion nombred = form.popStack().AsExpresion();
			EntradaExpresion formuladef = form.popStack().AsExpresion();
			if (!nombred.IsNombre(ref nombre)) 
			{
				FormCalc.Error(ErrorCalc.ErrorCalcNotAName);
			}
			Funcion f = new Funcion(formuladef,nombred);
			form.pushStack(f);
			return f;
		}

		/// <summary>
		/// If the top is neither a Funcion nor a Picture, the variable X is pushed as a name.
		/// Draw's expression branch then calls CreateFunc, which takes the entry beneath as the
		/// formula in X.
		/// </summary>
		public static EntradaStack DrawX(FormCalc form)
		{
			if (!(form.GetReg(0) is Funcion) && !(form.GetReg(0) is Picture))
			{
				form.pushStack(new EntradaExpresion("X"));
			}
			return Draw(form);
		}

		/// <summary>
		/// Chooses by the type of register 0. A Funcion is wrapped in a new Picture, a Picture is
		/// reused, and an EntradaArray becomes a new picture's objects. An expression is first
		/// turned into a Funcion by CreateFunc, which pops the name and formula and pushes the
		/// function, and is then added. The picture is pushed before Show, so it stays on the
		/// stack.
		/// </summary>
		public static EntradaStack Draw(FormCalc form)
		{
			Picture p = null;
			if (form.GetReg(0) is Funcion)
			{
				p = new Picture();
				p.Add((Funcion)form.popStack());
			}
			else if(form.GetReg(0) is Picture)
			{
				p = (Picture)form.popStack();
			}
			else if (form.GetReg(0) is EntradaArray)
			{
				p = new Picture();
				p.objetos = (EntradaArray)form.popStack();
			}
			else if (form.GetReg(0).IsExpresion())
			{
				p = new Picture();
				CreateFunc(form);
				p.Add((Funcion)form.popStack());
			}
			if (p==null)
			{
				FormCalc.Error(ErrorCalc.ErrorCalcNotAFunction);
			}
			EntradaStack ret = form.pushStack(p);
			p.Show(form);
			return ret;
		}

		/// <summary>
		/// The key or index is the former top, op1, and the container lies beneath it. The
		/// container's Get result replaces both entries.
		/// </summary>
		public static EntradaStack Get(FormCalc form)
		{
			EntradaStack op1 = form.popStack();
			EntradaStack op2 = form.popStack();
			return form.pushStack(op2.Get(op1));
		}

		/// <summary>
		/// The stack holds container, then op2, then op1 on top. Set mutates the container in place;
		/// an array, matrix or vector is pushed back, as the stack and memories hand out copies of
		/// them, while maps and forms are shared and push nothing.
		/// </summary>
		public static EntradaStack Set(FormCalc form)
		{
			EntradaStack op1 = form.popStack();
			EntradaStack op2 = form.popStack();
			EntradaStack op3 = form.popStack();
			op3.Set(op1,op2);
			if (op3 is EntradaArray || op3 is Matrix || op3 is Vector)
				return form.pushStack(op3);
			return null;
		}

		/// <summary>
		/// Both entries must be EntradaUnidad, otherwise the cast throws InvalidCastException. The
		/// target units are on top, and the entry beneath takes them. The label shows that entry's
		/// text from before the change.
		/// </summary>
		public static EntradaStack Convert(FormCalc form)
		{
			EntradaUnidad op1 = (EntradaUnidad)form.popStack();
			EntradaUnidad op2 = (EntradaUnidad)form.popStack();
			string label = op2.ToString();
			op2.units = op1.units;
			return form.pushStack(op2).SetLabel(label);
		}

		/// <summary>
		/// Uses EntradaStack's &gt; operator, as Lesser uses &lt;. Equal, Distinct, GreaterEqual
		/// and LesserEqual go through Op with the operator given as text. In every case op1 was
		/// entered first.
		/// </summary>
		public static EntradaStack Greater(FormCalc form)
		{
			EntradaStack op2 = form.popStack();
			EntradaStack op1 = form.popStack();
			return form.pushStack((op1>op2)).SetLabel(op1+">"+op2);
		}

		public static EntradaStack Lesser(FormCalc form)
		{
			EntradaStack op2 = form.popStack();
			EntradaStack op1 = form.popStack();
			return form.pushStack((op1<op2)).SetLabel(op1+"<"+op2);
		}

		public static EntradaStack Equal(FormCalc form)
		{
			EntradaStack op2 = form.popStack();
			EntradaStack op1 = form.popStack();
			return form.pushStack(op1.Op("=",op2)).SetLabel(op1+"="+op2);
		}

		public static EntradaStack Distinct(FormCalc form)
		{
			EntradaStack op2 = form.popStack();
			EntradaStack op1 = form.popStack();
			return form.pushStack(op1.Op("<>",op2)).SetLabel(op1+"<>"+op2);
		}

		public static EntradaStack GreaterEqual(FormCalc form)
		{
			EntradaStack op2 = form.popStack();
			EntradaStack op1 = form.popStack();
			return form.pushStack(op1.Op(">=",op2)).SetLabel(op1+">="+op2);
		}

		public static EntradaStack LesserEqual(FormCalc form)
		{
			EntradaStack op2 = form.popStack();
			EntradaStack op1 = form.popStack();
			return form.pushStack(op1.Op("<=",op2)).SetLabel(op1+"<="+op2);
		}

		/// <summary>
		/// Pushes an empty array but returns null rather than the array.
		/// </summary>
		public static EntradaStack EmptyArray(FormCalc form)
		{
			form.pushStack(new EntradaArray()).SetLabel("Array");
			return null;
		}

		/// <summary>
		/// Stack order is array below and new element on top. The element is appended to the
		/// array's entradas, and the array is pushed back.
		/// </summary>
		public static EntradaStack AddArray(FormCalc form)
		{
			EntradaStack e = form.popStack();
			EntradaArray array = (EntradaArray)form.popStack();
			array.entradas.Add(e);
			form.pushStack(array);
			return array;
		}

		/// <summary>
		/// The index is on top and the array beneath it; the index is truncated to int, and
		/// entradas[i] is pushed. The array is returned but not pushed back, so it leaves the
		/// stack.
		/// </summary>
		public static EntradaStack NthArray(FormCalc form)
		{
			int i = (int)form.popStack().ToDouble();
			EntradaArray array = (EntradaArray)form.popStack();
			form.pushStack((EntradaStack)array.entradas[i]);
			return array;
		}

		public static EntradaStack Size(FormCalc form)
		{
			EntradaStack obj = form.popStack();
			EntradaStack size = obj.Size();
			return form.pushStack(size);
		}

		/// <summary>
		/// Pushes the .NET class name of the popped entry as a string, so a plain real gives
		/// EntradaDouble.
		/// </summary>
		public static EntradaStack GetType(FormCalc form)
		{
			EntradaStack obj = form.popStack();
			return form.pushStack(new EntradaString(obj.GetType().Name));
		}

		public static EntradaStack RemoveArray(FormCalc form)
		{
			double i = form.popStack().ToDouble();
			EntradaArray array = (EntradaArray)form.popStack();
			array.entradas.RemoveAt((int)i);
			form.pushStack(array);
			return array;
		}

		/// <summary>
		/// Stack order is array, index, then element on top. An index equal to the current count
		/// appends the element at the end.
		/// </summary>
		public static EntradaStack InsertArray(FormCalc form)
		{
			EntradaStack e = form.popStack();
			int i = (int)form.popStack().ToDouble();
			EntradaArray array = (EntradaArray)form.popStack();
			array.entradas.Insert(i,e);
			form.pushStack(array);
			return array;
		}

		public static EntradaStack Version(FormCalc form)
		{
			return form.pushStack(new EntradaString("Zed's calc version 1.5"));
		}

		/// <summary>
		/// The level is form.parameterFunction when it is set and BASIC otherwise. The return value
		/// of e.Simplify is not used; e itself is pushed back with the label Simplify.
		/// </summary>
		public static EntradaStack Simplify(FormCalc form)
		{
			EntradaStack e = form.popStack();
			string level;
			if (form.parameterFunction!=null)
			{
				level = (string)form.parameterFunction;
			}
			else
			{
				level = "BASIC";
			}
			e.Simplify(form, level);
			form.pushStack(e).SetLabel("Simplify");
			return e;
		}

		public static EntradaStack Type(FormCalc form)
		{
			form.TypeTextoEntrada((string)form.parameterFunction);
			return null;
		}

		public static EntradaStack RootFun(FormCalc form, Funcion f, double valor)
		{
			return form.pushStack(f.Root(form,valor)).SetLabel("Root");
		}

		/// <summary>
		/// The count is on top and the elements are beneath it, the first one entered deepest. The
		/// array is first filled with count nulls so that the reverse loop can assign by index.
		/// With a b c 3 entered, c is popped into slot 2 and a into slot 0, which keeps the entry
		/// order.
		/// </summary>
		public static EntradaStack CreateArray(FormCalc form)
		{
			int arraySize = (int)form.popStack().ToDouble();
			EntradaArray array = new EntradaArray();			
			for (int entrada=0;entrada<arraySize;entrada++)
			{
				array.Add(null);
			}
			for (int entrada=0;entrada<arraySize;entrada++)
			{
				array.entradas[arraySize-entrada-1] = form.popStack();
			}
			form.pushStack(array);
			return array;
		}

		/// <summary>
		/// Accepts either two integers, columns on top and rows beneath, or one array holding
		/// columns at index 0 and rows at index 1. Any other input is reported as
		/// ErrorCalcInvalidDim.
		/// </summary>
		public static EntradaStack NewMatrix(FormCalc form)
		{
			int columnas=0,filas=0;
			EntradaStack param = form.popStack();
			if (param.IsInteger())
			{
				columnas = (int)param;
				filas = (int)form.popStack();
			}
			else if (param is EntradaArray)
			{
				EntradaArray dims=(EntradaArray)param;
				columnas = (int)dims[0];
				filas = (int)dims[1];
			}
			else
			{
				FormCalc.Error(ErrorCalc.ErrorCalcInvalidDim);
			}
			Matrix mat = new Matrix(filas,columnas);
			return form.pushStack(mat).SetLabel("Matrix");
		}

		/// <summary>
		/// Imaginary part on top, real part beneath, so entering 3 then 4 gives x = 3 and y = 4.
		/// </summary>
		public static EntradaStack NewComplex(FormCalc form)
		{
			double y = (double)form.popStack();
			double x = (double)form.popStack();
			return form.pushStack(new Complex(x,y)).SetLabel("Complex");
		}

		public static EntradaStack Abs(FormCalc form)
		{
			EntradaStack e = form.popStack();
			return form.pushStack(e.Abs()).SetLabel("Abs("+e+")");
		}

		/// <summary>
		/// The entry's Arg is read as a double and adapted to the angle mode by ConvertAngulo.
		/// </summary>
		public static EntradaStack Arg(FormCalc form)
		{
			EntradaStack e = form.popStack();
			return form.pushStack(ConvertAngulo(e.Arg().ToDouble())).SetLabel("Arg("+e+")");
		}

		/// <summary>
		/// Replaces the whole stack with the array's elements. Clear empties the stack, then
		/// pushing from the last index down leaves element 0 on top, which rebuilds the layout that
		/// Stack records.
		/// </summary>
		public static EntradaStack SetStack(FormCalc form)
		{
			EntradaArray dato = (EntradaArray)form.popStack();
			Clear(form);
			for (int i=dato.Count()-1;i>=0;i--)
			{
				form.pushStack(dato[i]);
			}
			return null;
		}

		/// <summary>
		/// Adds every register to a new array, element i holding register i, so element 0 is the
		/// top. The array is pushed on top of the unchanged stack.
		/// </summary>
		public static EntradaStack Stack(FormCalc form)
		{
			EntradaArray contenido = new EntradaArray();
			for (int i=0;i<form.SizeStack();i++)
			{
				contenido.Add(form.GetReg(i));
			}
			return form.pushStack(contenido).SetLabel("Stack contents");
		}

		/// <summary>
		/// The index counts from 0 at the entry just below it, as in the array Stack makes; once
		/// the index is popped that entry is register i.
		/// </summary>
		public static EntradaStack StackNth(FormCalc form)
		{
			EntradaStack i = form.popStack();
			return form.pushStack(form.GetReg(i.ToInteger()).Clone()).SetLabel("Stack ["+i+"]");
		}

		/// <summary>
		/// Columns on top, rows beneath, and filas·columnas cells below them in row-major order.
		/// The loops fill from the last cell backward, so with 1 2 3 4 2 2 entered, 4 goes to (1,1)
		/// and 1 to (0,0).
		/// </summary>
		public static EntradaStack ToMatrix(FormCalc form)
		{
			int columnas = (int)form.popStack();
			int filas = (int)form.popStack();
			Matrix m = new Matrix(filas,columnas);
			for (int fila=filas-1;fila>=0;fila--)
			{
				for (int columna=columnas-1;columna>=0;columna--)
				{
					m.Set(fila,columna,form.popStack());
				}
			}
			return form.pushStack(m).SetLabel("Matrix");
		}

		/// <summary>
		/// Pops one size d and creates a d by d Matrix. What the cells hold is decided by the
		/// Matrix constructor.
		/// </summary>
		public static EntradaStack Ident(FormCalc form)
		{
			int d = (int)form.popStack();
			return form.pushStack(new Matrix(d,d)).SetLabel("Identity("+d+")");
		}

		/// <summary>
		/// The count is on top. The elements are filled from the last index down, so the first one
		/// entered becomes index 0.
		/// </summary>
		public static EntradaStack NewVector(FormCalc form)
		{
			int d = (int)form.popStack();
			Vector m = new Vector(d);
			for (int i=d-1;i>=0;i--)
			{
				m.Set(i,form.popStack());
			}
			return form.pushStack(m).SetLabel("Vector");
		}

		public static EntradaStack SetStd(FormCalc form)
		{
			FormCalc.SetStd();
			return null;
		}

		public static EntradaStack SetPrecis(FormCalc form)
		{
			FormCalc.SetPrecis((int)form.popStack());
			form.Refresh();
			return null;
		}

		public static EntradaStack SetFix(FormCalc form)
		{
			FormCalc.SetFix((int)form.popStack());
			return null;
		}

		/// <summary>
		/// Any non-zero integer turns fraction display on. The choice is stored under FRAC in
		/// form.key, and then the menu checks and the display are refreshed.
		/// </summary>
		public static EntradaStack SetFractions(FormCalc form)
		{
			EntradaDouble.bMostrarFracciones = form.popStack().ToInteger()!=0;
			form.key.SetValue("FRAC",EntradaDouble.bMostrarFracciones?1:0);
			form.SetChecks();
			form.Redraw();
			return null;
		}

		public static EntradaStack GetFractions(FormCalc form)
		{
			EntradaStack e = new EntradaInteger((EntradaDouble.bMostrarFracciones ? 1 : 0));
			form.pushStack(e);
			return e;
		}

		/// <summary>
		/// Passes true to SetMathExpr when the popped value is 0. GetExpressionMode pushes 0 when
		/// StackView.bDrawStrings is set and 1 otherwise.
		/// </summary>
		public static EntradaStack SetExpressionMode(FormCalc form)
		{
			form.SetMathExpr(form.popStack().ToInteger()==0);
			return null;
		}

		public static EntradaStack GetExpressionMode(FormCalc form)
		{
			EntradaStack e = new EntradaInteger((StackView.bDrawStrings ? 0 : 1));
			form.pushStack(e);
			form.indicadores.Refresh();
			form.Refresh();
			return e;
		}

		public static EntradaStack SetSci(FormCalc form)
		{
			FormCalc.SetSci((int)form.popStack());
			form.Refresh();
			return null;
		}

		/// <summary>
		/// Runs the RAD menu click handler so the state changes as if the menu item were chosen.
		/// SetDeg does the same with the DEG handler.
		/// </summary>
		public static EntradaStack SetRad(FormCalc form)
		{
			form.menuItemRAD_Click(form,null);
			form.Refresh();
			return null;
		}

		/// <summary>
		/// r is on top and n beneath it. The command computes n! / (r!·(n-r)!) from each entry's
		/// Factorial read as a double. n = 5 and r = 2 give 120 / (2·6) = 10.
		/// </summary>
		public static EntradaStack Comb(FormCalc form)
		{
			EntradaStack r = form.popStack();
			EntradaStack n = form.popStack();
			double n1 = (double)n.Factorial();
			double r1 = (double)r.Factorial();
			double nr1 = (double)(n-r).Factorial();
			return form.pushStack(n1/(r1*nr1));
		}

		public static EntradaStack SetDeg(FormCalc form)
		{
			form.menuItemDEG_Click(form,null);
			return null;
		}

		public static EntradaStack SetBase(FormCalc form)
		{
			FormCalc.SetBase((int)form.popStack());
			return null;
		}

		/// <summary>
		/// Pushes 1 when the mode is ModoSexagesimal and 0 otherwise; GetRad pushes 1 only in
		/// ModoRadianes.
		/// </summary>
		public static EntradaStack GetDeg(FormCalc form)
		{
			return form.pushStack(new EntradaDouble((FormCalc.modoAngulo==FormCalc.ModoAngulo.ModoSexagesimal ? 1 : 0)));
		}

		public static EntradaStack GetRad(FormCalc form)
		{
			return form.pushStack(new EntradaDouble((FormCalc.modoAngulo!=FormCalc.ModoAngulo.ModoRadianes ? 0 : 1)));
		}

		public static EntradaStack GetBase(FormCalc form)
		{
			return form.pushStack(new EntradaDouble(FormCalc.baseNumerica));
		}

		public static EntradaStack SetAlgebraic(FormCalc form)
		{
			form.SetModoAlgebraico(true);
			return null;
		}

		public static EntradaStack SetRpn(FormCalc form)
		{
			form.SetModoAlgebraico(false);
			return null;
		}

		public static EntradaStack GetAlgebraic(FormCalc form)
		{
			return form.pushStack(new EntradaDouble((form.modoAlgebraico ? 1 : 0)));
		}

		public static EntradaStack GetRpn(FormCalc form)
		{
			return form.pushStack(new EntradaDouble((form.modoAlgebraico ? 0 : 1)));
		}

		public static EntradaStack Map(FormCalc form)
		{
			return form.pushStack(new EntradaMap());
		}

		/// <summary>
		/// The starting value is on top. If a Funcion lies beneath it, its root is sought directly.
		/// Otherwise the stack must hold the variable name with the formula above it, and a Funcion
		/// is built from them. A variable that is not a name is reported as ErrorCalcNotAName.
		/// </summary>
		public static EntradaStack Root(FormCalc form)
		{
			double initial = form.popStack().ToDouble();
			if (form.GetReg(0) is Funcion)
			{
				return RootFun(form, (Funcion)form.popStack(),initial);
			}
			else
			{
				EntradaExpresion f = (EntradaExpresion)form.popStack();
				EntradaExpresion x = (EntradaExpresion)form.popStack();
				if (!x.IsNombre())
				{
					FormCalc.Error(ErrorCalc.ErrorCalcNotAName, x);
				}
				Funcion fun = new Funcion(f,x);
				return RootFun(form, fun, initial);
			}
		}

		/// <summary>
		/// Builds an array with one name expression per key in form.memorias, in the table's
		/// enumeration order. The stored values are not included.
		/// </summary>
		public static EntradaStack Memory(FormCalc form)
		{
			EntradaArray mem  = new EntradaArray();
			foreach(string nombre in form.memorias.Keys)
			{
				EntradaExpresion ex = new EntradaExpresion(new Parser.ValorStack(new Parser.Token(Parser.TokenTipo.TokenIdentificador,nombre),null));
				mem.Add(ex);
			}
			return form.pushStack(mem).SetLabel("Memory state");
		}

		public static EntradaStack Erf(FormCalc form)
		{
			EntradaStack val = form.popStack();
			return form.pushStack(Statistic.Erf(val.ToDouble())).SetLabel("Erf("+val+")");
		}

		public static EntradaStack Erfc(FormCalc form)
		{
			EntradaStack val = form.popStack();
			return form.pushStack(Statistic.Erfc(val.ToDouble())).SetLabel("Erfc("+val+")");
		}

		public static EntradaStack Back(FormCalc form)
		{
			form.FuncionGrupoBack();
			return null;
		}

		public static EntradaStack Normal(FormCalc form)
		{
			EntradaStack val = form.popStack();
			return form.pushStack(Statistic.Normal(val.ToDouble())).SetLabel("Normal("+val+")");
		}

		/// <summary>
		/// Any entry is turned into a Complex by ToComplex; Re pushes its x part and Img its y
		/// part.
		/// </summary>
		public static EntradaStack Re(FormCalc form)
		{
			Complex val = form.popStack().ToComplex();
			return form.pushStack(val.x).SetLabel("Real("+val+")");
		}

		public static EntradaStack Img(FormCalc form)
		{
			Complex val = form.popStack().ToComplex();
			return form.pushStack(val.y).SetLabel("Imaginary("+val+")");
		}

		public static EntradaStack IsInteger(FormCalc form)
		{
			EntradaStack p = form.popStack();
			double val = (p.IsInteger() ? 1 : 0);
			return form.pushStack(val);
		}

		/// <summary>
		/// The first character of textoEntrada decides how the input is handled, so the text must
		/// not be empty. Text starting with -&gt; goes to EvalFunction. Text starting with a quote,
		/// [, { or « is parsed as a literal and pushed. Anything else is wrapped in single quotes,
		/// parsed, and evaluated when it is an expression. The evaluated value is returned, not
		/// pushed here.
		/// </summary>
		public static EntradaStack EnterExpression(FormCalc form)
		{
			char f = form.textoEntrada[0];
			if (form.textoEntrada.StartsWith("->"))
			{
				form.EvalFunction(form.textoEntrada);
				return null;
			}
			if (f=='"' || f=='[' || f=='{' || f=='«')
			{
				form.pushStack(EntradaStack.FromString(form.textoEntrada));
				return null;
			}
			// The pending text is cleared and the entry marked finished before evaluation starts.
			string expr = "'"+form.textoEntrada+"'";
			form.textoEntrada = "";
			form.calcEntry.SetEntradaTerminada(true);
			EntradaStack val = EntradaStack.FromString(expr);
			// Evaluar la expresion
			if (val is EntradaExpresion)
			{
				EntradaExpresion exp = (EntradaExpresion)val;
				val = exp.Eval(form);
			}
			return val;
		}

		/// <summary>
		/// Primos.FraccionSimplificada writes the numerator and denominator through ref, starting
		/// from val over 1. The numerator is pushed first, so the denominator ends on top.
		/// </summary>
		public static EntradaStack Frac(FormCalc form)
		{
			double val = form.popStack().ToDouble();
			double n = val;
			double d = 1.0;
			Primos.FraccionSimplificada(val,ref n,ref d);
			form.pushStack(n);
			return form.pushStack(d);
		}

		/// <summary>
		/// Asks for confirmation with Cancel as the default button; only OK calls form.ClearMem.
		/// </summary>
		public static EntradaStack ClearMem(FormCalc form)
		{
			if (MessageBox.Show("Clear all memory?","Are you sure?",MessageBoxButtons.OKCancel, MessageBoxIcon.Stop,MessageBoxDefaultButton.Button2)==DialogResult.OK)
			{
				form.ClearMem();
			}
			return null;
		}

		/// <summary>
		/// Requires an integer entry, which is then cast to int. The factors from Primos.Factorizar
		/// are pushed together as one array of EntradaDouble.
		/// </summary>
		public static EntradaStack Factorize(FormCalc form)
		{
			bool edited = false;
			EntradaStack val = form.popStack();
			if (!val.IsInteger())
			{
				FormCalc.Error(ErrorCalc.ErrorCalcInvalidParameter);
			}
			int number = (int)val.ToDouble();
			ArrayList d = Primos.Factorizar(number,ref edited);
			EntradaArray arr = new EntradaArray();
			for (int i=0;i<d.Count;i++)
			{
				arr.Add(new EntradaDouble((int)d[i]));
			}
			return form.pushStack(arr).SetLabel("Factorize("+val+")");
		}

		/// <summary>
		/// Throws ReturnException carrying the popped top entry, so nothing is pushed and control
		/// leaves this method.
		/// </summary>
		public static EntradaStack Return(FormCalc form)
		{
			throw new ReturnException(form.popStack());
		}

		public static EntradaStack Form(FormCalc form)
		{
			return form.pushStack(new UIForm());
		}

		/// <summary>
		/// Creates a function group named by the top entry's text, makes it
		/// FormCalc.currentLibrary, and adds it to the list from GrupoFunciones.GetLibs.
		/// </summary>
		public static EntradaStack NewLib(FormCalc form)
		{
			string tlib = form.popStack().ToUserString();
			GrupoFunciones g = new GrupoFunciones(tlib);
			GrupoFunciones list = GrupoFunciones.GetLibs();
			FormCalc.currentLibrary = g;
			list.Add(g);
			return null;
		}

		public static EntradaStack RemoveLib(FormCalc form)
		{
			string name = form.popStack().ToUserString();
			GrupoFunciones list = GrupoFunciones.GetLibs();
			list.RemoveFunction(name);
			return null;
		}

		public static EntradaStack ChLib(FormCalc form)
		{
			GrupoFunciones.SetLib(form.popStack().ToUserString());
			return null;
		}

		/// <summary>
		/// A non-zero value sets the debugger's forceBreak and zero clears it; the menu checks are
		/// then updated.
		/// </summary>
		public static EntradaStack Debug(FormCalc form)
		{
			form.debuger.forceBreak = (form.popStack().ToInteger()==0 ? false : true);
			form.SetChecks();
			return null;
		}

		/// <summary>
		/// Tests register 0's type before popping, so on a wrong type the entry stays on the stack.
		/// The offset is that of the local time zone for the given date and time, taken from
		/// TimeZone.CurrentTimeZone.
		/// </summary>
		public static EntradaStack GetUTCOffset(FormCalc form)
		{
			if (form.GetReg(0) is EntradaDateTime)
			{
				EntradaDateTime val = (EntradaDateTime)form.popStack();
				DateTime d = val.dateTime;
				TimeSpan offset = TimeZone.CurrentTimeZone.GetUtcOffset(d);
				return form.pushStack(new EntradaTimeSpan(offset)).SetLabel("UTCOffset");
			}
			else
			{
				FormCalc.Error(ErrorCalc.ErrorCalcInvalidParameter);
			}
			return null;
		}

		/// <summary>
		/// Uses the same type test as GetUTCOffset and pushes 1 or 0 for the local zone's daylight
		/// saving state at that moment.
		/// </summary>
		public static EntradaStack IsDaylightSavingTime(FormCalc form)
		{
			if (form.GetReg(0) is EntradaDateTime)
			{
				EntradaDateTime val = (EntradaDateTime)form.popStack();
				DateTime d = val.dateTime;
				bool offset = TimeZone.CurrentTimeZone.IsDaylightSavingTime(d);
				return form.pushStack(new EntradaDouble((offset ? 1 : 0))).SetLabel("DaySavingTime");
			}
			else
			{
				FormCalc.Error(ErrorCalc.ErrorCalcInvalidParameter);
			}
			return null;
		}

		public static EntradaStack Sleep(FormCalc form)
		{
			FormCalc.Sleep(form.popStack().ToInteger());
			return null;
		}

		/// <summary>
		/// Blue on top, then green, then red. Color.FromArgb(r, g, b) sets alpha to 255, so ToArgb
		/// is negative: 255 0 0 gives 0xFFFF0000, which is -65536. A component outside 0..255
		/// throws ArgumentException.
		/// </summary>
		public static EntradaStack FromRGB(FormCalc form)
		{
			int b = form.popStack().ToInteger();
			int g = form.popStack().ToInteger();
			int r = form.popStack().ToInteger();
			Color c = Color.FromArgb(r,g,b);
			return form.pushStack(c.ToArgb()).SetLabel("RBG");
		}

		/// <summary>
		/// Pushes R, then G, then B, so blue ends on top in the same order FromRGB reads. Alpha is
		/// dropped.
		/// </summary>
		public static EntradaStack ToRGB(FormCalc form)
		{
			int val = form.popStack().ToInteger();
			Color c = Color.FromArgb(val);
			form.pushStack(c.R);
			form.pushStack(c.G);
			form.pushStack(c.B);
			return null;
		}

		/// <summary>
		/// Stack order is value, then what, then where on top. The value's Replace(what, where)
		/// result is pushed.
		/// </summary>
		public static EntradaStack Replace(FormCalc form)
		{
			EntradaStack where = form.popStack();
			EntradaStack what = form.popStack();
			EntradaStack val = form.popStack();
			return form.pushStack(val.Replace(what,where)).SetLabel("Replace");
		}

		/// <summary>
		/// Shows the editor modally on a new 1 by 1 matrix with freeSize set. That same matrix
		/// object is pushed whatever the dialog result.
		/// </summary>
		public static EntradaStack MatrixEditor(FormCalc form)
		{
			Matrix ini = new Matrix(1,1);
			MatrixEditor dlg = new MatrixEditor(ini);
			dlg.freeSize = true;
			dlg.ShowDialog();
			dlg.Dispose();
			return form.pushStack(ini);
		}

		/// <summary>
		/// Reals and integers are pushed back unchanged. Anything else is parsed from its user text
		/// with FormCalc.nfi, and empty text or a parse failure gives 0.
		/// </summary>
		public static EntradaStack ToNum(FormCalc form)
		{
			EntradaStack obj = form.popStack();
			if (obj.IsReal() || obj.IsInteger())
			{
				return form.pushStack(obj);
			}
			string val = obj.ToUserString();
			try
			{
				if (val!="") 
				{
					double num = Double.Parse(val,FormCalc.nfi);
					return form.pushStack(num);
				}
			}
			catch(Exception)
			{
				return form.pushStack(0);
			}
			return form.pushStack(0);
		}

		public static EntradaStack ToString(FormCalc form)
		{
			EntradaStack obj = form.popStack();
			return form.pushStack(new EntradaString(obj.ToUserString()));
		}

		/// <summary>
		/// SND_SYNC makes the call wait until the sound has finished playing; PlaySound does the
		/// same with a file name taken from the stack.
		/// </summary>
		public static EntradaStack Beep(FormCalc form)
		{
			Sound.PlaySound("default.wav",IntPtr.Zero,Sound.SoundFlags.SND_SYNC);
			return null;
		}

		public static EntradaStack PlaySound(FormCalc form)
		{
			Sound.PlaySound(form.popStack().ToString(),IntPtr.Zero,Sound.SoundFlags.SND_SYNC);
			return null;
		}

		public static EntradaStack Depth(FormCalc form)
		{
			return form.pushStack(form.registros.Count).SetLabel("Depth");
		}

		public static EntradaStack Primes(FormCalc form)
		{
			EntradaArray primos = new EntradaArray();
			for (int p=0;p<Primos.listaPrimos.Length;p++)
			{
				primos.Add(new EntradaDouble(Primos.listaPrimos[p]));
			}
			return form.pushStack(primos).SetLabel("Primes");
		}

		/// <summary>
		/// Converts degrees.MMSS notation back to decimal degrees, the reverse of ToGrad. The sign
		/// is set aside, and the fraction is rounded to four digits so that only MM and SS are
		/// read. 10.3030 gives remains 0.303, minutos 30, segundos (30.3 - 30)·100 = 30, and 10 +
		/// 30/60 + 30/3600 ≈ 10.5083.
		/// </summary>
		public static EntradaStack FromGrad(FormCalc form)
		{
			double ag = form.popStack().ToDouble();
			bool neg = false;
			if (ag<0)
			{
				ag = Math.Abs(ag);
				neg = true;
			}
			double grados = Math.Floor(ag);
			double remains = Math.Round((ag-grados)*10000.0)/10000.0;
			// Rounded first, since 0.29*100 comes out as 28.999...
			double minutos = Math.Floor(Math.Round(remains*100.0,2));
			double segundos = (remains*100.0-minutos)*100.0;
			double ret = Math.Abs(grados)+minutos/60.0+segundos/3600.0;
			if (neg) ret = -ret;
			return form.pushStack(new EntradaDouble(ret));
		}

		/// <summary>
		/// A non-zero value calls DoWait and zero calls TerminateWait.
		/// </summary>
		public static EntradaStack Wait(FormCalc form)
		{
			long t = form.popStack().ToInteger();
			if (t!=0)
			{
				form.DoWait();
			}
			else
			{
				form.TerminateWait();
			}
			return null;
		}

		/// <summary>
		/// The interval is on top and the entry to attach lies beneath it; both are passed to a new
		/// EntradaTimer, which is pushed.
		/// </summary>
		public static EntradaStack FuncionTimer(FormCalc form)
		{
			double tiempo = form.popStack().ToDouble();
			EntradaStack val = form.popStack();
			EntradaTimer entTimr = new EntradaTimer(tiempo,val);
			return form.pushStack(entTimr);
		}

		/// <summary>
		/// Converts decimal degrees into degrees.MMSS notation. For 10.5: minutes = 0.5·60 = 30,
		/// seconds 0, and the result is 10.30.
		/// </summary>
		public static EntradaStack ToGrad(FormCalc form)
		{
			double epos = form.popStack().ToDouble();
			bool neg = false;
			if (epos<0)
			{
				epos = Math.Abs(epos);
				neg = true;
			}
			double grados = Math.Floor(epos);
			double minutosTotales = (epos-grados)*60.0;
			double minutos = Math.Floor(minutosTotales);
			double segundos = (minutosTotales-minutos)*60.0;
			// Minutes fill the first two decimals and seconds the next two. 10.5083333 gives
			// minutes 30 and seconds about 30, so 10 + 0.30 + 0.0030 = 10.3030.
			double ret = grados+minutos/100.0+segundos/10000.0;
			if (neg) ret = -ret;
			return form.pushStack(new EntradaDouble(ret));
		}

		public static EntradaStack Path(FormCalc form)
		{
			return form.pushStack(new EntradaString(FormCalc.GetPath()));
		}

		/// <summary>
		/// Reads the file named by the top entry's text. Any exception from ReadFromFile is caught
		/// and ignored.
		/// </summary>
		public static EntradaStack IntLoad(FormCalc form)
		{
			string name=form.popStack().ToUserString();
			try
			{
				form.ReadFromFile(name);
			}
			catch(Exception)
			{
			}
			return null;
		}

		/// <summary>
		/// Opens FileDlg; only on OK is the chosen fileName passed to ReadFromFile.
		/// </summary>
		public static EntradaStack Load(FormCalc form)
		{
			FileDlg load = new FileDlg();
			if (load.ShowDialog()==DialogResult.OK)
			{
				load.Dispose();
				form.ReadFromFile(load.fileName);
			}
			return null;
		}

		/// <summary>
		/// The (int) cast truncates toward zero, so -2.7 gives -2.
		/// </summary>
		public static EntradaStack ToInt(FormCalc form)
		{
			double val = form.popStack().ToDouble();
			return form.pushStack(new EntradaInteger((int)val));
		}

		public static EntradaStack Gamma(FormCalc form)
		{
			EntradaStack val = form.popStack();
			return form.pushStack(val.Gamma());
		}

		/// <summary>
		/// Replaces form.registros with a new empty ArrayList instead of clearing the old list.
		/// </summary>
		public static EntradaStack Clear(FormCalc form)
		{
			form.registros = new ArrayList();
			return null;
		}

		public static EntradaStack Alert(FormCalc form)
		{
			string message = form.popStack().ToUserString();
			MessageBox.Show(message);
			return null;
		}

		/// <summary>
		/// An expression with a parse tree is evaluated by form.Eval and simplified. The undo state
		/// is saved first; if evaluation throws, RestoreUndo puts back that saved state and the
		/// exception is thrown again. A script runs through form.Eval on its script, and any other
		/// entry is pushed back unchanged.
		/// </summary>
		public static EntradaStack EvalExpresion(FormCalc form)
		{
			EntradaStack val = form.popStack();
			if (val.IsExpresion())
			{
				EntradaExpresion exp = (EntradaExpresion)val;
				Parser.ValorStack valor = exp.valor;
				if (valor!=null)
				{
					ArrayList seg = form.SaveUndo();
					try
					{
						form.Eval(valor).Simplify(form).SetLabel("Simplify");
					}
					catch(Exception ex)
					{
						form.RestoreUndo(seg);
						throw ex;
					}
				}
			}
			else if (val is EntradaScript)
			{
				EntradaScript script = (EntradaScript)val;
				form.Eval(script.script);
			}
			else
			{
				form.pushStack(val);
			}
			return null;
		}
	}
}
