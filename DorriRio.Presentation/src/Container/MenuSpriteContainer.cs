using Microsoft.Xna.Framework;
using DorriRio.Presentation.Theme;

namespace DorriRio.Presentation.Container
{
	/// <summary>
	/// Draws a theme frame over its viewport and lays its child inside the frame's margins.
	/// </summary>
	public class MenuSpriteContainer : Container
	{
		protected readonly MenuSprite Sprite;
		protected readonly Container Child;

		public MenuSpriteContainer(MenuSprite sprite, Container child)
		{
			Sprite = sprite;
			Child = child;
			Child.ParentContainer = this;
		}

		public override void Draw(Rectangle viewport)
		{
			Sprite.Draw(viewport);
			Child.Draw(Sprite.Inside(viewport));
		}

		public override void Resized(Rectangle viewport)
		{
			Child.Resized(Sprite.Inside(viewport));
		}

		public override void Update(GameTime gameTime)
		{
			Child.Update(gameTime);
		}

		public override Container Click(Rectangle viewport, Point mouse)
		{
			Rectangle inside = Sprite.Inside(viewport);
			// A press on the frame itself reaches nothing.
			if (!inside.Contains(mouse)) return null;
			return Child.Click(inside, mouse);
		}
	}
}
