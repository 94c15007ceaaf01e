using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Xml;

namespace SmartSciCalc
{
	public class EntradaStack
	{
		public string Text;
		/// <summary>
		/// Optional caption used by ToStringLabel and ToStringRecoverableLabel; null means the
		/// entry has no label.
		/// </summary>
		public string label = null;
		public EntradaStack ( )
		{
			Text = "";
		}
		public override string ToString ( )
		{
			return "<**undefined**>";
		}
		/// <summary>
		/// A scalar counts as one element; EntradaArray overrides this with its element count.
		/// </summary>
		public virtual EntradaStack Size ( )
		{
			return new EntradaDouble(1);
		}
		public virtual string ToString (int limit )
		{
			return ToString();
		}
		public virtual string ToStringLabel()
		{
			if ( label != null )
				return label + ": " + ToString();
			return ToString();
		}
		/// <summary>
		/// Text that FromString should turn back into an equal entry. Subclasses that cannot be
		/// rebuilt return null, and ToStringRecoverableLabel then returns null too.
		/// </summary>
		public virtual string ToStringRecoverable()
		{
			return ToString();
		}

		/// <summary>
		/// EntradaMap keys its Hashtable with this text, so two different entries with the same
		/// user string address the same map slot.
		/// </summary>
		public virtual string AsKey()
		{
			return ToUserString();
		}

		/// <summary>
		/// A label is written as "^label#value", escaped for the XML it is saved in, and
		/// FromString splits it at the first '#'.
		/// </summary>
		public virtual string ToStringRecoverableLabel()
		{
			string val = ToStringRecoverable();
			if ( val == null )
				return null;
			// Example: label x on the value 5 gives "^x#5"; FromString strips the '^', splits off
			// "x", decodes it and parses "5".
			if ( label != null )
				return "^" + System.Security.SecurityElement.Escape(label) + "#" + val;
			return val;
		}
		/// <summary>
		/// The concrete type name goes into the error; the 0 is seen only if FormCalc.Error returns
		/// instead of throwing.
		/// </summary>
		public virtual double ToDouble( )
		{
			FormCalc.Error(ErrorCalc.ErrorCalcNotANumber, this, this.GetType().Name); // Not a number
			return 0;
		}
		public virtual int ToInteger ( )
		{
			// The base IsInteger is false, so on the base class this check always reports an
			// invalid parameter; integral subclasses must override IsInteger.
			if ( !IsInteger() ) FormCalc.Error(ErrorCalc.ErrorCalcInvalidParameter); // Error: invalid parameter
			return (int)ToDouble(  );
		}
		public virtual long ToLong ()
		{
			if ( !IsInteger() ) FormCalc.Error(ErrorCalc.ErrorCalcInvalidParameter); // Error: invalid parameter
			return (long)ToDouble(  );
		}
		public virtual double ToRadianes ( )
		{
			return ToDouble(  );
		}
		public virtual string ToUserString ( )
		{
			return this.ToString();
		}
		public virtual string AsNombre ( )
		{
			FormCalc.Error(ErrorCalc.ErrorCalcNotAName); // Error: ToNombre of a non EntradaNombre object
			return null;
		}
		public virtual EntradaStack Replace ( EntradaStack que, EntradaStack por )
		{
			FormCalc.Error(ErrorCalc.ErrorCalcInvalidParameter); // Error: undefined replace
			return null;
		}
		public virtual EntradaStack Simplify ( FormCalc form )
		{
			return Simplify(form, "BASIC"); // durante el simplify no se debe cambar form.mode
		}
		/// <summary>
		/// Default simplification walks the elements of a collection and calls Simplify on each
		/// one. The element results are not stored, so only changes made inside the elements
		/// remain, and this entry itself is returned.
		/// </summary>
		public virtual EntradaStack Simplify ( FormCalc form ,string s)
		{
			Iterador it;
			// Any exception while getting the iterator, as from a non-collection, returns the
			// entry unchanged.
			try { it = GetIterator(); }
			catch (Exception ) { return this; }
			// The do/while runs the body before testing AtEnd, so an empty collection, whose
			// First reports the end, is returned as it is.
			EntradaStack e = it.First();
			if (it.AtEnd())
				return this;
			// Trace for an array {a,b}: First gives a, not at end; a is simplified, Next gives b;
			// b is simplified, Next moves past the end and AtEnd stops the loop.
			do
			{
				e.Simplify(form,s);
				e=it.Next();
			}
			while (!it.AtEnd());
			return this;
		}
		/// <summary>
		/// The hash follows the display text, so entries that print alike hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			return ToString().GetHashCode();
		}
		/// <summary>
		/// By default no entry equals anything, not even itself; the "=", "!=" and "&lt;&gt;" cases
		/// of Op depend on overrides of this.
		/// </summary>
		public virtual bool IsIgual ( EntradaStack s )
		{
			return false;
		}
		public virtual EntradaStack Gamma ( )
		{
			Complex c = this.ToComplex();
			return c.Gamma();
		}
		public virtual bool HotUpdate ( )
		{
			return false;
		}
		public virtual bool IsReal ( )
		{
			return false;
		}
		public virtual bool IsInteger ( )
		{
			return false;
		}
 		/// <summary>
 		/// Integers multiply 1..n directly. Above 200 the result is infinity without looping, since
 		/// the product already overflows a double from 171 on. Other values use Gamma(z+1).
 		/// Example: 5 gives 1*2*3*4*5 = 120, and 2.5 goes through Gamma(3.5).
 		/// </summary>
 		public virtual EntradaStack Factorial ( )
		{	
			if ( IsInteger() )
			{
				int parametro = (int)ToDouble();
				if ( parametro < 0 ) FormCalc.Error(ErrorCalc.ErrorCalcInvalidParameter, this, "The real part of the argument < 0");
				if ( parametro > 200 )
					return new EntradaDouble(double.PositiveInfinity);
				double resultado = 1;
				for ( int i=1; i<=parametro; i++ )
					resultado*=i;
				return new EntradaDouble(resultado);
			}
			Complex valor = this.ToComplex();
			return (valor+new Complex(1,0)).Gamma();
		}
		/// <summary>
		/// Default evaluation pushes the entry itself and hands it back.
		/// </summary>
		public  virtual EntradaStack Eval( FormCalc form)
		{
			form.pushStack(this);
			return this;
		}
		public virtual void Expand(FormCalc form)
		{
		}

