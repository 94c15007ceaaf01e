using System;
using System.Drawing;

namespace SmartSciCalc
{
	/// <summary>
	/// Measured box of an entry: GetSize fills it and Draw receives it. The ajustes are the
	/// distance from the top to the line the operators are centred on, seen from each side;
	/// offset scrolls the drawing and context keeps the token layout of a program.
	/// </summary>
	public class SizeClip
	{
		public int Width;
		public int Height;
		public int ajusteIzquierda;
		public int ajusteDerecha;
		public Point offset;
		public object context;

		public SizeClip()
		{
		}
		public SizeClip(int w, int h, int ajuste)
		{
			Width = w;
			Height = h;
			SetAjuste(ajuste);
		}
		public SizeClip(Size s) : this(s.Width, s.Height, s.Height/2)
		{
		}
		public int GetAjuste()
		{
			return ajusteIzquierda;
		}
		public void SetAjuste(int a)
		{
			ajusteIzquierda = a;
			ajusteDerecha = a;
		}
		public Rectangle OffsetRectangle(Rectangle r)
		{
			r.Offset(offset);
			return r;
		}
		public static explicit operator Size(SizeClip s)
		{
			return new Size(s.Width, s.Height);
		}
	}
}
