using System;



using System.Windows.Forms;

using System.Drawing;

using System.Xml;

using System.Collections;



namespace SmartSciCalc

{
	/// <summary>

	/// Es un objeto que permite especificar imagenes en la pila

	/// </summary>

	public class Picture : EntradaStack {

		private const int SIZEMARK=2;

		public Font axisFont=new Font("Nina",8);

		public Bitmap image;		// Imagen asociada a este picture

		public ViewCoords view=new ViewCoords();

		public static int DEFAULTWIDTH=180;

		public static int DEFAULTHEIGHT=210;

		public int width;

		public int height;

		public Pen penAxis;

		public EntradaArray objetos=new EntradaArray();



		public static string[] metodos= {"Show","View","Collection","RemoveNth"};



		/// <summary>

		/// Pluma default

		/// </summary>

		public static Pen GetDefaultPen(int n) {

			// Pens cycle by index; e.g. with 7 pens, object 8 gets pen 1 (red).
			int nuevo=n%defaultPens.Length;

			return defaultPens[nuevo];

			}



		public static Pen[] defaultPens= {new Pen(Color.Blue),new Pen(Color.Red),new Pen(Color.Green),new Pen(Color.BlueViolet),new Pen(Color.Purple),new Pen(Color.Turquoise),new Pen(Color.Tomato)};



		public Picture() {

			image=null;

			penAxis=new Pen(Color.Gray);

			}



		/// <summary>

		/// Hace una conversión a un Bitmap

		/// </summary>

		public static implicit operator Bitmap(Picture p) {

			return p.image;

			}



		public override string ToString() {

			return "<picture>";

		}



		public override bool BuildFromXML(XmlNode node) {

			view=new ViewCoords();

			view.BuildFromXML(node.ChildNodes.Item(0));

			objetos=(EntradaArray)EntradaStack.FromString(node.ChildNodes.Item(1).OuterXml);

			return true;

			}



		/// <summary>

		/// Ejecuta la imagen en una grafica

		/// </summary>

		public void Show(FormCalc form) {

			Graph g=new Graph(form);

			g.SetPicture(this);

			g.ShowDialog();

			g.Dispose();

			}



		public override bool EvalMethod(String op,FormCalc form) {

			int idx;



			switch (op.ToUpper()) {

				case "SHOW":

					Show(form);

					return true;

				case "VIEW":

					form.popStack();

					form.pushStack(view);

					return true;

				case "COLLECTION":

					form.popStack();

					form.pushStack(objetos);

					return true;

				case "REMOVENTH":

					form.popStack();

					idx=(int)form.popStack().ToDouble();

					// RemoveAt throws ArgumentOutOfRangeException for an index outside the
					// collection.
					objetos.entradas.RemoveAt(idx);

					form.pushStack(this);

					return true;

				}

			return false;

			}



		public override string ToStringRecoverable()

		{

			return "<"+this.GetType().Name+">"+view.ToStringRecoverable()+objetos.ToStringRecoverable()+"</"+this.GetType().Name+">";

			}



		public override void BuildGrupoFunciones(GrupoFunciones g) {

			g.SetFunciones(metodos);

			}



		/// <summary>

		/// Añade un renderizable al picture

		/// </summary>

		public void Add(Renderizable f) {

			objetos.Add(f);

		}



		/// <summary>

		/// Crea un nuevo bitmap de tamaño dado

		/// </summary>

		public void CreateBitmap(int w,int h) {

			width=w;

			height=h;

			image=new Bitmap(width,height);

		}



		/// <summary>

		/// Convierte las coordenadas del mundo a las de ventana en este picture

		/// </summary>

		public Point WorldToView(Complex p) {

			Point res=new Point();



			res.X=(int)(width*(p.x-view.minx)/(view.maxx-view.minx));

			// Screen Y grows downward, so maxy maps to row 0 and miny maps to the bottom row.
			res.Y=(int)(height*(p.y-view.maxy)/(view.miny-view.maxy));



			return res;

			}



		/// <summary>

