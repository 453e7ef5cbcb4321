/*
 * Draws the current theme's button frame over the viewport and centres the label within the
 * frame's margins, while presses go through ButtonBase, which raises Clicked.
 */
using Microsoft.Xna.Framework;
using DorriRio.Presentation.Container.Text;

namespace DorriRio.Presentation.Container.Constructs
{
	/// <summary>
	/// A label centred in the theme's button frame.
	/// </summary>
	public class Button : ButtonBase
	{
		protected readonly string Label;

		public Button(string label)
		{
			Label = label;
		}

		public override void Draw(Rectangle viewport)
		{
			var theme = Theme.Theme.Current;
			var border = theme.ButtonBorder;
			// The frame goes down before the text so the label lands on top of it.
			border.Draw(viewport);
			TextContainer.DrawText(Label, theme.ButtonTextColor, border.Inside(viewport),
				TextContainer.HorizontalAlign.Center, TextContainer.VerticalAlign.Center);
		}
	}
}
