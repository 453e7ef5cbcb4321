/*
 * Draws each team's tally as a row of square icons inside the top edge of the viewport. Green's
 * row starts at the left edge and grows rightward, and Blue's starts at the right edge and grows
 * leftward. The counts come from GameState.GetTeamStatistics for this client. Icons are drawn in
 * the order dead, alive, black ball, reserve, and each is cut from a 170-pixel cell of the theme
 * texture. The HUD takes no clicks and does nothing on update or resize.
 */
using Microsoft.Xna.Framework;

using DorriRio.Presentation.Theme;
using DorriRio.Presentation.Container;

namespace CombatPool.Menus
{
	using CombatPool.Import;
	using CombatPool.GameState.Client;

	public class HUD : Container
	{
		protected readonly GameState.GameState GameState;
		protected readonly Client Client;
		
		public override void Draw (Rectangle viewport)
		{
			// Icons are one twenty-second of the viewport width; for example, an 1100-pixel
			// viewport gives 50-pixel icons.
			int length = viewport.Width / 22;
			
			for (int side = 0; side < 2; side ++)
			{
				Rectangle drawspot;
				
				byte alive;
				byte dead;
				byte reserve;
				bool blackball;
				
				if (side == 0)
				{
					// The spot starts one icon left of the viewport, because the step at the top
					// of the loop moves it to viewport.X before the first draw.
					drawspot = new Rectangle (viewport.X - length, viewport.Y, length, length);
					
					GameState.GetTeamStatistics ( CombatPool.Import.BallTeam.Green, out alive, out dead, out reserve, out blackball, Client );
				}
				else
				{
					drawspot = new Rectangle (viewport.X + viewport.Width, viewport.Y, length, length);
					
					GameState.GetTeamStatistics ( CombatPool.Import.BallTeam.Blue, out alive, out dead, out reserve, out blackball, Client );
				}
				
				// Each pass draws one icon and uses up one count. The loop ends when every count
				// is zero and the black ball has been shown.
				while (true)
				{
					if (side == 0)
						drawspot.X += length;
					else
						drawspot.X -= length;
						
					if (dead > 0)
					{
						// The source column selects the icon (0 alive, 1 dead, 2 reserve, 3 black
						// ball). The row is 512 plus 170 times side, so Blue's icons sit one row
						// below Green's.
						Theme.Current.SpriteBatch.Draw ( Theme.Current.Texture, drawspot, new Rectangle ( (170 * 1), (512 + 170 * (side)), 170, 170), Color.White);
						
						dead --;
					}
					else if (alive > 0)
					{
						Theme.Current.SpriteBatch.Draw ( Theme.Current.Texture, drawspot, new Rectangle ( (170 * 0), (512 + 170 * (side)), 170, 170), Color.White);
						
						alive --;
					}
					else if (blackball)
					{
						Theme.Current.SpriteBatch.Draw ( Theme.Current.Texture, drawspot, new Rectangle ( (170 * 3), (512 + 170 * (side)), 170, 170), Color.White);
						
						blackball = false;
					}
					else if (reserve > 0)
					{
						Theme.Current.SpriteBatch.Draw ( Theme.Current.Texture, drawspot, new Rectangle ( (170 * 2), (512 + 170 * (side)), 170, 170), Color.White);
						
						reserve --;
					}
					else
						break;
				}
			}
		}
		
		public override void Resized (Rectangle viewport)
		{
		}
		
		public override void Update (GameTime gameTime)
		{
		}
		
		public override Container Click (Rectangle viewport, Point mouse)
		{
			return null;
		}
		
		public HUD (GameState.GameState gameState, Client client)
		{
			this.GameState = gameState;
			Client = client;
		}
	}
}
