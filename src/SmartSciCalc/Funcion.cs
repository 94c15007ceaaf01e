using System;




using System.Windows.Forms;

using System.Drawing;

using System.Xml;




namespace SmartSciCalc

{
	/// <summary>

	/// Permite manejar la creación de una función

	/// </summary>

	public class Funcion : EntradaStack , Renderizable {

		/// <summary>
		/// Scale factor; no use of it appears in this class.
		/// </summary>
		public const int FACTORINFINITO=2;

		public const int ROOTMAXITERACIONES=100;

		public const double ROOTEPSILON=.0000000001;

		public const double EPSILON=0.000001;



		public EntradaExpresion funcion;

		EntradaExpresion[] variables;

		public Pen pen=null;



		/// <summary>
		/// Method names exposed for this entry; EvalMethod matches them case-insensitively, so
		/// every name here needs a matching case.
		/// </summary>
		public static string[] metodos= {"Add","Eval","DervApprox","IntApprox","Root","Derv"};



		/// <summary>

		/// Obtiene los tamaños de una función

		/// </summary>

		/// <param name="g">El gráfico en donde se debe de dibujar

		/// <param name="n">El objeto de mediciones de dimensiones n-dimensional</param>

		public override SizeClip GetSize(Graphics g,object n) {

			return funcion.GetSize(g,n);

		}



		/// <summary>

		/// Dibuja una función en el gráfico

		/// </summary>

		/// <param name="g">El gráfico en donde se debe de dibujar

		/// <param name="rect">El rectángulo dentro del cual se deberá dibujar, el rectángulo es relativo a g</param>

		///	<param name="size">Los tamaños de la expresión ya calculados</param>

		///	<param name="a">Alineación de la expresión</param>

		///	<param name="n">El objeto de mediciones de dimensiones n-dimensional</param>

		///	<param name="fondo">El color de fondo en su caso</param></summary>

		/// <returns>Verdadero si el objeto debe de resaltarse en la expresión</returns>

		/// <remarks>Dibuja la función en columnas y filas</remarks>

		public override bool Draw(Graphics g,Rectangle rect,SizeClip size,Alineacion a,object n,Color fondo) { 

			// Calcular el tamaño de la variable

			string cadvars=ComputeFvars();

			// The expression is drawn right-aligned in rect, and the "F(...)=" prefix is placed
			// just left of its measured width, centred vertically.
			RenderExpresion.Draw(funcion.valor,g,rect,size,a,n,fondo);

			SizeF sz2=g.MeasureString(cadvars,RenderExpresion.GetFont());

			g.DrawString(cadvars,RenderExpresion.GetFont(),RenderExpresion.blackBrush,rect.X+rect.Width-size.Width-sz2.Width,rect.Y+rect.Height/2-sz2.Height/2);

			return true;

		}



		/// <summary>

		/// Convierte una función a su formato de registros

		/// </summary>

		public override string ToStringRecoverable() {

			string pendsc="";

			if (pen!=null) {

				pendsc=" pen='1' penR='"+pen.Color.R+"' penG='"+pen.Color.G+"' penB='"+pen.Color.B+"'";

				}

			// The texts are escaped, since an expression may hold a < comparison.
			string s="<Funcion"+pendsc+"><exp>"+System.Security.SecurityElement.Escape(funcion.GetExpresion())+"</exp>";



			foreach (EntradaExpresion v in variables) {

				s+="<var>"+System.Security.SecurityElement.Escape(v.GetExpresion())+"</var>";

				}

			s+="</Funcion>";



			return s;

		}



		public override void BuildGrupoFunciones(GrupoFunciones g) {

			g.SetFunciones(metodos);

			}



		public override bool EvalMethod(String op,FormCalc form) {

			// Each case first pops the entry that holds this function, then its arguments, so
			// argument order on the stack is the reverse of the pops.
			switch (op.ToUpper()) {

				case "ADD":

					form.popStack();

					// Throws InvalidCastException if the entry under the function is not a
					// Picture.
					Picture p=(Picture)form.popStack();

					p.Add(this);

					form.pushStack(p);

					return true;

				case "ROOT":

					form.popStack();

					double aprox=form.popStack().ToDouble();

					form.pushStack(Root(form,aprox));

					return true;

				case "DERV":

					form.popStack();

					// Symbolic differentiation only works for functions of exactly one variable.
					if (variables.Length!=1)

						FormCalc.Error(ErrorCalc.ErrorCalcInvalidDim);

					form.pushStack(funcion);

					form.pushStack(variables[0]);

					form.EvalFunction("Derv");

					// The simplified derivative is left on the stack, and CreateFunc wraps it with
					// the same variable into a new function.
					Funciones.Simplify(form);

					// Convertir expresión resultante en una función

					form.pushStack(variables[0]);

					Funciones.CreateFunc(form);

					return true;

				case "EVAL":

					form.popStack();

					double valor=form.popStack().ToDouble();

					form.pushStack(new EntradaDouble(Eval(form,valor)));

					return true;

				case "DERVAPPROX":

					form.popStack();

					valor=form.popStack().ToDouble();

					form.pushStack(new EntradaDouble(DervApprox(form,valor)));

					return true;

				case "INTAPPROX":

					form.popStack();

					// Stack order is start, end, interval count, with the count on top; the count
					// is truncated to an int.
					int intentos=(int)form.popStack().ToDouble();

					double vfin=form.popStack().ToDouble();

					double vini=form.popStack().ToDouble();

					form.pushStack(new EntradaDouble(Integral(form,vini,vfin,intentos)));

					return true;

				}

			return false;
			}



