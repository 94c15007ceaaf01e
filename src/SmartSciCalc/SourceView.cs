/*
 * Draws the debugger's current code block and lets the user pick tokens with the arrow keys: Left
 * and Right move the outlined selection, Down hangs a Breakpoint on the selected token and Up
 * clears it. Painting has the debugger lay out the block, then passes this panel to the block's
 * Draw so OnRenderToken can fill breakpoint tokens red and the token matching lastToken yellow.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Parser;

namespace SmartSciCalc
{
	public class SourceView : Panel,IViewFrame
	{
		
		private Debuger debuger;

		public ValorStack lastToken
		{
			get
			{
				return debuger.lastToken;
			}
			set
			{
				debuger.lastToken = value;
			}
		}
		public int MaxTokens
		{
			get
			{
				return debuger.MaxTokens;
			}
		}
		private int offsetY = 0;
		private int selToken = 0;
		/// <summary>
		/// A selection of -1 tells the next OnPaint to select the token matching lastToken.
		/// </summary>
		public void OnBreakProgram(ValorStack lastToken)
		{
			selToken = -1;
		}

		public RenderContext RenderContext
		{
			get
			{
				return debuger.RenderContext;
			}
		}
		public SourceView(Debuger d)
		{
			debuger = d;
		}
	 
		/// <summary>
		/// Clamps offsetY so the selected token lies in view: first no lower than the token's top,
		/// then at least enough that its bottom fits within Height with 2 pixels spare. Example:
		/// Height 100, token Y 150 and height 16, offsetY 0 becomes max(0, 150+16-100+2) = 68.
		/// </summary>
		public int GarantizaVistaSelToken()
		{
			int i = RenderContext.GetNth(selToken);
			TokenRender tr = RenderContext[i];
			if(tr != null)
			{
				offsetY = Math.Min(offsetY,tr.pos.Y);
				offsetY = Math.Max(offsetY,tr.pos.Y + tr.size.Height-Height+2);
			}
			return offsetY;
		}
		
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
			ValorStack vs = debuger.currentCodeBlock;
			if(vs != null && lastToken != null)
			{
				debuger.SetCodeBlock(vs,e.Graphics);
				if(selToken == -1)
					selToken = RenderContext.GetIdx(lastToken);
				GarantizaVistaSelToken();
				vs.Draw(e.Graphics,new Rectangle(0,-offsetY,Width,Height+offsetY),debuger.sizeCode,Alineacion.AlineacionCentro, this, Color.White);
			}
		}
		public bool OnRenderToken(Graphics g,TokenRender tr,int x,int y,int idx)
		{
			if(tr != null && tr.token != null)
			{
				if(tr.token.BreakPoint != null)
					g.FillRectangle(new SolidBrush(Color.Red),x,y,tr.size.Width,tr.size.Height);
				if(lastToken != null && tr.token.id == lastToken.id)
					g.FillRectangle(new SolidBrush(Color.Yellow),x,y,tr.size.Width,tr.size.Height);
			}			
			if(idx == selToken)
				g.DrawRectangle(new Pen(Color.Black),x,y,tr.size.Width,tr.size.Height);
			return false;
		}
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown (e);
			switch(e.KeyData)
			{
				case Keys.Left:
					// Left stops at token 0; Right stops at the last token.
					selToken = Math.Max(--selToken,0);
					Refresh();
					break;
				case Keys.Right:
					selToken = Math.Min(++selToken,MaxTokens-1);
					Refresh();
					break;
				case Keys.Down:
				{
					int i = RenderContext.GetNth(selToken);
					if(i >= 0)
					{
						TokenRender tr = RenderContext[i];
						tr.token.hook = new Breakpoint();
						Refresh();
					}
				}
					break;
				case Keys.Up:
				{
					int i = RenderContext.GetNth(selToken);
					if(i >= 0)
					{
						TokenRender tr = RenderContext[i];
						tr.token.hook = null;
						Refresh();
					}
				}
					break;
			}
		}
	
		public void OnStop()
		{
			
		}

		public void OnSetStackFrame(StackFrame frame)
		{
			Refresh();
		}
		
	}
}
