/*
 * Client simulated in this process: a hit passes the shooter to the ball's controller and the
 * normal to the ball, Died plays effects and raises the flag, and Destroyed later reports to the
 * game and releases the ball.
 */
using System;

using Microsoft.Xna.Framework;

using DorriRio.Scene.Entity;

using CombatPool.Ball;

namespace CombatPool.GameState.Client
{
	public class LocalClient : Client
	{
		public LocalGameState Game;
		
		public override void Destroyed()
		{
			Game.Died(this);
			Ball.Dispose();
			Ball = null;
		}
		
		public override void Shot(Ball.Ball by,Vector3 normal)
		{
			Ball.Controller.ShotBy(by);
			Ball.ShotFrom(normal);
		}
		
		public override void Died()
		{
			Ball.DeathEffects();
			
			_Dead = true;
		}
		
		public override void Spawned(Ball.Ball ball)
		{
			// Dead is cleared before the ball is linked, so the client never appears dead while
			// holding a new ball.
			_Dead = false;
			
			base.Spawned(ball);
		}
		
		protected bool _Dead = false;
		
		public LocalClient()
		{
			_Dead = false;
		}
		
		public override bool Dead
		{
			get
			{
				return _Dead;
			}
		}
		
		public override void Update(TimeSpan time)
		{
		}
	}
	
	/// <summary>
	/// Team.Died drops an AIClient from its team instead of queuing it to respawn.
	/// </summary>
	public class AIClient : LocalClient
	{
		public AIClient()
		{
		}
	}
}
