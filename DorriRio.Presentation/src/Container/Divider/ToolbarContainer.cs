using Microsoft.Xna.Framework;

namespace DorriRio.Presentation.Container.Divider
{
	/// <summary>
	/// B is a bar along the bottom, A the rest above it. The bar's height is in atlas pixels, like
	/// the theme's sprites, so it is scaled by the theme's Scale as they are.
	/// </summary>
	public class ToolbarContainer : DividerContainer
	{
		protected readonly int BarHeight;

		public ToolbarContainer(Container a, Container b, int barHeight) : base(a, b)
		{
			BarHeight = barHeight;
		}

		protected override void Split(Rectangle viewport, out Rectangle a, out Rectangle b)
		{
			int bar = (int)(BarHeight * Theme.Theme.Current.Scale);
			a = new Rectangle(viewport.X, viewport.Y, viewport.Width, viewport.Height - bar);
			b = new Rectangle(viewport.X, viewport.Bottom - bar, viewport.Width, bar);
		}
	}
}
