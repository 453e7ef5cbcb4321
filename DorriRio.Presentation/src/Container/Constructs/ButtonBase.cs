using System;
using Microsoft.Xna.Framework;

namespace DorriRio.Presentation.Container.Constructs
{
	/// <summary>
	/// Raises Clicked when pressed. It draws nothing, so on its own it is an invisible area that
	/// takes a press anywhere in its viewport.
	/// </summary>
	public class ButtonBase : Container
	{
		public event EventHandler Clicked;

		public override void Draw(Rectangle viewport)
		{
		}

		public override Container Click(Rectangle viewport, Point mouse)
		{
			if (Clicked != null) Clicked(this, EventArgs.Empty);
			return this;
		}
	}
}
