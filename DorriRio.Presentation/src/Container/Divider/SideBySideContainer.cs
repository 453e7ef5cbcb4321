using Microsoft.Xna.Framework;

namespace DorriRio.Presentation.Container.Divider
{
	/// <summary>
	/// A on the left half, B on the right half.
	/// </summary>
	public class SideBySideContainer : DividerContainer
	{
		public SideBySideContainer(Container a, Container b) : base(a, b) { }

		protected override void Split(Rectangle viewport, out Rectangle a, out Rectangle b)
		{
			int half = viewport.Width / 2;
			a = new Rectangle(viewport.X, viewport.Y, half, viewport.Height);
			b = new Rectangle(viewport.X + half, viewport.Y, viewport.Width - half, viewport.Height);
		}
	}
}
