/*
 * Draws an axis-aligned rectangle whose opposite corners are the two stored world points.
 */
using System;


using System.Drawing;


using System.Windows.Forms;




namespace SmartSciCalc

{
	public class EntradaBox : Entrada2Primitive{

		public EntradaBox():base(null,null) {
			}

		public EntradaBox(Complex p1,Complex p2):base(p1,p2) {

			}



		public override void Render2D(FormCalc form,int idxIndepend,Picture picture,Graphics gr,Pen penGraph,Graph grafica) {

			Point p1=picture.WorldToView(inicio);

			Point p2=picture.WorldToView(fin);

			// Min and Abs accept corners in any order: (50,10) and (20,40) give a 30 by 30 box at
			// (20,10).
			using (Pen pen=new Pen(color))
				gr.DrawRectangle(pen,Math.Min(p1.X,p2.X),Math.Min(p1.Y,p2.Y),Math.Abs(p2.X-p1.X),Math.Abs(p2.Y-p1.Y));



			}







		}

	}
