/*
 * Draws one string and one color, both fixed at construction, placed by the alignments stored in
 * TextContainer.
 */
using Microsoft.Xna.Framework;

namespace DorriRio.Presentation.Container.Text
{
	/// <summary>
	/// One fixed string in one color.
	/// </summary>
	public class SingleTextContainer : TextContainer
	{
		protected readonly string Text;
		protected readonly Color Color;

		public SingleTextContainer(string text, Color color, HorizontalAlign horizontal, VerticalAlign vertical)
			: base(horizontal, vertical)
		{
			Text = text;
			Color = color;
		}

		public override void Draw(Rectangle viewport)
		{
			// Font and scale are read from the current theme on each draw.
			DrawText(Text, Color, viewport, Horizontal, Vertical);
		}
	}
}
