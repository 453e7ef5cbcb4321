/*
 * A client that never reports itself dead and ignores destruction, death, shots and updates; only
 * Spawned does anything, and it passes the ball on to the base Client.
 */
using System;
using Microsoft.Xna.Framework;

namespace CombatPool.GameState.Client
{
	internal class DummyClient : Client
	{
		public override bool Dead
		{
			get
			{
				return false;
			}
		}
		
		public override void Spawned (Ball.Ball ball)
		{
			base.Spawned (ball);
		}
		
		public override void Destroyed ()
		{
		}
		
		public override void Died ()
		{
		}
		
		public override void Shot (Ball.Ball by, Vector3 normal)
		{
		}
		
		public override void Update (TimeSpan time)
		{
		}
	}
}
