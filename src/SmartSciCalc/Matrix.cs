namespace SmartSciCalc
{
	using Parser;
	using System;
	using System.Xml;
	using System.Drawing;
	using System.Windows.Forms;

	// Es una matriz generica
	public class Matrix:EntradaStack
	{
		/// <summary>
		/// Jagged storage indexed [row][column]; dim1 is the row count and dim2 the column count,
		/// and both must match the array lengths.
		/// </summary>
		public EntradaStack[][] matrix;
		public const int ANCHURAPARENTESIS = 8;
		public const int CELLSPACINGX = 5;
		public const int CELLSPACINGY = 5;
		public int   dim1;
		public int   dim2;

		/// <summary>
		/// Layout caches filled by GetSize and read by Draw, so Draw must only run after GetSize on
		/// the same dimensions.
		/// </summary>
		private int[]       alturas = null;
		private int[]       anchuras = null;
		private SizeClip[]  sizes = null;
		// Matriz de salida
		public Matrix(int d1,int d2)
		{
			// The new matrix starts as the identity pattern: ones where row equals column, zeros
			// elsewhere, even when it is not square.
			dim1     = d1;
			dim2     = d2;

			CreateMatrix();
		}

		public EntradaStack this[int idx]
		{
			get
			{ 
				return GetVector(idx); 
			}
			set
			{ 
				SetVector(idx,(Vector) value);
			}
		}

		// Gets, y devuelve tambien el vector de la fila
		// de la matriz

		public Vector GetVector(int idx)
		{
			int i;

			// FormCalc.Error is expected to abort here; if it returned, the loop below would read
			// past the last row.
			if( idx < 0 || idx >= dim1 )
			{
				FormCalc.Error(ErrorCalc.ErrorCalcInvalidParameter);
			}
				
			Vector v = new Vector(dim2);
				
			for( i = 0; i < dim2; i++ )
			{
				v[i] = Get(idx,i);
			}
				
			return v;
		}

		// Sets, y asgina todo el vector a la fila de la matriz

		public void SetVector(int idx,Vector v)
		{
			int i;

			if( idx < 0 || idx >= dim1 )
			{
				FormCalc.Error(ErrorCalc.ErrorCalcInvalidParameter);
			}
			// The vector length must equal the column count, because each coordinate is copied
			// into one column of the row.
			if( v.dim != dim2 )
			{
				FormCalc.Error(ErrorCalc.ErrorCalcInvalidDim);
			}

			for( i = 0; i < dim2; i++ )
			{
				Set(idx,i,v.Get(i));
			}
		}

		// Iterador

		public override Iterador GetIterator()
		{
			return new MatrixIterador(this);
		}

		// expande los operandos en la pila (dim)
		// mete los elementos por filas, 

		public override void Expand(FormCalc form)
		{
			int i;
			int j;

			// mete todos los valores de la matriz
			for( i = 0; i < dim1; i++ )
			{
				for( j = 0; j < dim2; j++ )
				{
					// Elements go row by row, then dim1 and dim2 last, so the dimensions sit on
					// top of the stack.
					form.pushStack(Get(i,j));
				}
			}

			// mete las dimensiones
			form.pushStack((double)dim1);
			form.pushStack((double)dim2);
		}

		// Saca un elemento, entero son row, x + y * i es elemento x,y
		public override EntradaStack Get(EntradaStack key)
		{
			// si es entero devuelve el vector
			if( key.IsInteger() )
			{
				// An integer key selects a whole row, so 2 returns row 2 as a Vector.
				return GetVector((int)key);
			}

			// si es complejo, la imaginaria es el row
			Complex k = key.ToComplex();

			// saca el valor en [row,col]
			return Get((int)k.y,(int)k.x);
		}

		// Set un elemento en la matriz
		public override void Set(EntradaStack key,EntradaStack valor)
		{
			// si es entero asigna el vector
			if( key.IsInteger() )
			{
				// asigna todo el vector
				SetVector((int) key,(Vector) valor);
				return;
			}

			// si es complejo, la imaginaria es el row
			Complex k = key.ToComplex();

			// asigna el valor en [row,col]
			Set((int)k.y,(int)k.x,valor);
		}

		// Clona la matriz
		public override EntradaStack Clone()
		{
			Matrix res = new Matrix(dim1,dim2);
			int i;
			int j;

			for( i = 0; i < dim1; i++ )
			{
				for( j = 0; j < dim2; j++ )
				{
					res.Set(i,j,Get(i,j).Clone());
				}
			}
			return res;
		}
	
		// calcula el determinante de la matriz
		public EntradaStack Determinante()
		{
			int    col;

			if( dim1 != dim2 )
			{
				FormCalc.Error(ErrorCalc.ErrorCalcInvalidDim);
			}

			// si las dimensiones son 1, devuelve la entrada
			if( dim1 == 1 )
			{
				return Get(0,0);
			}

			// Cofactor expansion down column 0; cost grows factorially, so large matrices are
			// slow.
			EntradaStack  det  = new EntradaDouble(0);
		
			for( col = 0; col < dim1; col++ )
			{
				EntradaStack entrada = Get(col,0);
				// The sign alternates with the row: +, -, +, ... for rows 0, 1, 2.
				EntradaDouble signo = new EntradaDouble(((col & 1) == 0) ? 1 : -1);

				det += signo * entrada * Reducida(col,0).Determinante();
			}

			return det;
		}

		// calcula la matriz reducida de quitar la fila "linea" y la columna "columna"
		public Matrix Reducida(int linea,int columna)
		{
			int i;
			int j;

			// The result is one smaller in each dimension, so a 1x1 input gives a 0x0 matrix.
			Matrix output = new Matrix(dim1-1,dim2-1);

			int i2 = 0;

			for( i = 0; i < dim1; i++ )
			{
				if( i != linea )
				{
					// copia la fila i-ezima dejando la columna 
					int j2 = 0;
					for( j = 0; j < dim2; j++ )
					{
						if( j != columna )
						{
							output.Set(i2,j2,Get(i,j).Clone());
							j2++;
						}
					}
					i2++;
				}
			}

			return output;
		}

		// Transpuesta de la matriz
		public Matrix Traspose()
		{
			Matrix output = new Matrix(dim2,dim1);
			int i;
			int j;

			for( i = 0; i < dim1; i++ )
			{
				for( j = 0; j < dim2; j++ )
				{
					output.Set(j,i,Get(i,j));
				}
			}
			return output;
		}



		// Crea una matriz 3x3
		public Matrix()
		{
			dim1 = 3;
			dim2 = 3;

			CreateMatrix();
		}

		// Esta sera la string para fromstring
		public override String ToString()
		{
			string output = "[";
			int i;
			int j;

			for( i = 0; i < dim1; i++ )
			{
				output += "[";

				for( j = 0; j < dim2; j++ )
				{
					output += Get(i,j).ToString();

					if( j < dim2-1 )
					{
						output += ",";
					}
				}

				output += "]";

				if( i < dim1-1 )
				{
					output += "\n";
				}
			}

			output += "]";

			return output;
		}

		public void	CreateMatrix()
		{
			// Rebuilds storage from dim1 and dim2, discarding any previous contents.
			matrix = new EntradaStack[dim1][];

			for( int i = 0; i < dim1; i++ )
			{
				matrix[i] = new EntradaStack[dim2];

				for( int j = 0; j < dim2; j++ )
				{
					// para formar una matriz de identidad

					matrix[i][j] = new EntradaDouble((i == j) ? 1 : 0);
				}
			}
		}
		
		/// <summary>
		/// Grows the matrix so that (fila, columna) is a valid cell; new cells are zero, and
		/// existing cells keep their values and positions. Rows are grown first, so new rows start
		/// at the old width and are widened with the others in the column step.
		/// </summary>
		public void CheckSize(int fila,int columna)
		{
			// comprueba que las filas son suficientes
			if( fila >= dim1 )
			{
				// crea un bloque de memoria para guardar la matriz original
				EntradaStack[][] temp = matrix;

				matrix = new EntradaStack[fila+1][];

				for( int f = 0; f < fila+1; f++ )
				{
					if( f < dim1 )
					{
						matrix[f] = temp[f];
					}
					else
					{
						matrix[f] = new EntradaStack[dim2];

						for( int j = 0; j < dim2; j++ )
						{
							matrix[f][j] = new EntradaDouble(0);
						}
					}
				}

				dim1 = fila+1;
			}

			// comprueba que las columnas son suficientes
			if( columna >= dim2 )
			{
				for( int f = 0; f < dim1; f++ )
				{
					EntradaStack[]	temprow = matrix[f];
					matrix[f] = new EntradaStack[columna+1];

					for( int c = 0; c < columna+1; c++ )
					{
						if( c < dim2 )
						{
							matrix[f][c] = temprow[c];
						}
						else
						{
							matrix[f][c] = new EntradaDouble(0);
						}
					}
				}

				dim2 = columna+1;
			}
		}

		public EntradaStack	Get(int fila,int columna)
		{
			// Get and Set both clone, so callers never share element objects with the matrix.
			return matrix[fila][columna].Clone();
		}

		public void Set(int fila,int columna,EntradaStack valor)
		{
			matrix[fila][columna] = valor.Clone();
		}
		public static Matrix operator *(Matrix m1,Vector v)
		{
			// The vector is turned into a single-column matrix, so an m x n matrix times a
			// length-n vector gives an m x 1 Matrix.
			return m1 * v.AsColumnVector();
		}

		public static Matrix Multiply(Matrix m1,Matrix m2)
		{
			int y;
			int x;
			int i;

			if( m1.dim2 != m2.dim1 )
			{
				FormCalc.Error(ErrorCalc.ErrorCalcInvalidDim);
			}

			Matrix output = new Matrix(m1.dim1,m2.dim2);

			for( y = 0; y < m1.dim1; y++ )
			{
				for( x = 0; x < m2.dim2; x++ )
				{
					// Sums start as EntradaDouble 0 and use the element operators, so symbolic
					// entries also accumulate.
					EntradaStack sum = new EntradaDouble(0);
					
					for( i = 0; i < m1.dim2; i++ )
					{
						sum += m1.Get(y,i) * m2.Get(i,x);
					}

					output.Set(y,x,sum);
				}
			}

			return output;

		}
		// multiplicacion de matrices 
		public static Matrix operator *(Matrix m1,Matrix m2)
		{
			return Multiply(m1,m2);
		}

		public static Matrix operator -(Matrix m1,Matrix m2)
		{
			return PorElementos(m1,m2,"-");
		}

		public static Matrix operator +(Matrix m1,Matrix m2)
		{
			return PorElementos(m1,m2,"+");
		}

		// Aplica op a cada par de elementos de dos matrices de igual dimension
		private static Matrix PorElementos(Matrix m1,Matrix m2,string op)
		{
			int x;
			int y;

			if( m1.dim1 != m2.dim1 || m1.dim2 != m2.dim2 )
			{
				FormCalc.Error(ErrorCalc.ErrorCalcInvalidDim);
			}

			Matrix output = new Matrix(m1.dim1,m1.dim2);

			for( y = 0; y < m1.dim1; y++ )
			{
				for( x = 0; x < m1.dim2; x++ )
				{
					output.Set(y,x,m1.Get(y,x).Op(op,m2.Get(y,x)));
				}
			}

			return output;
		}

		// Multiplica una matrix por un factor
		public static Matrix operator * (Matrix m,double factor)
		{
			EntradaDouble f = new EntradaDouble(factor);

			Matrix output = new Matrix(m.dim1,m.dim2);

			for( int y = 0; y < m.dim1; y++ )
			{
				for( int x = 0; x < m.dim2; x++ )
				{
					output.Set(y,x,(EntradaStack)(m.Get(y,x) * f));
				}
			}

			return output;
		}

		public static Matrix operator* (double factor,Matrix m)
		{
			return m * factor;
		}

		public override string ToStringRecoverable()
		{
			// Each element is written inside <row idx> and <item idx> tags, which BuildFromXML
			// reads back by position.
			string output = string.Format("<{0} dim1='{1}' dim2='{2}'>",GetType().Name,dim1,dim2);

			// Cada elemento queda en un fila
			for( int i = 0; i < dim1; i++ )
			{
				output += string.Format("<row idx='{0}'>",i);

				for( int j = 0; j < dim2; j++ )
				{
					output += string.Format("<item idx='{0}'>",j) +
						Get(i,j).ToStringRecoverable() +
						"</item>";
				}

				output+= "</row>";
			}

			output += "</"+GetType().Name+">";

			return output;
		}

		public override bool BuildFromXML(XmlNode node)
		{
			// Children are read by index, not by their idx attribute, so rows and items must
			// appear in order.
			dim1 = int.Parse(node.Attributes["dim1"].Value);
			dim2 = int.Parse(node.Attributes["dim2"].Value);

			CreateMatrix();

			for( int i = 0; i < dim1; i++ )
			{
				XmlNode nrow = node.ChildNodes[i];

				for( int j = 0; j < dim2; j++ )
				{
					XmlNode hijo  = nrow.ChildNodes[j];
					EntradaStack elem = FromString(hijo.InnerXml);
					Set(i,j,elem);
				}
			}

			return true;
		}

		// Normaliza la matriz, haciendo la entrada en la posicion i = 1
		//
		// Mira la pare [i,i], si es cero, devuelve falso, si no divide toda la fila
		// i por este valor, y devuelve true

		public bool Normalize(int i)
		{
			// When the pivot is zero the row is left unchanged and false tells the caller to skip
			// the reduction step.
			EntradaStack diag = Get(i,i);
			
			// No se puede
			if( diag.IsZero() )
			{
				return false;
			}

			for( int col = 0; col < dim2; col++ )
			{
				// Dividing by a clone of diag keeps the divisor fixed while the diagonal cell
				// itself is overwritten in the loop.
				Set(i,col,Get(i,col) / diag.Clone());
			}

			return true;
		}

		// Reduce las columnas y filas, dejando el elemento i,i como pivote
		public void Reduce(int i)
		{
			for( int izda = 0; izda < dim1; izda++ )
			{
				// para cada columna que no sea la del i-ezimo

				if( i != izda )
				{
					// The factor is read before the loop changes column i of this row, which is
					// why it is held in entry. Row i should already be normalized so that column i
					// becomes zero.
					EntradaStack entry = Get(izda,i);

					// recorre toda la fila reduciendola
					// entry =  (fila = fila - fila[i] * entry); i
					for( int col = 0; col < dim2; col++ )
					{
						Set(izda,col,(Get(izda,col) - entry.Clone() * Get(i,col)));
					}
				}
			}
		}

		public override void BuildGrupoFunciones(GrupoFunciones g)
		{
			g.SetFunciones(metodos);
		}

		public static string [] metodos = new string[]
		{
			"GaussJordan",
			"Inv",
			"Det",
			"Transpose",
			"NormalizeRow",
			"ReduceRow",
			"GetRow",
			"SetRow"
		};

		public override bool EvalMethod(string op, FormCalc form)
		{
			int i;
			Matrix m;
			Vector v;

			switch( op.ToUpper() )
			{
				case "GETROW":
					// This first pop removes the operand that was already on the stack; the
					// argument is popped after it.
					form.popStack();
					i      = form.popStack().ToInteger();
					if( i < 0 || i >= dim1 )
						FormCalc.Error(ErrorCalc.ErrorCalcInvalidParameter);
					form.pushStack(new Vector(matrix[i]));
					return true;
				case "SETROW":
					form.popStack();
					i      = form.popStack().ToInteger();
					v      = (Vector) form.popStack();
					// The row must be as long as the matrix is wide.
					if( v.coords.Length != dim2 )
						FormCalc.Error(ErrorCalc.ErrorCalcInvalidDim);
					matrix[i] = (EntradaStack[]) v.coords.Clone();
					form.pushStack(this);
					return true;
				case "INV":
					form.popStack();
					form.pushStack(Invert());
					return true;
	
				case "GAUSSJORDAN":
					m = (Matrix) form.popStack().Clone();
					m.GaussJordan();
					form.pushStack(m);
					return true;

				case "NORMALIZEROW":
					m      = (Matrix) form.popStack().Clone();
					// The row index is popped after the matrix, so the matrix must be above the
					// index on the stack.
					i      = (int) form.popStack();
					m.Normalize(i);
					form.pushStack(m);
					return true;

				case "REDUCEROW":
					m      = (Matrix) form.popStack().Clone();
					i      = (int) form.popStack();
					m.Reduce(i);
					form.pushStack(m);
					return true;

				case "TRANSPOSE":
					form.popStack();
					form.pushStack(Traspose());
					return true;
				
				case "DET":
					form.popStack();
					form.pushStack(Determinante());
					return true;
			}

			return false;
		}


		// Hace el abs de la matriz, devuelve su determinante
		public override EntradaStack Abs()
		{
			// For a matrix, the absolute value is defined as its determinant.
			return Determinante();
		}

		// hace la reduccion gauss-jordan de la matriz en la posicion
		// desde dim2-dim1 hasta dim2
		public void GaussJordan()
		{
			// deja la parte izquierda como la identidad
			for( int i = 0; i < dim1; i++ )
			{
				// ordena las filas aun no usadas, asi el pivote es el mayor de su columna
				Sort(i);
				if( Normalize(i) )
				{
					Reduce(i);
				}
			}
		}

		public Matrix Invert()
		{
			int i;
			int j;

			if( dim1 != dim2 )
			{
				FormCalc.Error(ErrorCalc.ErrorCalcInvalidDim);
			}

			// hace una matriz del doble de tamano y la llena con la matriz de identidad
			// a la derecha de la original
			Matrix id = new Matrix(dim1,dim2*2);
				
			for( i = 0; i < dim1; i++ )
			{
				for( j = 0; j < dim2; j++ )
				{
					id.Set(i,j,Get(i,j));
				}
					
			}

			for( j = 0; j < dim1; j++ )
			{
				// The new matrix already has ones on the left diagonal, so only the right identity
				// block needs setting.
				id.Set(j,j+dim2,new EntradaDouble(1));
			}

			id.GaussJordan();

			Matrix res = new Matrix(dim1,dim2);

			for( i = 0; i < dim1; i++ )
			{
				for( j = 0; j < dim2; j++ )
				{
					res.Set(i,j,id.Get(i,j+dim2));
				}
			}

			return res;
		}
		
		public void Swap(int a,int b)
		{
			int i;
			
			for( i = 0; i < dim2; i++ )
			{
				EntradaStack temp = Get(a,i);
				Set(a,i,Get(b,i));
				Set(b,i,temp);
			}
		}
		
		public void Sort(int desde)
		{
			try
			{
				// Bubble sort over dim1 passes, so rows from desde on end up in descending order
				// compared column by column.
				for( int i = 0; i < dim1; i++ )
				{
					for( int j = desde; j < dim1-1; j++ )
					{
						// hace un sort de burbuja
						if( CompareLineas(j,j+1) < 0 )
						{
							Swap(j,j+1);
						}
					}
				}
			}
			catch(Exception)
			{ // si la matriz tiene algo simbolico, no hay sort
			}
		}

		// compare R with R+1, returns -1,0,1
		public int CompareLineas(int a,int b)
		{
			int i;

			try
			{
				for( i = 0; i < dim2; i++ )
				{
					// Larger magnitudes first, so the pivots are the largest in their column.
					double f1 = Math.Abs(Get(a,i).ToDouble());
					double f2 = Math.Abs(Get(b,i).ToDouble());

					if( f1 > f2 )
					{
						return 1;
					}
					if( f1 < f2 )
					{
						return -1;
					}
				}
			}
			catch(Exception)
			{ // si la matriz tiene algo simbolico, no hay compare
			}

			return 0;
		}
			
		// el operador binario puede ser + - o *
		public override EntradaStack Op(String op,EntradaStack param)
		{
			switch( op )
			{
				case "+":
					return this + (Matrix) param;
				case "*":
					if( param is Matrix )
					{
						return this * (Matrix) param;
					}
					if( param is Vector )
					{
						return this * (Vector) param;
					}
					return this * (double) param;

				case "-":
					return this - (Matrix) param;
			}

			return null;
		}

		public override bool Edit(FormCalc form)
		{
			MatrixEditor m = new MatrixEditor(this);
			bool r;
			r = m.ShowDialog() == DialogResult.OK;
			form.pushStack(this);
			return r;
		}

		// Devuelve el tamano x filas
		public override EntradaStack Size()
		{
			int output = matrix.Length;

			if( output > 0 )
			{
				int h      = matrix[0].Length;

				return new EntradaArray().Add(new EntradaDouble(output)).Add(new EntradaDouble(h));
			}
			else
			{
				return new EntradaArray().Add(new EntradaDouble(0)).Add(new EntradaDouble(0));
			}

		}

		public override SizeClip  GetSize(Graphics g,object n)
		{
			int i;
			int j;

			RenderExpresion.SetReduced();

			SizeClip  output = new SizeClip();
			
			alturas = new int[dim1];
			anchuras = new int[dim2];
			sizes    = new SizeClip[dim1*dim2];

			// calcula el tamano necesario para cada entrada
			for( i = 0; i < dim1; i++ )
			{
				for( j = 0; j < dim2; j++ )
				{
					EntradaStack elem = Get(i,j);
					
					SizeClip size = elem.GetSize(g,(object)(-1));
					
					// An empty cell size is returned at once as the size of the whole matrix, so
					// nothing is drawn.
					if( size.Width == 0 && size.Height == 0 )
					{
						RenderExpresion.ReleaseReduced();
						return size;
					}
					
					// 5 pixels of padding per cell; a 10x8 entry reserves a 15x13 cell.
					alturas[i] = Math.Max(alturas[i],size.Height+5);
					anchuras[j] = Math.Max(anchuras[j],size.Width+5);
					sizes[i*dim2+j] = size;
				}
			}
			
			// calcula el height de la matriz
			output.Width = 0;
			output.Height = 0;

			for( i  = 0; i < dim1; i++ )
			{
				output.Height += alturas[i];
			}

			for( j  = 0; j < dim2; j++ )
			{
				output.Width += anchuras[j];
			}

			output.Width += 2*ANCHURAPARENTESIS;

			// Both baseline adjustments are half the height, which centers the matrix vertically
			// on the line.
			output.ajusteDerecha = output.Height / 2;
			output.ajusteIzquierda = output.Height / 2;

			RenderExpresion.ReleaseReduced();

			return output;
		}
		
		// Dibuja la matriz en la posicion y con la alineacion dada por
		// el sizeclip.
		public override bool  Draw(Graphics g,Rectangle rect,SizeClip size,Alineacion a,object n,Color fondo)
		{
			Rectangle r = RenderExpresion.ComputeDrawRect(rect,size,a);

			Pen p = new Pen(Color.Black);

			RenderExpresion.SetReduced();

			Rectangle celda;
			celda = new Rectangle();
			
			using (Brush brushFondo = new SolidBrush(fondo))
				g.FillRectangle(brushFondo,rect);

			// Dibuja primero la matriz
			
			celda.Y = r.Top;

			for( int i = 0; i < dim1; i++ )
			{
				celda.Height = alturas[i];
				
				celda.X = r.X + ANCHURAPARENTESIS;

				for( int j = 0; j < dim2; j++ )
				{
					celda.Width = anchuras[j];

					EntradaStack elem = Get(i,j);

					elem.Draw(g,celda,sizes[i*dim2+j],Alineacion.AlineacionCentro,n,fondo);

					celda.X = celda.Right;
				}
				
				celda.Y = celda.Bottom;
			}

			Point [] poly = new Point[4];
			
			poly[0].X = r.Left + ANCHURAPARENTESIS;
			poly[0].Y = r.Bottom;
			// Each bracket is a four-point line that starts at the corner, steps in by a quarter
			// of the width, runs down the side and steps back out.
			poly[1].X = r.Left + ANCHURAPARENTESIS/4;
			poly[1].Y = r.Bottom - ANCHURAPARENTESIS; 
			poly[2].X = r.Left + ANCHURAPARENTESIS/4;
			poly[2].Y = r.Top + ANCHURAPARENTESIS;
			poly[3].X = r.Left + ANCHURAPARENTESIS;
			poly[3].Y = r.Top;

			DrawPolyline(g,p,poly);

			poly[0].X = r.Right - ANCHURAPARENTESIS;
			poly[0].Y = r.Bottom;
			poly[1].X = r.Right - ANCHURAPARENTESIS/4;
			poly[1].Y = r.Bottom - ANCHURAPARENTESIS; 
			poly[2].X = r.Right - ANCHURAPARENTESIS/4;
			poly[2].Y = r.Top + ANCHURAPARENTESIS;
			poly[3].X = r.Right - ANCHURAPARENTESIS;
			poly[3].Y = r.Top;

			DrawPolyline(g,p,poly);
			p.Dispose();

			RenderExpresion.ReleaseReduced();

			return true;
		}

		private void DrawPolyline(Graphics g,Pen p,Point [] puntos)
		{
			for( int i = 1; i < puntos.Length; i++ )
			{
				g.DrawLine(p,puntos[i-1].X,puntos[i-1].Y,puntos[i].X,puntos[i].Y);
			}
		}
	}
}
