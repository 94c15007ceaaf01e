/*
 * Walks a Matrix row by row: First resets to (0,0), and Next advances the column, wraps to the
 * next row and returns null once the rows are used up.
 */
namespace SmartSciCalc
{
	/// <summary>
	/// Summary description for Matrix.
	/// </summary>
	public class MatrixIterador : Iterador {
		public int fila,columna;
		public Matrix matrix;
		public MatrixIterador(Matrix m) 
		{
			matrix=m;
			fila=0;
			columna=0;
		}
		
		public override EntradaStack First() {
			fila=0;columna=0;
			return matrix.Get(fila,columna);
		}

		public override EntradaStack Next() {
			columna++;
			if(columna>=matrix.dim2) {
				fila++;
				columna=0;
			}
			if(fila>=matrix.dim1)
				return null;
			return matrix.Get(fila,columna);
		}

		public override bool AtEnd() {
			return fila>=matrix.dim1;
		}
	}
}
