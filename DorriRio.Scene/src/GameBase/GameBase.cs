/*
 * Connects the game loop to the static Shared state and to the audio manager.
 */
using Microsoft.Xna.Framework;
using DorriRio.Presentation.GameBase;
using System;

namespace DorriRio.Scene.GameBase
{
	public abstract class GameBase : Presentation.GameBase.Game
	{
		public GameBase()
		{
		}

		protected override void LoadContent()
		{
			// Content must be set before Device, because the Device setter loads textures through
			// it.
			Shared.Content = Content;
			Shared.Device = GraphicsDevice;
			Shared.Reload();
			base.LoadContent();
		}

		protected override void Update(GameTime gameTime)
		{
			// Scene updates are skipped on zero-length frames, but audio still receives every
			// tick.
			if (gameTime.ElapsedGameTime != TimeSpan.Zero)
				Shared.Update(gameTime.ElapsedGameTime);
			base.Update(gameTime);
			Audio.Manager.Update(gameTime.ElapsedGameTime);
		}
	}
}
