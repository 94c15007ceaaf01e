/*
 * Draws the calculator's register stack from the bottom up. TextCalc holds shared text helpers
 * that move a drawing position (x, y), and StackView.Render walks FormCalc's registers, letting
 * each entry draw itself or falling back to its text. Arrow keys scroll by half the view. Render
 * returns without drawing while the start y and register 0 are unchanged, and the off-screen
 * bitmap used by OnPaint keeps the last frame on screen in that case.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace SmartSciCalc
{
	/// <summary>
	/// The right-aligned helpers treat y as the bottom of the current row and draw leftward from x,
	/// while DrawMultilineLeft treats y as the row's top; each helper leaves x and y moved to where
	/// it stopped.
	/// </summary>
	public abstract class TextCalc : Panel
	{
		public const int SIZECHARX = 7;
		public const int SIZECHARY = 16;
		public const int SIZEPUNTOSSUSPENSIVOS = 20;
		public FormCalc form;
		public Brush brushBackground;
		public int x = 0;
		public int y = 0;
		public static Font font = new Font("nina",11,FontStyle.Regular);
		public static Font fontSubrayado = new Font("nina",11,FontStyle.Underline);
		public static Brush brush = new SolidBrush(Color.Black);
		public static Brush brushNumeros = new SolidBrush(Color.LightSalmon);
		public static Brush brushArrow = new SolidBrush(Color.DarkGray);
		public static Pen penCursor = new Pen(Color.Black);

		public abstract int MargenIzquierdo();
		public abstract int MargenDerecho();

		public int maxSizeX = 0;
		public TextCalc(FormCalc f)
		{
			form = f;
			BackColor = Color.White;
		}
		/// <summary>
		/// Sums character widths from the start until they exceed Width less twice
		/// SIZEPUNTOSSUSPENSIVOS, then draws only the characters before that point on one row with
		/// newlines ignored, adding "..." when any were dropped. Example: Width 200 gives a
		/// 160-pixel limit.
		/// </summary>
		public void DrawSinglelineRight(Graphics g,string s,Color color,Color background,bool cursor)
		{
			x = 0;
			bool puntossuspensivos = false;
			int NCHARS =0;
			for(;NCHARS < s.Length;NCHARS++)
			{
				string ss = s.Substring(NCHARS,1);
				SizeF size2 = g.MeasureString(ss,TextCalc.font);
				x += (int)size2.Width;
				if(x > Width-SIZEPUNTOSSUSPENSIVOS-SIZEPUNTOSSUSPENSIVOS)
				{
					puntossuspensivos = true;
					break;
				}
			}
			x = Width;
			if(puntossuspensivos)
			{                              
				DrawMultilineRight(g,s.Substring(0,NCHARS),color,background,cursor,true);
				x = Width - SIZEPUNTOSSUSPENSIVOS+5;
				using(Brush brushPuntos = new SolidBrush(color))
					g.DrawString("...",font,brushPuntos,Width-SIZEPUNTOSSUSPENSIVOS,y-SIZECHARY);
			}
			else
			{
				DrawMultilineRight(g,s.Substring(0,NCHARS),color,background,cursor,true);
			}
		}
		/// <summary>
		/// Draws from the last character backwards, each one just left of the previous. A newline
		/// (unless ignored) or passing the left margin starts a fresh row above, with x back at
		/// Width and that row's background filled; drawing stops once y drops below 0.
		/// </summary>
		public void DrawMultilineRight(Graphics g,string s,Color color,Color background,bool cursor,bool ignoreNewLine)
		{
			Brush brush = new SolidBrush(color);
			Brush bbkg = new SolidBrush(background);

			g.FillRectangle(bbkg,new Rectangle(0,y-SIZECHARY,Width,SIZECHARY));
			// The underlined character sits one index before cursorPos, or at Length-2 when
			// cursorPos is -1; for example "abc" with -1 underlines "b". After 1200 ms since
			// CalcEntry.lastMultiKey, curPos becomes -1, which matches nothing.
			int curPos = form.cursorPos;
			if(curPos == -1)
				curPos = s.Length-1;
			curPos--;
			TimeSpan ts = DateTime.Now - CalcEntry.lastMultiKey;
			if(ts.TotalMilliseconds >= 1200)
				curPos = -1;

			for(int i = s.Length-1;i >= 0;i--)
			{
				String ss = s.Substring(i,1);
				if(!ignoreNewLine && ss == "\n")
				{
					x = Width;
					y -= SIZECHARY;
					g.FillRectangle(bbkg,new Rectangle(0,y-SIZECHARY,Width,SIZECHARY));
				}
				else
				{
					SizeF size2 = g.MeasureString(ss,TextCalc.font);
					g.DrawString(ss, (i != curPos) ? font : fontSubrayado, brush , x - size2.Width,y - SIZECHARY);
					x -= (int)size2.Width;

					if(x < MargenIzquierdo())
					{
						x = Width;
						y-=SIZECHARY;
						g.FillRectangle(bbkg,new Rectangle(0,y-SIZECHARY,Width,SIZECHARY));
					}
				}

				if(cursor)
				{
					if(i == form.cursorPos || (i==s.Length-1 && form.cursorPos == -1))
					{
						g.DrawLine(penCursor, x-1,y-SIZECHARY,x-1,y);
					}
				}
				if(y < 0)
					break;
			}
			brush.Dispose();
			bbkg.Dispose();
		}
		/// <summary>
		/// Counts row breaks, not rows: one per newline and one each time the running width passes
		/// Width minus the left margin, so text that fits on one row returns 0. DrawMultilineLeft
		/// lifts y by this many rows before drawing downward.
		/// </summary>
		public int ComputeNumLines(Graphics g,string s)
		{
			int nlines=0,x = 0;
			for(int i = 0;i < s.Length;i++)
			{
				String ss = s.Substring(i,1);

				SizeF size2 = g.MeasureString(ss,TextCalc.font);
				x += (int)size2.Width;
				if(x > Width-MargenIzquierdo() || ss == "\n")
				{
					nlines++;
					x = 0;
				}
			}
			return nlines;
		}


		public void DrawMultilineLeft(Graphics g,string s,Color color,Color background,bool cursor)
		{			                       
			int curPos = form.cursorPos;
			if(curPos == -1)
				curPos = s.Length-1;
			curPos--;
			TimeSpan delta = DateTime.Now - CalcEntry.lastMultiKey;
			if(delta.TotalMilliseconds > 1200)
				curPos = -1;

			
			y-= ComputeNumLines(g,s)*SIZECHARY;
			Brush brush = new SolidBrush(color);
			Brush bbkg = new SolidBrush(background);

			// The first row's text is drawn at y, so its background starts there too.
			g.FillRectangle(bbkg,new Rectangle(0,y,Width,SIZECHARY));

			for(int i = 0;i < s.Length;i++)
			{
				String ss = s.Substring(i,1);
				if(ss == "\n")
				{
					x = 0;
					y+= SIZECHARY;
					g.FillRectangle(bbkg,new Rectangle(0,y,Width,SIZECHARY));
				}
				else
				{
					SizeF size2 = g.MeasureString(ss,TextCalc.font);
					g.DrawString(ss, (i != curPos) ? font : fontSubrayado, brush , x,y);
					x += (int)size2.Width;

					if(x > Width-MargenIzquierdo())
					{
						x = 0;
						y+=SIZECHARY;
						g.FillRectangle(bbkg,new Rectangle(0,y,Width,SIZECHARY));
					}
				}
				if(cursor)
				{
					if(i == form.cursorPos || (i==s.Length-1 && form.cursorPos == -1))
					{                   
						g.DrawLine(penCursor, x-1,y,x-1,y + SIZECHARY);
					}
				}
			}
			brush.Dispose();
			bbkg.Dispose();
		}

		public virtual void OffsetObject(EntradaStack s,SizeClip size,object n,Graphics g)
		{
		}
		/// <summary>
		/// Returns false without drawing when the entry reports zero width, so the caller can fall
		/// back to text. Otherwise it takes the entry's height above y, lets OffsetObject set the
		/// offset, then clamps offset.X to 0 through the entry's width minus the visible width. In
		/// StackView a 200-pixel panel shows 188 pixels, so a 300-pixel entry scrolls up to 112 and
		/// a narrower one stays at 0. Gray triangles mark hidden content at the edges.
		/// </summary>
		public bool Draw(EntradaStack s, Graphics g,object n,Color fondo)
		{
			SizeClip size = s.GetSize(g,n);
			maxSizeX = Math.Max(size.Width,maxSizeX);
			if(size.Width == 0)
				return false;
			Rectangle rect = new Rectangle(MargenIzquierdo(),y-size.Height,Width-MargenIzquierdo()-MargenDerecho(),size.Height);
			y-=size.Height;
			
			OffsetObject(s,size,n,g);

			size.offset.X = Math.Max(0,Math.Min(size.offset.X,size.Width - rect.Width));

			bool rc = s.Draw(g,rect,size,Alineacion.AlineacionDerecha,n,fondo); 

			if(size.offset.X+Width < size.Width)
			{
				// flecha izquirda
				int x = 0+MargenIzquierdo();
				Point[] p1 = new Point[] 
							 { 	new Point(x,rect.Top+rect.Height/2),
								 new Point(x+5,rect.Top),new Point(x+5,rect.Bottom)};
				g.FillPolygon(brushArrow,p1);
			}
			if(size.offset.X > 0)
			{
				Point[] p1 = new Point[] 
							 { 	new Point(rect.Right, rect.Top+rect.Height/2),
								 new Point(rect.Right-5,rect.Top),new Point(rect.Right-5,rect.Bottom)};
				g.FillPolygon(brushArrow,p1);
			}
			return rc;
		}
	}
	
	public class StackView: TextCalc,IKeyControl
	{
		public static bool bDrawStrings = false;

		public const int MARGENDERECHO = 0;
		public const int MARGENIZQUIERDO = 12;
		/// <summary>
		/// With 1, the default, every register except register 0 is drawn on one clipped row; 2
		/// clips all of them, and other values let every register wrap.
		/// </summary>
		public int nCutChars = 1;
		public Image image;
		
		public int DeltaOffsetX
		{
			get
			{
				return (Width - MargenDerecho()-MargenIzquierdo())/2;
			}
		}
		public int DeltaOffsetY
		{
			get
			{
				return Height/2;
			}
		}
		
		/// <summary>
		/// Render compares these against register 0's reference and the start y. Redraw sets
		/// lastYRenderStack to -100 and Left/Right set it to 0 so that the next Render repaints.
		/// </summary>
		public EntradaStack lastReg0 = null;
		public int lastYRenderStack = 0;
		public int offsetX = 0;
		public int offsetY = 0;

		public StackView(FormCalc f):base(f)
		{
			form = f;
			BackColor = Color.White;
		}
		public override int MargenDerecho()
		{
			return MARGENDERECHO;
		}
		public override int MargenIzquierdo()
		{
			return MARGENIZQUIERDO;
		}
		public override void OffsetObject(EntradaStack s,SizeClip size,object n,Graphics g)
		{
			size.offset.X = offsetX;
			size.offset.Y = 0;
		}
		public void ResetView()
		{
			offsetX = 0;
			offsetY = 0;
		}
		public Bitmap bitmap;
		protected override void OnKeyDown(KeyEventArgs e)
		{
			_OnKeyDown(e);
		}
		public void _OnKeyUp(KeyEventArgs e)
		{
		}
		/// <summary>
		/// Up raises offsetY by half the height, showing registers further up, and Down lowers it
		/// no further than 0. Left and Right move offsetX by DeltaOffsetX, with Left capped at
		/// maxSizeX-Width and Right floored at 0.
		/// </summary>
		public void _OnKeyDown(KeyEventArgs e)
		{
			switch(e.KeyData)
			{
				case Keys.Up:
					offsetY += DeltaOffsetY;
					Refresh();
					break;
				case Keys.Down:
					offsetY = Math.Max(offsetY-DeltaOffsetY,0);
					Refresh();
					break;
				case Keys.Right:
					lastYRenderStack = 0;
					offsetX = Math.Max(offsetX-DeltaOffsetX,0);
					Refresh();
					break;
				case Keys.Left:
					lastYRenderStack = 0;
					offsetX = Math.Min(maxSizeX-Width,offsetX+DeltaOffsetX);
					Refresh();
					break;
			}
		}
		public bool OnKeyPress(FormCalc form,object sender,KeyPressEventArgs e)
		{
			char c = e.KeyChar;
			if(c == (char)(Keys.Escape))
			{
				form.SetViewStack(false);
				return true;
			}
			return false;
		}
		public void Redraw()
		{
			lastYRenderStack = -100;
			Refresh();
		}
		/// <summary>
		/// With a bitmap, Render draws into it and the bitmap is copied out, so a Render that
		/// returns early still shows the last frame.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			if(bitmap != null)
			{
				using(Graphics g = Graphics.FromImage(bitmap))
					Render(g);
				e.Graphics.DrawImage(bitmap,0,0);
				return;
			}
			Render(e.Graphics);
		}
		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			if(bitmap != null)
				bitmap.Dispose();
			bitmap = new Bitmap(Width,Height);
			using(Graphics g = Graphics.FromImage(bitmap))
				g.FillRectangle(new SolidBrush(Color.White),0,0,Width,Height);
			// The new bitmap is blank, so the stack is drawn again whatever changed.
			Redraw();
		}

        /// <summary>
        /// Stacks registers upward from Height-2+offsetY, with register 0 lowest. Rows alternate
        /// light cyan and light yellow by index, the margin strip shows i+1 over the height that
        /// row used, and a label, when shown, takes an extra row above.
        /// </summary>
        public void Render(Graphics g)
		{
			y = Height-2+offsetY;
			x = Width;

		
			if(y == lastYRenderStack && form.GetReg(0) == lastReg0)
			{
				return;
			}

			g.Clear(Color.White);
			maxSizeX = 0;
			lastYRenderStack = y;
			lastReg0 = form.GetReg(0);
			for(int i=0;i < form.registros.Count;i++)
			{
				int yy = y;

				EntradaStack s = form.GetReg(i);
				SizeClip size = s.GetSize(g,this);
				maxSizeX = Math.Max(size.Width-MargenDerecho()-MargenIzquierdo(),maxSizeX);
				Color fondo = ((i & 1) == 0) ? Color.LightCyan : Color.LightYellow;
				if(s != null)
				{
					if(bDrawStrings || !Draw(s,g,this,fondo))
					{
						String ss = s.ToString();
						if(y < 0)
							break;
						x = Width;
						if(nCutChars == 2 || (nCutChars == 1 && i != 0))
						{
							DrawSinglelineRight(g,ss,Color.Black,fondo,false);
						}
						else
						{
							// dibuja el cursor cuando s e tecla en el stack
							DrawMultilineRight(g,ss,Color.Black,fondo,false,false);
						}
						y-=SIZECHARY;
					}
				}
				g.FillRectangle(brushNumeros,new Rectangle(0,y,MARGENIZQUIERDO,yy-y));
				g.DrawString(String.Format("{0}",i+1),font,brush,0,y);
				if(s.label != null && FormCalc.bMostrarEtiquetas)
				{
					g.DrawString(String.Format("{0}:",s.label),font,brush,0,y-SIZECHARY);
					y-=SIZECHARY;
				}
			}	
			// The bottom triangle shows that registers are scrolled down out of view. When y ends
			// at 0 or less, a top triangle marks more rows above; otherwise the optional image is
			// drawn just above the last row.
			if(offsetY > 0)
			{
				Point[] p = new Point[] 
						{ 	new Point(MargenIzquierdo(),Height-5),
								new Point((MargenIzquierdo()+MargenDerecho())/2,Height),
								new Point(MargenDerecho(),Height-5)};
				g.FillPolygon(new SolidBrush(Color.LightGray),p);
			}
			if(y > 0)
			{
				if(image != null)
					g.DrawImage(image,0,y-image.Height);
			}
			else
			{
				Point[] p = new Point[] 
						{ 	new Point(MargenIzquierdo(),5),
							new Point((MargenIzquierdo()+MargenDerecho())/2,0),
							new Point(MargenDerecho(),5)};
				g.FillPolygon(new SolidBrush(Color.LightGray),p);
			}
		}
	}
	/// <summary>
	/// Summary description for ViewStack.
	/// </summary>
	public class ViewStack : StackView,IViewFrame
	{
		public ViewStack() : base(FormCalc.theFormCalc)
		{
		}
		public void OnStop()
		{
			
		}

		public void OnSetStackFrame(StackFrame frame)
		{

		}
		
	}
}
