using System;


using System.Drawing;


using System.Windows.Forms;




namespace SmartSciCalc

{
	public class EntradaCircle : Entrada2Primitive {

		public EntradaCircle(Complex centro,Complex punto):base(centro,punto) {

		}



		public override void Render2D(FormCalc form,int idxIndepend,Picture picture,Graphics gr,Pen penGraph,Graph grafica) {

			// The circle is centred on the second point, not on inicio.
			Point centro=picture.WorldToView(fin);

			// The offset is mapped as if it were an absolute point, so the pixel radius also
			// includes the origin shift of WorldToView.
			Point temp=picture.WorldToView(new Complex(fin.x-inicio.x,fin.y-inicio.y));

			double aux=temp.X*temp.X+temp.Y*temp.Y;

			// The integer square root is halved before being used as the radius.
			int radio=(int)Math.Sqrt(aux)/2;

			gr.DrawEllipse(new Pen(color),centro.X-radio,centro.Y-radio,2*radio,2*radio);

			}







		}

	}
