/*
 * Base for a match participant that holds one ball at a time; Spawned links ball and client both
 * ways, and subclasses handle hits, death, destruction and per-frame updates.
 */
using System;

using CombatPool.Ball;

using DorriRio.Scene.Entity;

using Microsoft.Xna.Framework;

namespace CombatPool.GameState.Client
{
	public abstract class Client
	{
		protected Client Killer;
		
		protected TimeSpan SinceShot;
		
		public Ball.Ball Ball;
		
		public abstract void Died();
		
		public abstract void Destroyed();
		
		public abstract void Shot(Ball.Ball by,Vector3 normal);
		
		public abstract void Update(TimeSpan time);
		
		public abstract bool Dead
		{
			get;
		}
		
		public virtual void Spawned(Ball.Ball ball)
		{
			Ball = ball;
			ball.Client = this;
		}
	}
}
