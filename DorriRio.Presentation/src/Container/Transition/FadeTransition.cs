/*
 * Fades a buffered child in or out by tinting the buffer with a colour blended between a start
 * colour and an end colour. Entering goes from transparent to white, and exiting goes the reverse
 * way.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DorriRio.Presentation;
using DorriRio.Presentation.Theme;

namespace DorriRio.Presentation.Container.Transition
{
	public class FadeTransition : BufferTransition
	{
		protected readonly Color StartColor;
		protected readonly Color EndColor;

		public override void Draw(Rectangle viewport)
		{
			base.Draw(viewport);
			// The blend weight is the elapsed fraction of Duration, so halfway through an entry
			// the tint is halfway from transparent to white.
			Theme.Theme.Current.SpriteBatch.Draw(Buffer, new Vector2(),
				Color.Lerp(StartColor, EndColor, (float)(Progress.TotalSeconds / Duration.TotalSeconds)));
		}

		public FadeTransition(Container child, bool ignoreFrame, bool staticTransition, bool exit)
			: base(child, ignoreFrame, staticTransition, exit)
		{
			if (Exit)
			{
				StartColor = Color.White;
				EndColor = Color.Transparent;
			}
			else
			{
				StartColor = Color.Transparent;
				EndColor = Color.White;
			}
		}
	}
}