		/// <summary>

		/// Crea una función a partir de un xml

		/// </summary>

		public override bool BuildFromXML(XmlNode node) {

			// The colour is read only when the "pen" attribute is present, matching what
			// ToStringRecoverable writes.
			if (node.Attributes["pen"]!=null) {

				Color c=Color.FromArgb(int.Parse(node.Attributes["penR"].Value),int.Parse(node.Attributes["penG"].Value),int.Parse(node.Attributes["penB"].Value));

				pen=new Pen(c);

				}

			else

				pen=null;



			// The first child must be the expression and every later child is one variable, in
			// declaration order.
			funcion=new EntradaExpresion(node.ChildNodes[0].InnerText);

			variables=new EntradaExpresion[node.ChildNodes.Count-1];

			for (int i=1;i<node.ChildNodes.Count;i++)

			{

				variables[i-1]=new EntradaExpresion(node.ChildNodes[i].InnerText);

			}

			return true;

		}



		/// <summary>

		/// Calcula la cadena de función: "F(var1,var2,...)="

		/// </summary>

		public string ComputeFvars() {

			string cadvars="F(";

			for (int i=0;i<variables.Length;i++) {

				cadvars+=variables[i].GetExpresion();

				if (i<variables.Length-1)

					cadvars+=",";

				}

			cadvars+=")=";

			return cadvars;

			}



		/// <summary>

		/// Obtiene la función en una cadena: F(var1,var2,var3)=expresion

		/// </summary>

		public override string ToString() {

			return ComputeFvars()+funcion.GetExpresion();

			}



		public Funcion() {}



		public Funcion(EntradaExpresion fun,EntradaExpresion var){

			funcion=fun;

			variables=new EntradaExpresion[] {var};

			pen=null;

			}



		public void Render2D(FormCalc form,Picture picture,Pen pen,Graph grafica) {

			}



		/// <summary>

		/// Evalua una función y la dibuja en un picture en alta resolución en el eje idx

		/// </summary>

		public void Render2D(FormCalc form,int idxIndepend,Picture picture,Graphics gr,Pen penGraph,Graph grafica) {

			// One sample per horizontal pixel; e.g. a range of -10..10 over 200 pixels steps by
			// 0.1.
			double paso=(picture.view.maxx-picture.view.minx)/(picture.width);

			Complex anterior=new Complex(0,0);

			Complex actual=new Complex(0,0);

			Point ant;

			ant=new Point();

			bool discontinua=false;

			bool primera=true;



			// The loop writes the independent variable into memory, so locals are pushed here and
			// popped after the loop to restore the previous value.
			form.PushLocals();



			// A pen stored on the function takes precedence over the default pen passed in by the
			// picture.
			if (pen!=null)

				penGraph=pen;



			// IdxIndepend indica cual será la idx de las variables

			string cad=variables[idxIndepend].valor.token;



            DateTime tiempo = DateTime.UtcNow;

            TimeSpan tiempomax = new TimeSpan(0, 0, 1);
            
            // Empezar a Diferenciar las singularidades

			for (double x=picture.view.minx;x<=picture.view.maxx;x+=paso) {

				form.AddMemoria(variables[idxIndepend].valor.token,new EntradaDouble(x));

				try {

					form.Eval(funcion.valor);

					// Throws if the result is not a plain number; the catch then skips that sample
					// and plotting continues.
					actual.y=(double)form.popStack();

					// NaN samples leave the previous point in place, so the next valid point is
					// joined to the last one drawn.
					if (!double.IsNaN(actual.y)) {

						actual.x=x;

						Point act=picture.WorldToView(actual);

						

						// A sign change with a jump larger than twice the visible height is
						// treated as a pole, so no line is drawn across it.
						if (Math.Sign(anterior.y)!=Math.Sign(actual.y) && Math.Abs(anterior.y-actual.y)>2*(picture.view.maxy-picture.view.miny))

							discontinua=true;

						else discontinua=false;



						if (!discontinua && !primera)

							gr.DrawLine(penGraph,act.X,act.Y,ant.X,ant.Y);

						primera=false;

						ant=act;

						anterior=new Complex(actual.x,actual.y);

					}

					}

				catch (Exception e) {

					string cadex=e.Message;

					}



                // Long plots repaint and pump messages about once per second so the window stays
                // responsive.
                if (grafica != null && DateTime.UtcNow - tiempo > tiempomax) {

                    // Cada segundo refrescar la pantalla

                    grafica.Refresh();

                    Application.DoEvents();

                    tiempo = DateTime.UtcNow;

                    }

                }



			form.PopLocals();

        }



		/// <summary>

		/// Divide la expresión a,b en muestras muestras, y obtiene la f de a+i*(b-a)/n,

