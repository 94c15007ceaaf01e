/*
 * Vector is a stack entry holding dim coordinates, each itself an EntradaStack, with element
 * arithmetic, dot product, solving a linear system, and an XML form that BuildFromXML reads back.
 * IteradorVector walks the coordinates by index for generic iteration.
 */
using System;
using System.Xml;

namespace SmartSciCalc
{
	/// <summary>
	/// Summary description for Vector.
	/// </summary>
	public class IteradorVector : Iterador
	{
		public int idx;
		public Vector vector;
		public IteradorVector(Vector v) 
		{
			vector=v;
			idx=0;
		}
		
		public override EntradaStack First() {
			idx=0;
			// Returns element 0 without checking dim, so a zero-length vector throws here.
			return vector[idx];
		}

		/// <summary>
		/// Returns null and leaves AtEnd true once idx passes the last element.
		/// </summary>
		public override EntradaStack Next() {
			idx++;
			if(idx>=vector.dim)
				return null;
			else
				return vector[idx];
		}

		public override bool AtEnd() {
			return idx>=vector.dim;
		}
	}


	public class Vector : EntradaStack
	{
		public EntradaStack[] coords;
		public int dim;
		
		public Vector()
		{
			// The parameterless constructor makes a 3-element vector of zeros.
			dim=3;
			CreateVector();
		}

		public Vector(int d)
		{
			dim=d;
			CreateVector();
		}

		public Vector(EntradaStack[] valores)
		{
			// Stores a Clone of each given value rather than the value itself.
			dim=valores.GetLength(0);
			coords=new EntradaStack[dim];
			for(int i=0;i<dim;i++)
				coords[i]=valores[i].Clone();
		}

		public EntradaStack this[int idx] 
		{
			get { return coords[idx];}
			set { coords[idx]=value;}
		}
		public override EntradaStack Size() {
			// Reports the array length, wrapped as an EntradaDouble.
			return new EntradaDouble(coords.GetLength(0));
		}

		/// <summary>
		/// Euclidean norm: for [3,4] the sum of squares is 25 and the result is 5.
		/// </summary>
		public override EntradaStack Abs() {
			double s=0;
			foreach (EntradaStack d in coords) {
				double v=d.ToDouble();
				s+=v*v;
			}
			return new EntradaDouble(Math.Sqrt(s));
		}

		public override EntradaStack Get(EntradaStack key) {
			return coords[(int)key];
		}

		public override void Set(EntradaStack key, EntradaStack valor) {
			coords[(int)key]=valor;
		}

		public override Iterador GetIterator() {
			return new IteradorVector(this);
		}

		public override void Expand(FormCalc form) {
			for(int i=0;i<dim;i++)
				form.pushStack(coords[i]);
			// Pushes the elements in order and then the count, so the count ends up on top.
			form.pushStack((double)dim);
		}

		public override void BuildGrupoFunciones(GrupoFunciones g) {
			g.SetFunciones(metodos);
		}
		static public string[] metodos=new string[]{"->ColumnMatrix"};

		public override bool EvalMethod(string op, FormCalc form) {
			switch(op.ToUpper()) {
				case "->COLUMNMATRIX":
					// Pops one entry, then pushes a dim-by-1 Matrix built from clones of the
					// elements; the operator name is matched case-insensitively.
					form.popStack();
					form.pushStack(this.AsColumnVector());
					return true;
			}
			return false;
		}



		public void CreateVector() {
			coords=new EntradaStack[dim];
			for(int i=0;i<dim;i++)
				coords[i]=new EntradaDouble(0);
		}

		public override EntradaStack Clone() {
			Vector r=new Vector(dim);
			for(int i=0;i<dim;i++)
				r.Set(i,Get(i).Clone());
			return r;
		}

		public override string ToString() {
			string s="[";
			for(int i=0;i<dim;i++) {
				s+=Get(i).ToString();
				if(i<dim-1)
					s+=",";
			}
			s+="]";
			return s;
		}

		public EntradaStack Get(int i) {
			return coords[i];
		}

		public void Set(int i,EntradaStack s) {
			coords[i]=s;
		}

		public Matrix AsColumnVector() {
			Matrix m=new Matrix(dim,1);
			for(int i=0;i<dim;i++)
				m.Set(i,0,this.Get(i).Clone());
			return m;
		}

