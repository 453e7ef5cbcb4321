using Microsoft.Xna.Framework;

namespace DorriRio.Presentation.Theme
{
	/// <summary>
	/// A nine-part frame from the theme's atlas. Two cuts across and two down split Outline into
	/// corners that keep their size (times the theme's Scale), edges that stretch one way and a
	/// centre that stretches both ways.
	/// </summary>
	public class MenuSprite
	{
		/// <summary>
		/// How far in from each edge of the frame its content starts, in atlas pixels.
		/// </summary>
		public struct Margin
		{
			public int Left;
			public int Right;
			public int Top;
			public int Bottom;
		}

		protected readonly Theme ParentTheme;
		protected readonly Color Color;
		public readonly Rectangle Outline;
		/// <summary>
		/// The atlas coordinates of the cuts: X1 and X2 across, Y1 and Y2 down.
		/// </summary>
		protected readonly int X1, X2, Y1, Y2;
		public readonly Margin Margins;

		public MenuSprite(Theme theme, Color color, Rectangle outline, int x1, int x2, int y1, int y2,
			int marginLeft, int marginRight, int marginTop, int marginBottom)
		{
			ParentTheme = theme;
			Color = color;
			Outline = outline;
			X1 = x1;
			X2 = x2;
			Y1 = y1;
			Y2 = y2;
			Margins = new Margin { Left = marginLeft, Right = marginRight, Top = marginTop, Bottom = marginBottom };
		}

		/// <summary>
		/// The part of <paramref name="destination"/> inside the margins.
		/// </summary>
		public Rectangle Inside(Rectangle destination)
		{
			float scale = ParentTheme.Scale;
			int left = (int)(Margins.Left * scale);
			int top = (int)(Margins.Top * scale);
			return new Rectangle(destination.X + left, destination.Y + top,
				destination.Width - left - (int)(Margins.Right * scale),
				destination.Height - top - (int)(Margins.Bottom * scale));
		}

		/// <summary>
		/// Expects the theme's SpriteBatch to be begun.
		/// </summary>
		public void Draw(Rectangle destination)
		{
			float scale = ParentTheme.Scale;
			int[] x = Lines(destination.X, destination.Width, (X1 - Outline.Left) * scale, (Outline.Right - X2) * scale);
			int[] y = Lines(destination.Y, destination.Height, (Y1 - Outline.Top) * scale, (Outline.Bottom - Y2) * scale);
			int[] u = { Outline.Left, X1, X2, Outline.Right };
			int[] v = { Outline.Top, Y1, Y2, Outline.Bottom };
			for (int row = 0; row < 3; row++)
			{
				for (int column = 0; column < 3; column++)
				{
					ParentTheme.SpriteBatch.Draw(ParentTheme.Texture,
						new Rectangle(x[column], y[row], x[column + 1] - x[column], y[row + 1] - y[row]),
						new Rectangle(u[column], v[row], u[column + 1] - u[column], v[row + 1] - v[row]), Color);
				}
			}
		}

		/// <summary>
		/// The four lines of one axis. Corners larger than the destination shrink together, so a
		/// small frame still shows both of them whole.
		/// </summary>
		static int[] Lines(int start, int length, float first, float last)
		{
			if (first + last > length)
			{
				float fit = length / (first + last);
				first *= fit;
				last *= fit;
			}
			return new[] { start, start + (int)first, start + length - (int)last, start + length };
		}
	}
}