		/// Convierte las coordenadas de la ventana a las del mundo en este picture

		/// </summary>

		public Complex ViewToWorld(Point p) {

			Complex c=new Complex(0,0);



			c.x=((double)view.maxx-view.minx)*p.X/width+view.minx;

			c.y=((double)view.miny-view.maxy)*p.Y/height+view.maxy;



			return c;

		}



		/// <summary>

		/// Dibuja la señalización de ejes x e y dentro del picture

		/// </summary>

		public void DrawAxis(Graphics gr) {

			Brush fbr=new SolidBrush(Color.LightGray);

			

			Point ini=WorldToView(new Complex(view.minx,0));

			Point fin=WorldToView(new Complex(view.maxx,0));

			gr.DrawLine(penAxis,ini.X,ini.Y,fin.X,fin.Y);



			Point iniy=WorldToView(new Complex(0,view.miny));

			Point finy=WorldToView(new Complex(0,view.maxy));

			gr.DrawLine(penAxis,iniy.X,iniy.Y,finy.X,finy.Y);

			

			// Determinar una constante acorde a la cantidad de espacio

			double paso=Math.Pow(10,Math.Floor(Math.Log10(view.maxx-view.minx))-1);



			int num=0;

			for (double i=Math.Floor(view.minx/paso)*paso;i<=Math.Ceiling(view.maxx/paso)*paso;i+=paso) {

				Point punto=WorldToView(new Complex(i,0));

				gr.DrawLine(penAxis,punto.X,ini.Y-SIZEMARK,punto.X,ini.Y+SIZEMARK);

				// Only every fifth tick gets a label, counted from the first tick, not from zero.
				if (num%5==0)

					gr.DrawString(String.Format("{0:###.##}",i),axisFont,fbr,punto.X,ini.Y+SIZEMARK);

				num++;

				}



			paso=Math.Pow(10,Math.Floor(Math.Log10(view.maxy-view.miny))-1);



			num=0;

			for (double i=Math.Floor(view.miny/paso)*paso;i<=Math.Ceiling(view.maxy/paso)*paso;i+=paso) {

				Point punto=WorldToView(new Complex(0,i));

				gr.DrawLine(penAxis,iniy.X-SIZEMARK,punto.Y,iniy.X+SIZEMARK,punto.Y);

				if (num%5==0)

					gr.DrawString(String.Format("{0:###.##}",i),axisFont,fbr,iniy.X,punto.Y);

				num++;

				}

			

			}



		/// <summary>

		/// Realiza la graficación de las funciones que tiene el picture

		/// </summary>

		public void Render(FormCalc form,Graph grafica) {

			if (image==null)

				FormCalc.Error(ErrorCalc.ErrorCalcEmptyEntry);



			Cursor.Current=Cursors.WaitCursor;

			// Crear un fondo de color blanco

			SolidBrush blanco=new SolidBrush(Color.White);



			// Undo state is saved before plotting because evaluation changes form state, and it is
			// restored at the end, also when an object fails to render.
			ArrayList undos=form.SaveUndo();

			// Dibujar un fondo a la figura

			Graphics gr=Graphics.FromImage(image);

			gr.FillRectangle(blanco,0,0,width,height);



			DrawAxis(gr);


			try {

			for (int i=0;i<objetos.Count();i++) {

				// Renderizable entries are drawn directly; a bare expression is plotted as a
				// function of X.
				if (objetos.GetAt(i) is Renderizable) {

					Renderizable funcion=(Renderizable)objetos.GetAt(i);

					funcion.Render2D(form,0,this,gr,GetDefaultPen(i),grafica);

					}

				else if (objetos.GetAt(i) is EntradaExpresion) {

					Funcion f=new Funcion((EntradaExpresion)objetos.GetAt(i),new EntradaExpresion("X"));

					f.Render2D(form,0,this,gr,GetDefaultPen(i),grafica);

					}

				}

			} finally {

			Cursor.Current=Cursors.Default;

			form.RestoreUndo(undos);

			gr.Dispose();

			blanco.Dispose();

			}

		}

	}

	}
