/*
 * Holds a two-point drawing primitive for a Picture: a start point, an end point and a colour.
 * ToStringRecoverable saves it as XML, BuildFromXML reads that layout back, and each subclass
 * draws itself in Render2D.
 */
using System;


using System.Drawing;


using System.Windows.Forms;

using System.Xml;



namespace SmartSciCalc

{
	public abstract class Entrada2Primitive : EntradaStack , Renderizable {

		public Complex inicio;

		public Complex fin;

		public Color color;



		/// <summary>
		/// Colour starts as black; the subclasses' parameterless constructors pass null points for
		/// BuildFromXML to fill.
		/// </summary>
		public Entrada2Primitive(Complex c1,Complex c2) {

			inicio=c1;

			fin=c2;

			color=Color.Black;

			}



		public abstract void Render2D(FormCalc form,int idxIndepend,Picture picture,Graphics gr,Pen penGraph,Graph grafica);



		public override string ToString() {

			// EntradaLine, EntradaBox and EntradaCircle show as Line, Box and Circle.
			return GetType().Name.Substring(7);

			}



		public override bool BuildFromXML(XmlNode node) {

			// The start and end points are children 0 and 1, as ToStringRecoverable writes them.
			inicio=(Complex)EntradaStack.FromString(node.ChildNodes.Item(0).OuterXml);

			fin=(Complex)EntradaStack.FromString(node.ChildNodes.Item(1).OuterXml);

			// Only R, G and B are stored, so the rebuilt colour is always opaque.
			color=Color.FromArgb(int.Parse(node.Attributes["penR"].Value),int.Parse(node.Attributes["penG"].Value),int.Parse(node.Attributes["penB"].Value));

			return true;

			}



		public override string ToStringRecoverable() {

			// Tag {5} is the runtime type name, e.g. <EntradaBox ...>.
			string r="<{5} penR='{0}' penG='{1}' penB='{2}'>{3}{4}</{5}>";

			string f;

			f=String.Format(r,color.R,color.G,color.B,inicio.ToStringRecoverable(),fin.ToStringRecoverable(),this.GetType().Name);

			return f;

			}



		}

	}
