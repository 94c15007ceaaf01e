/*
 * A modal form edits a Matrix in place on a scrollable grid with numbered row and column headers.
 * selLin and selCol mark the selected cell. Typed keys build textoEntrada, which is parsed with
 * EntradaStack.FromString and written to that cell. CheckSize runs first so the write lands inside
 * the matrix. Arrow keys move the selection and clear the typed text. The Done menu item ends the
 * dialog with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SmartSciCalc
{
	public class MatrixEditor : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;

		public const int ALTURALINEA = 14;
		public const int ANCHOPRIMCOL = 14;
		public const int DEFAULTANCHURACOLUMNA = 60;
		public const string FORMATOEDITORMATRICES = "{0:G6}";

		/// <summary>
		/// Holds the text being typed for the selected cell; moving the selection clears it, and
		/// Enter reloads it from the cell.
		/// </summary>
		public string         textoEntrada = "";
		public Matrix         matrix = null;
		public int            offsetX = 0;
		public int            offsetY = 0;
		public int		      selLin = 0;
		public int	          selCol = 0;
		/// <summary>
		/// When true, Down and Right may move past the last row or column, and typing there grows
		/// the matrix through CheckSize.
		/// </summary>
		public bool			  freeSize = false;
		
		public int			  anchuraColumnas = DEFAULTANCHURACOLUMNA;

		public Pen			  penCabecera = new Pen(Color.Turquoise);
		public Brush		  brushCabecera = new SolidBrush(Color.Gray);
		public Brush		  brushTexto = new SolidBrush(Color.Black);
		public Brush		  brushCell = new SolidBrush(Color.White);
		public Brush		  brushSelCell = new SolidBrush(Color.LightGray);

		public MatrixEditor(Matrix m)
		{
			// inicializa los componentes
			InitializeComponent();

			// The caller's matrix object is kept, so every edit changes it directly.
			matrix = m;

			KeyPress += new KeyPressEventHandler(MatrixEditor_KeyPress);
		}

		private void MatrixEditor_KeyPress(object sender, KeyPressEventArgs e)
		{
			char key = e.KeyChar;

			if( key == 27 )
			{
				if( textoEntrada != "" )
				{
					// Escape drops the last typed character and writes the shortened text back to
					// the cell.
					textoEntrada = textoEntrada.Substring(0, textoEntrada.Length-1);
					matrix.Set(selLin,selCol,EntradaStack.FromString(textoEntrada));
					Refresh();
				}
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				penCabecera.Dispose();
				brushCabecera.Dispose();
				brushTexto.Dispose();
				brushCell.Dispose();
				brushSelCell.Dispose();
			}
			base.Dispose( disposing );
		}

		// Garantiza que la vista del focus se muestre
		private void GarantizaVistaFocus()
		{
			Rectangle focus = new Rectangle(ANCHOPRIMCOL+anchuraColumnas*selCol,ANCHOPRIMCOL+selLin*ALTURALINEA,anchuraColumnas,ALTURALINEA);

			// The offset is the amount by which the selected cell's far edge passes the form's
			// edge, or zero. For example, with width 60 and selCol 3, the right edge is
			// 14+180+60=254; if Width is 186, offsetX is 68.
			offsetX = Math.Max(0,focus.Left+focus.Width-Width);
			offsetY = Math.Max(0,focus.Top+focus.Height-Height);
		}

		// Evento Paint
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics graph = e.Graphics;

			// Garantiza que el focus se vea
			GarantizaVistaFocus();

			// Primero dibuja las 2 filas de cabecerass

			for( int i = 0; i < matrix.dim1; i++ )
			{
				// Row headers move only with offsetY, so they stay at the left edge while the grid
				// scrolls sideways.
				Rectangle r = new Rectangle(0,-offsetY+(i+1)*ALTURALINEA,ANCHOPRIMCOL,ALTURALINEA);

				graph.FillRectangle(brushCabecera,r);
				graph.DrawRectangle(penCabecera,r);

				graph.DrawString(String.Format("{0}",i+1),Font,brushTexto,r.Left+1,r.Top+1);
			}

			for( int j = 0; j < matrix.dim2; j++ )
			{
				Rectangle r = new Rectangle(-offsetX+ANCHOPRIMCOL+j*anchuraColumnas,0,anchuraColumnas,ALTURALINEA);

				graph.FillRectangle(brushCabecera,r);
				graph.DrawRectangle(penCabecera,r);

				graph.DrawString(String.Format("{0}",j+1),Font,brushTexto,r.Left+1,r.Top+1);
			}

			// Dibuja la propia matriz

			for( int row = 0; row < Math.Max(matrix.dim1,selLin+1); row++ )
			{
				// The loops reach the selection even beyond the matrix, so a selected cell outside
				// it is still drawn highlighted; only cells inside the matrix get text.
				for( int col = 0; col < Math.Max(matrix.dim2,selCol+1); col++ )
				{
					Rectangle r = new Rectangle(-offsetX+ANCHOPRIMCOL+anchuraColumnas*col,-offsetY+ANCHOPRIMCOL+row*ALTURALINEA,anchuraColumnas,ALTURALINEA);

					graph.FillRectangle((row == selLin && col == selCol) ? brushSelCell : brushCell,r);
					graph.DrawRectangle(penCabecera,r);

					if( row < matrix.dim1 && col < matrix.dim2 )
					{
						// Dibuja el texto
						string output = String.Format(FormCalc.nfi,FORMATOEDITORMATRICES,matrix.Get(row,col).ToDouble());

						SizeF size = graph.MeasureString(output,Font);

						// Text is right-aligned: its x is the cell's right edge minus the measured
						// text width.
						graph.DrawString(output,Font,brushTexto,-offsetX+ANCHOPRIMCOL+anchuraColumnas*col+anchuraColumnas - (int)size.Width,-offsetY+ANCHOPRIMCOL+row*ALTURALINEA);
							
					}
				}
			}
		}

		/// <summary>
		/// Clearing the typed text makes the next digit start a fresh entry in the newly selected
		/// cell.
		/// </summary>
		public void Redraw()
		{
			textoEntrada = "";
			Refresh();
		}

		public void OnUp()
		{
			selLin = Math.Max(0,selLin = selLin - 1);
			Redraw();
		}

		public void OnDown()
		{
			if( freeSize )
			{
				selLin++;
			}
			else
			{
				selLin = Math.Min(matrix.dim1-1,selLin = selLin+1);
			}
			Redraw();
		}

		public void OnLeft()
		{
			selCol = Math.Max(0,selCol = selCol - 1);
			Redraw();
		}

		public void OnRight()
		{
			if( freeSize )
			{
				selCol++;
			}
			else
			{
				selCol = Math.Min(matrix.dim2-1,selCol = selCol+1);
			}
			Redraw();
		}

		protected override void OnKeyDown(KeyEventArgs arg)
		{
			char key = (char)0;

			switch( arg.KeyData )
			{
				case Keys.Up:
					OnUp();
					return;
				case Keys.Down:
					OnDown();
					return;
				case Keys.Left:
					OnLeft();
					return;

				case Keys.Right:
					OnRight();
					return;

				case Keys.Enter:
					// Following keys then extend the cell's current value instead of replacing it.
					textoEntrada = matrix.Get(selLin,selCol).ToString();
					return;
				
			}

			// Codes 48 to 57 are Keys.D0 to D9 with no modifiers, so the character equals the
			// code; a digit with a modifier does not match.
			if( (int) arg.KeyData >= 48 && (int) arg.KeyData <= 57 ) // numero
			{
				key = (char) ((int)arg.KeyData - 48 + 48);
			}

			// The first F8 appends a decimal point, and later presses toggle a leading minus: "12"
			// becomes "12.", then "-12.", then "12.".
			if( arg.KeyData == Keys.F8 )
			{
				bool fraccion = false;

				// comprueba que no tenga decimales
				for( int i = 0; i < textoEntrada.Length; i++ )
				{
					if( textoEntrada[i] == '.' )
					{
						fraccion = true;
					}
				}
				
				if( fraccion )
				{
					// cambia el signo de la entrada
					if( textoEntrada.Length > 0 && textoEntrada[0] == '-' )
					{
						textoEntrada = textoEntrada.Substring(1);
					}
					else
					{
						textoEntrada = '-' + textoEntrada;
					}
				}
				else
				{
					// add decimal point
					key = '.';
				}
			}

			if( key > 0 )
			{
				// si el texto es cero lo borra
				if( textoEntrada == "0" )
				{
					// A lone "0" is replaced, so typing 5 after it gives "5", not "05".
					textoEntrada = "";
				}
				textoEntrada += key;
			}

			if( textoEntrada != "" && textoEntrada != null )
			{
				// This grows the matrix first, so the Set below never indexes past its rows or
				// columns.
				matrix.CheckSize(selLin,selCol);
				matrix.Set(selLin,selCol,EntradaStack.FromString(textoEntrada));
			}
			
			Refresh();

			base.OnKeyDown(arg);
		}

		// Inicializacion de la ventana ////////////////////////////////////////////////////////

		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();

			// Inicializa el menu
			mainMenu1.MenuItems.Add(menuItem1);

			menuItem1.Text = "Done";
			menuItem1.Click += new System.EventHandler(this.menuItem1_Click);

			ClientSize = new System.Drawing.Size(186, 185);
			Font = new Font("Nina",9, FontStyle.Regular);
			Menu = mainMenu1;
			Text = "MatrixEditor";
		}

		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult closes the modal form, and ShowDialog returns OK.
			DialogResult = DialogResult.OK;
		}
	}
}
