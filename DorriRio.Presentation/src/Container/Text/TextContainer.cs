using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DorriRio.Presentation.Container.Text
{
	/// <summary>
	/// Text laid out in its viewport by the two alignments, with the theme's font at the theme's
	/// Scale.
	/// </summary>
	public abstract class TextContainer : Container
	{
		public enum HorizontalAlign
		{
			Left,
			Center,
			Right
		}

		public enum VerticalAlign
		{
			Top,
			Center,
			Bottom,
			/// <summary>
			/// The same value under the other spelling.
			/// </summary>
			Centre = Center
		}

		protected readonly HorizontalAlign Horizontal;
		protected readonly VerticalAlign Vertical;

		protected TextContainer(HorizontalAlign horizontal, VerticalAlign vertical)
		{
			Horizontal = horizontal;
			Vertical = vertical;
		}

		/// <summary>
		/// Shared with the buttons and the theme's message, which draw text without being text
		/// containers. The position is rounded to whole pixels so the glyphs stay sharp.
		/// </summary>
		public static void DrawText(string text, Color color, Rectangle area, HorizontalAlign horizontal, VerticalAlign vertical)
		{
			var theme = Theme.Theme.Current;
			Vector2 size = theme.Font.MeasureString(text) * theme.Scale;
			Vector2 position = new Vector2(area.X, area.Y);
			if (horizontal == HorizontalAlign.Center) position.X += (area.Width - size.X) / 2;
			if (horizontal == HorizontalAlign.Right) position.X += area.Width - size.X;
			if (vertical == VerticalAlign.Center) position.Y += (area.Height - size.Y) / 2;
			if (vertical == VerticalAlign.Bottom) position.Y += area.Height - size.Y;
			position = new Vector2((int)position.X, (int)position.Y);
			theme.SpriteBatch.DrawString(theme.Font, text, position, color, 0, Vector2.Zero, theme.Scale, SpriteEffects.None, 0);
		}
	}
}
