/*
 * Draws a line segment between the two stored world points, mapped to view pixels.
 */
using System.Drawing;


using System.Windows.Forms;




namespace SmartSciCalc

{
	public class EntradaLine : Entrada2Primitive {

		public EntradaLine():base(null,null) {
			}

		public EntradaLine(Complex p1,Complex p2):base(p1,p2) {

			}



		public override void Render2D(FormCalc form,int idxIndepend,Picture picture,Graphics gr,Pen penGraph,Graph grafica) {

			Point p1=picture.WorldToView(inicio);

			Point p2=picture.WorldToView(fin);

			// The pen built from the stored colour is disposed after the one draw call.
			using (Pen pen=new Pen(color))
				gr.DrawLine(pen,p1.X,p1.Y,p2.X,p2.Y);

			}







		}

	}