		public static EntradaStack operator*(Vector v1, Vector v2) {
			if(v1.dim!=v2.dim)
				FormCalc.Error(ErrorCalc.ErrorCalcInvalidDim);
			double d=0;
			for(int i=0;i<v1.dim;i++)
				d+=(double)(v1.Get(i) * v2.Get(i));
			return new EntradaDouble(d);
		}

		public static EntradaStack operator+(Vector v1, Vector v2) {
			if(v1.dim!=v2.dim)
				FormCalc.Error(ErrorCalc.ErrorCalcInvalidDim);
			Vector r=new Vector(v1.dim);
			for(int i=0;i<v1.dim;i++)
				r.Set(i,v1.Get(i) + v2.Get(i));
			return r;
		}

		public static EntradaStack operator-(Vector v1, Vector v2) {
			if(v1.dim!=v2.dim)
				FormCalc.Error(ErrorCalc.ErrorCalcInvalidDim);
			Vector r=new Vector(v1.dim);
			for(int i=0;i<v1.dim;i++)
				r.Set(i,v1.Get(i) - v2.Get(i));
			return r;
		}
		/// <summary>
		/// Solves m·x = v: builds the n×(n+1) augmented matrix [m | v], reduces it with GaussJordan
		/// and reads the solution from the last column.
		/// </summary>
		public static Vector operator/(Vector v, Matrix m) {
			if((m.dim1!=m.dim2) || (m.dim1!=v.dim))
				FormCalc.Error(ErrorCalc.ErrorCalcInvalidDim);
			Matrix mat=new Matrix(v.dim,v.dim+1);
			for(int i=0;i<m.dim1;i++)
				for(int j=0;j<m.dim2;j++)
					mat.Set(i,j,m.Get(i,j));
			for(int i=0;i<v.dim;i++)
				mat.Set(i,v.dim,v.Get(i));

			mat.GaussJordan();
			Vector r=new Vector(v.dim);
			for(int i=0;i<v.dim;i++)
				r.Set(i,mat.Get(i,v.dim));
			
			return r;
		}

		public override string ToStringRecoverable()
		{
			// For dim 2 this gives "<Vector dim='2'><item idx='0'>…</item><item
			// idx='1'>…</item></Vector>".
			string s = string.Format("<{0} dim='{1}'>", GetType().Name, dim );
			for(int i=0;i<dim;i++)
				s+=string.Format("<item idx='{0}'>", i )+Get(i).ToStringRecoverable()+"</item>";
			s+="</"+GetType().Name+">";
			return s;
		}

		/// <summary>
		/// Reads dim, fills with zeros, then parses the i-th child node's inner XML as element i;
		/// the children's order decides the index and their idx attribute is not read.
		/// </summary>
		public override bool BuildFromXML(XmlNode node) {
			dim=int.Parse(node.Attributes["dim"].Value);
			CreateVector();
			for (int i=0;i<dim;i++) {
				XmlNode n=node.ChildNodes[i];
				EntradaStack e=EntradaStack.FromString(n.InnerXml);
				Set(i,e);
			}
			return true;
		}

		/// <summary>
		/// For "*", a Vector operand gives the dot product kept as an EntradaStack; any other
		/// operand scales a clone element by element. "+" and "-" take a Vector; other operators
		/// return null.
		/// </summary>
		public override EntradaStack Op(string op, EntradaStack param) {
			switch(op) {
				case "+":
					return this + (Vector)param;
				case "-":
					return this - (Vector)param;
				case "/":
					return this / (Matrix)param;
				case "*" :
					if(param is Vector) {
						Vector v=(Vector)param;
						if(this.dim!=v.dim)
							FormCalc.Error(ErrorCalc.ErrorCalcInvalidDim);
						EntradaStack s=new EntradaDouble(0);
						for(int i=0;i<dim;i++)
							s+=this.Get(i) * v.Get(i);						
						return s;
					} else {
						// Any non-Vector operand scales a clone, leaving this vector unchanged.
						Vector v=(Vector)Clone();
						for(int i=0;i<dim;i++)
							v.Set(i,v.Get(i) * param);
						return v;
					}
			}
			return null;
		}

	}
}
