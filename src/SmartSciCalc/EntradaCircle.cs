/*
 * Draws a circle centred on the second stored point and passing through the first, in view pixels.
 */
using System;


using System.Drawing;


using System.Windows.Forms;




namespace SmartSciCalc

{
	public class EntradaCircle : Entrada2Primitive {

		public EntradaCircle():base(null,null) {
		}

		public EntradaCircle(Complex centro,Complex punto):base(centro,punto) {

		}



		public override void Render2D(FormCalc form,int idxIndepend,Picture picture,Graphics gr,Pen penGraph,Graph grafica) {

			Point centro=picture.WorldToView(fin);

			// The radius is the pixel distance from the centre to the other point.
			Point borde=picture.WorldToView(inicio);
			Point temp=new Point(borde.X-centro.X,borde.Y-centro.Y);

			double aux=temp.X*temp.X+temp.Y*temp.Y;

			// Truncated to whole pixels; e.g. offsets (3,4) give radius 5, so the ellipse box is
			// 10 by 10 at the centre minus 5.
			int radio=(int)Math.Sqrt(aux);

			using (Pen pen=new Pen(color))
				gr.DrawEllipse(pen,centro.X-radio,centro.Y-radio,2*radio,2*radio);

			}







		}

	}