		public virtual bool IsExpresion()
		{
			return false;
		}
		public virtual Complex ToComplex ( )
		{
			return new Complex(ToDouble(), 0);
		}
		/// <summary>
		/// Returns this so a label can be set inside an expression that builds the entry.
		/// </summary>
		public EntradaStack SetLabel(string l) { label = l; return this; }
		public virtual SizeClip GetSize(Graphics g, object c)
		{
			return new SizeClip(0, 0, 0);
		}
		public virtual bool Draw(Graphics g, Rectangle rect, SizeClip size, Alineacion a, object n, Color fondo)
		{
			return false;
		}
		/// <summary>
		/// Edits the entry as text and pushes the entry read from it, or the entry itself when the
		/// edit is cancelled.
		/// </summary>
		public virtual bool Edit(FormCalc form)
		{
			Edit edit = new Edit(this.ToString(),true);
			bool r = edit.ShowDialog() == System.Windows.Forms.DialogResult.OK;
			// The edited text goes through FromString, so the pushed entry may be of a different
			// type than this one.
			form.pushStack(r ? FromString(edit.texto) : this);
			edit.Dispose();
			return r;
		}
		public virtual bool IsZero ( )
		{
			return ToDouble() == 0.0;
		}
		public virtual EntradaStack Get(EntradaStack key )
		{
			FormCalc.Error(ErrorCalc.ErrorCalcNotACollection, this);
			return null;
		}
		public virtual void Set(EntradaStack key, EntradaStack valor )
		{
			FormCalc.Error(ErrorCalc.ErrorCalcNotACollection, this);
		}
		/// <summary>
		/// Overrides such as EntradaScriptDelayed do their own stack work and return true; the base
		/// does nothing and returns false.
		/// </summary>
		public virtual bool pushedInStack(FormCalc form)
		{
			return false;
		}
		public virtual bool GetFromMemoria(FormCalc form)
		{
			return false;
		}
		public virtual Iterador GetIterator()
		{
			FormCalc.Error(ErrorCalc.ErrorCalcInvalidParameter, this,"Iterator not available");
			return null;
		}
		/// <summary>
		/// Shows the text read-only and then pushes the same entry back.
		/// </summary>
		public virtual bool View( FormCalc form)
		{
			Edit edit = new Edit(this.ToString(),false);
			edit.ShowDialog();	
			form.pushStack(this);
			edit.Dispose(); edit=null;
			return true;
		}
		/// <summary>
		/// The base shares the instance; EntradaArray overrides this to clone its elements.
		/// </summary>
		public virtual EntradaStack Clone()
		{
			return this;
		}
		public virtual Conversion GetUnits ( )
		{
			return null;
		}
		/// <summary>
		/// By default AsValorStack reports a syntax error, so only entries that override it can
		/// become expressions.
		/// </summary>
		public virtual EntradaExpresion AsExpresion ( )
		{
			return new EntradaExpresion(AsValorStack());	
		}
		public virtual Parser.ValorStack AsValorStack()
		{
			FormCalc.Error(ErrorCalc.ErrorCalcSyntaxError,this,"Not a expression");
			return null;
		}
		public virtual bool BuildFromXML ( XmlNode doc )
		{
			return false;
		}
		/// <summary>
		/// Entries without methods leave the group empty; EntradaTimer fills it with its method
		/// names instead.
		/// </summary>
		public virtual void BuildGrupoFunciones ( GrupoFunciones g )
		{
			g.Clear();
		}
		public virtual EntradaStack Abs ( )
		{
			FormCalc.Error(ErrorCalc.ErrorCalcInvalidParameter, this, "No abs for this object");
			return null;
		}
		public virtual EntradaStack Arg ( )
		{
			FormCalc.Error(ErrorCalc.ErrorCalcInvalidParameter, this, "No arg for this object");
			return null;
		}
		public virtual EntradaStack  Exp ( )
		{
			return new EntradaDouble(Math.Exp(ToDouble()));
		}
		public virtual EntradaStack Neg ( )
		{
			return new EntradaDouble(-ToDouble());
		}
		public virtual double Re( )
		{
			return ToComplex().Re();
		}
		public virtual double Im ( )
		{
			return ToComplex().Im();
		}
		/// <summary>
		/// FromString unwraps a ValorObject with GetEntradaStack, so the pair round-trips an entry
		/// through the parser.
		/// </summary>
		public virtual Parser.ValorStack GetValorStack()
		{
			return new Parser.ValorObject(this);
		}
		public virtual EntradaStack Op(string op, EntradaStack param)
		{
			if ( param is Complex )
			{
				switch (op)
				{
					case "+":
						return new Complex(this.ToComplex() + param.ToComplex());
					case "-":
						return new Complex(this.ToComplex() - param.ToComplex());
					case "*":
						return new Complex(this.ToComplex() * param.ToComplex());
					case "/":
						return new Complex(this.ToComplex() / param.ToComplex());
					case "^":
						return new Complex(Complex.Power(this.ToComplex(),param.ToComplex()));
				}
			}
			switch (op)
			{
				case "+":
					return new EntradaDouble(this.ToDouble() + param.ToDouble());
				case "-":
					return new EntradaDouble(this.ToDouble() - param.ToDouble());
				case "*":
					return new EntradaDouble(this.ToDouble() * param.ToDouble());
				case "/":
					return new EntradaDouble(this.ToDouble() / param.ToDouble());
				case "^":
					return new EntradaDouble(System.Math.Pow(this.ToDouble(),param.ToDouble()));
				case "<":
					return new EntradaDouble(this.ToDouble() < param.ToDouble());
				case ">":
					return new EntradaDouble(this.ToDouble() > param.ToDouble());
				case "=":
					return new EntradaDouble(this.IsIgual(param)?1:0);
				case "!=":
				case "<>":
					return new EntradaDouble(this.IsIgual(param)?0:1);
				case ">=":
					return new EntradaDouble(this.ToDouble() >= param.ToDouble());
				case "<=":
					return new EntradaDouble(this.ToDouble() <= param.ToDouble());
			}
			return null;
		}
		public virtual bool EvalMethod(string op, FormCalc form)
		{
			return false;
		}
		public virtual bool IsTrue ( )
		{
			return this.ToDouble() != 0;
		}
		public static implicit operator double (EntradaStack e) { return e.ToDouble(); }
		public static explicit operator int(EntradaStack e) { return (int)e.ToDouble(); }
		public static explicit operator long(EntradaStack e) { return e.ToLong(); }
		public static explicit operator bool(EntradaStack e) { return e.ToDouble() != 0; }