		/// </summary>

		/// <remarks>No es exacta puesto que es sólo lo mejor que pude hacer</remarks>

		private double GetX(double ini,double fin,int n,int i) {

			return ini+((fin-ini)/n)*i;

	}



		/// <summary>

		/// Realiza la evaluación de la aproximación numérica en el rango especificado por a y b usando m intervalos por la regla de Simpson

		/// </summary>

		public double Integral(FormCalc form,double a,double b,int m) {

			// h is half the subinterval width: m intervals give 2m panels of width h. For example,
			// a=0, b=2, m=2 gives h=0.5.
			double h=((b-a)/2)/m;

			double summ=0;

			double sme=0;

			double x1,x2;

			// Interior even points a+2ih get weight 2 in Simpson's rule.
			for (int i=1;i<=m-1;i++) {

				x1=a+h*2*i;

				summ+=Eval(form,x1);

				}

			// Odd points a+(2i-1)h get weight 4.
			for (int i=1;i<=m;i++) {

				x2=a+h*(2*i-1);

				sme+=Eval(form,x2);

				}



			return (h/3)*(Eval(form,a)+Eval(form,b)+2*summ+4*sme);

		}



		/// <summary>

		/// Calcula por aproximaciones sucesivas la raiz de esta función usando newton

		/// </summary>

		public double Root(FormCalc form,double valor) {

			

			// Asignar el cero inicial

			double ant=valor;

			double act;

			for (int i=0;i<ROOTMAXITERACIONES;i++) {

				// Realizar el paso de newton

				act=ant-Eval(form,ant)/DervApprox(form,ant);

				if (Math.Abs(act-ant)<ROOTEPSILON)

					return act;

				ant=act;

				}

			// Reached only after ROOTMAXITERACIONES steps without two iterates closer than
			// ROOTEPSILON.
			FormCalc.Error(ErrorCalc.ErrorCalcNotConvergence);

			return 0;

			}





		/// <summary>

		/// Calcula por aproximaciones sucesivas la raiz de esta función usando newton entre esta funcion y otra

		/// </summary>

		public double Root2(FormCalc form,Funcion otra,double valor) {

			// Asignar el cero inicial

			double ant=valor;

			double act;

			for (int i=0;i<ROOTMAXITERACIONES;i++) {

				// Newton's method on the difference f-g finds an x where both functions are equal.
				act=ant-(Eval(form,ant)-otra.Eval(form,ant))/(DervApprox(form,ant)-otra.DervApprox(form,ant));

				if (Math.Abs(act-ant)<ROOTEPSILON)

					return act;

				ant=act;

				}

			FormCalc.Error(ErrorCalc.ErrorCalcNotConvergence);

			return 0;

			}



		/// <summary>

		/// Evalua la función en form pasando el valor a la variable de independencia

		/// </summary>

		/// <param name="form">

		/// Es la instancia de evaluación de las instrucciones

		/// </param>

		/// <idx name="independ">

		/// Es la variable de dependencia que debe ser reemplazada por 'valor'

		/// </param>

		/// <valor name="valor">

		/// Es el valor que se le debe pasar a la variable de independencia indizada por 'idx'

		/// </param>

		/// <returns>la evaluación de la función en 'valor'

		public double Eval(FormCalc form,int independ,double valor){

            string nvar = "";
            form.PushLocals();
            // The locals pushed here are popped again even when the evaluation fails.
            try
            {

			// The chosen variable must be a plain name; anything else raises ErrorCalcNotAName.
			if(!variables[independ].IsNombre(ref nvar))

                FormCalc.Error(ErrorCalc.ErrorCalcNotAName);

			form.AddMemoriaLocal(nvar,new EntradaDouble(valor));



			double resultado=form.Eval(funcion.valor).ToDouble();

            // The result of form.Eval is also left on the stack, so it is popped here to keep the
            // stack balanced.
            form.popStack();

            return resultado;
            }
            finally
            {
            form.PopLocals();
            }

			}



		/// <summary>

		/// Igual que el Overload pero permite seleccionar dimension sólo para una variable: idx

		/// </summary>

		public double Eval(FormCalc form,double valor){

			return Eval(form,0,valor);

			}





		/// <summary>

		/// Devuelve el valor evaluado en la diferencial exacta de dy/dx con una diferencia igual a EPSILON

		/// </summary>

		public double DervApprox(FormCalc form,double valor) {

			double izq=Eval(form,valor-EPSILON/2);

			double der=Eval(form,valor+EPSILON/2);

			// Central difference over a width of 1e-6, wide enough that rounding error in the two
			// evaluations stays small.
			return (der-izq)/EPSILON;

		}



		/// <summary>

		/// Toma de memoria y evalua la función con el valor pasado

		/// </summary>

		public override bool GetFromMemoria(FormCalc form) {

			// Any failure, including an empty stack or a non-numeric argument, is reported as
			// false instead of raised.
			try {

			double valor=form.popStack().ToDouble();

			form.pushStack(new EntradaDouble(Eval(form,valor)));

			return true;

			}

			catch (Exception) {

				return false;

				}

			}

		}

	}
