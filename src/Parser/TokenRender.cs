/*
 * Holds a stack value and its display string together with the position and size where they are
 * drawn.
 */
namespace Parser
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;

	public class TokenRender
	{
		public Size  size;
		public Point pos;

		public ValorStack token;
		public String      str;

		public TokenRender(ValorStack t,String st,int x,int y,Size s)
		{
			size  = s;
			pos.X = x;
			pos.Y = y;
			token = t;
			str   = st;
		}
	}
}
