/*
 * The concrete game type. Its Update only passes through to GameBase.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace DorriRio.Scene.GameBase
{
	public class Game : GameBase
	{
		protected override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
		}
	}
}