		/// <summary>
		/// The left operand's Op chooses the rule, so the same pair can behave differently when
		/// swapped and may give null.
		/// </summary>
		public static EntradaStack operator *(EntradaStack e1, EntradaStack e2) { return e1.Op("*", e2);  }
		public static EntradaStack operator -(EntradaStack e1, EntradaStack e2) { return e1.Op("-", e2);  }
		public static EntradaStack operator /(EntradaStack e1, EntradaStack e2) { return e1.Op("/", e2);  }
		public static EntradaStack operator +(EntradaStack e1, EntradaStack e2) { return e1.Op("+", e2);  }
		public static EntradaStack operator ^(EntradaStack e1, EntradaStack e2) { return e1.Op("^", e2);  }
		public static EntradaStack operator <(EntradaStack e1, EntradaStack e2) { return e1.Op("<", e2);  }
		public static EntradaStack operator >(EntradaStack e1, EntradaStack e2) { return e1.Op(">", e2);  }

		/// <summary>
		/// Only ASCII letters and the underscore count.
		/// </summary>
		public static bool IsAlpha(char c)
		{
			return ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '_');
		}
		public static bool IsAlNum(char c)
		{
			return (IsAlpha(c) || (c >= '0' && c <= '9') );
		}
		/// <summary>
		/// Checks a single character only, so it accepts '.' and '-' even where they would not make
		/// a valid number.
		/// </summary>
		public static bool IsNum ( char c )
		{
			return ( c >= '0' && c <= '9' || c == '.' || c == '-' );
		}
		/// <summary>
		/// Example: "x1" and "_a" are names, while "1x" and "a-b" are not.
		/// </summary>
		public static bool IsName(string s)
		{
			if ( !IsAlpha(s[0])) return false;
			for ( int i = 1; i < s.Length; i++ )
				if ( !IsAlNum(s[i]) ) return false;
			return true;
		}

		/// <summary>
		/// The text stays unparsed; EntradaScriptDelayed parses it on first push or recall and
		/// stores the result under the key in form.memorias.
		/// </summary>
		public static EntradaStack FromStringDelayed(string valor,string key)
		{
			return new EntradaScriptDelayed(valor, key);
		}

		/// <summary>
		/// The checks run in order: the '^' label prefix comes first, so a labelled value of any
		/// kind is unwrapped before the other prefixes are tested.
		/// </summary>
		public static EntradaStack FromString(string valor)
		{
			if ( valor.Length == 0 ) FormCalc.Error(ErrorCalc.ErrorCalcEmptyEntry, null); // entrada vacia
			if (valor[0] == '^' )
			{
				// Splitting into at most two parts keeps any '#' in the value, so "^x##FF_H"
				// yields label "x" and value "#FF_H".
				string[] val = valor.Substring(1, valor.Length-1).Split(new char[] { '#' }, 2);
				EntradaStack val2 = FromString(val[1]);
				val2.label = System.Net.WebUtility.HtmlDecode(val[0]);
				return val2;
			}
			// Based integer "#digits_X", where the suffix letter picks the base and C keeps
			// FormCalc.baseNumerica. Spaces are skipped, and the digits stop at '_' or a second
			// '#'. Example: "#1A_H" uses base 16, giving 1*16 + 10 = 26. Any digit at or above the
			// base reports not-a-number.
			if ( valor[0] == '#' )
			{
				int baseCalculada = FormCalc.baseNumerica;
				if ( valor[valor.Length-2] == '_' )
					switch (valor[valor.Length-1] )
					{
						case 'C': break;
						case 'H': baseCalculada = 16; break;
						case 'D': baseCalculada = 10; break;
						case 'B': baseCalculada =  2; break;
						case 'O': baseCalculada =  8; break;
					}
				int valorDecimal = 0;
				// A digit's value is its index in this string, so only upper-case letters are
				// accepted.
				string encoding = "0123456789ABCDEFGHIJK";
				for ( int i=1; i<valor.Length && valor[i] != '_' && valor[i] != '#'; i++)
				{
					if(valor[i] != ' ' )
					{
						// verificar valor [i] en la base
						int val =encoding.IndexOf(valor[i]);
						if ( val < 0 || val >= baseCalculada) FormCalc.Error(ErrorCalc.ErrorCalcNotANumber);
						// Calculo el valor
						valorDecimal = valorDecimal*baseCalculada + val;
					}
				}
				return new EntradaInteger(valorDecimal);
			}
			// The root element name chooses the SmartSciCalc type by reflection. The type needs a
			// public parameterless constructor and a BuildFromXML that returns true. Any failure
			// gives null rather than an error.
			if ( valor[0] == '<' )
			{
				try
				{
					XmlDocument doc = new XmlDocument();
					// With no resolver, LoadXml does not fetch external DTDs or entities.
					doc.XmlResolver = null;
					doc.LoadXml(valor);
					Type t = Type.GetType("SmartSciCalc."+doc.ChildNodes.Item(0).Name);
					if ( t != null )
					{
						System.Reflection.ConstructorInfo eee = t.GetConstructor(new Type[0]);
						EntradaStack o = (EntradaStack)eee.Invoke(null);
						if ( o.BuildFromXML(doc.DocumentElement) )
							return o;
					}
				}
				catch(Exception ) {}
				return null;
			}
			// The closing quote is dropped only when present, and quotes inside the text are kept
			// as they are.
			if ( valor[0] == '"' )
			{
				if ( valor[valor.Length-1] == '"' )
					valor = valor.Substring(1,valor.Length-2);
				else valor=valor.Substring(1);
				return new EntradaString(valor);
			}
			if ( valor[0] == '\'' )
			{
				valor = valor.Substring(1,valor.Length-2);
				return new EntradaExpresion(valor);
			}
			// The whole text, marker character included, is handed to EntradaScript.
			if ( valor[0] == 0xAB )
			{
				return new EntradaScript(valor);
			}
			// Only a parse result that wraps an entry is accepted; any other result reports an
			// internal error.
			if ( valor[0] == '[' || valor[0] == '{' || valor[0] == '(') // es una expresion
			{
				Parser.ValorStack v = Parser.Parser.parseString(valor);
				if ( v is Parser.ValorObject )
					return ((Parser.ValorObject)v).GetEntradaStack();
				FormCalc.Error(ErrorCalc.ErrorCalcInternal); // error: invalid script result
			}
			// A leading digit, '.' or '-' that does not parse with FormCalc.nfi falls through, so
			// "-x" becomes a name.
			if ( char.IsDigit(valor[0]) || valor[0] == '.' || valor[0] == '-' )
			{
				try
				{
					return new EntradaDouble(Double.Parse(valor, FormCalc.nfi) );
				}
				catch (Exception ) {}
			}

			return new EntradaNombre(valor);
		}
	}
}
