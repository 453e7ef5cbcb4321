using System;

using Microsoft.Xna.Framework;

using DorriRio.Scene;

using CombatPool.GameState;

namespace CombatPool.Ball
{
	public class BallControllerAI : IBallController
	{
		protected const float FOV = 0.4f;
		
		protected enum AIActivity
		{
			Wander,
			Attack,
			ConsideringAttack,
			Lost,
			Flee
		}
		
		protected AIActivity Activity = AIActivity.Wander;
		protected AIActivity PreviousActivity = AIActivity.Wander;
		protected DorriRio.Scene.NavmeshTriangle PreviousTriangle = null;
		protected Ball Target = null;
		protected Ball PreviousTarget = null;
		protected Ball Controlling;
		protected Vector3 TargetLocation;
		protected Vector3 TargetNormal;
		protected int WanderTarget = -1;
		protected LocalGameState Game;
		
		protected TimeSpan Hesitation = TimeSpan.Zero;
		protected TimeSpan HesitationDefault = TimeSpan.FromSeconds(1.2f);
		
		public BallControllerAI(Ball controlling, LocalGameState game)
		{
			this.Controlling = controlling;
			this.Game = game;
		}
		
		/// <summary>
		/// Chooses where to drive: at an enemy seen within the field of view (or the one that shot
		/// this ball), else on to a neighbouring triangle of the navmesh, never straight back.
		/// </summary>
		public void Update(TimeSpan time)
		{
			// Hesitation runs down only while the gun is on an enemy; GetShooting resets it
			// otherwise.
			if (Controlling.AimTarget != null && Controlling.AimTarget.Team != Controlling.Team)
				Hesitation -= time;
			
			if (Target != null && (Target.Client == null || Target.Client.Dead || Target.Client.Ball != Target))
			{
				Target = null;
				Activity = AIActivity.Wander;
			}
			
			if (Target == null)
				foreach (Ball ball in Game.Balls)
				{
					if (ball.Team == Controlling.Team || ball.Client.Dead)
						continue;
					// FOV is the cosine margin: within about 53 degrees either side of forward.
					Vector3 direction = Vector3.Normalize(ball.Transform.Translation - Controlling.Transform.Translation);
					if (Vector3.Dot(direction, Controlling.Transform.Forward) > 1 - FOV)
					{
						Target = ball;
						Activity = AIActivity.Attack;
						break;
					}
				}
			
			if (Target != null)
			{
				TargetLocation = Target.Transform.Translation;
				return;
			}
			
			NavmeshTriangle triangle = Controlling.NavmeshTriangle;
			if (triangle == null)
				return;
			// A new triangle was entered, or none is chosen: pick a random neighbour other than the
			// triangle just left.
			if (triangle != PreviousTriangle || WanderTarget == -1)
			{
				int start = Generator.Next(3);
				WanderTarget = -1;
				for (int i = 0; i < 3 && WanderTarget == -1; i++)
				{
					NavmeshTriangle next = triangle.Neighbours[(start + i) % 3];
					if (next != null && next != PreviousTriangle)
						WanderTarget = (start + i) % 3;
				}
				PreviousTriangle = triangle;
				// A dead end leads back the way it came.
				if (WanderTarget == -1)
					TargetLocation = Controlling.Transform.Translation - Controlling.Transform.Forward * 10;
			}
			if (WanderTarget != -1)
				TargetLocation = triangle.Neighbours[WanderTarget].Center;
		}
		
		public float GetAccelerator()
		{
			// Closes in on a target to about 20 units and holds there to shoot; wanders at a
			// steady pace.
			if (Activity == AIActivity.Attack)
				return (TargetLocation - Controlling.Transform.Translation).Length() > 20 ? 1 : 0;
			return 0.6f;
		}
		
		public float GetSteering()
		{
			// Left is positive, as for the player; the turn is capped like the player's keys.
			Vector3 relative = TargetLocation - Controlling.Transform.Translation;
			float angle = (float)Math.Atan2(-Vector3.Dot(relative, Controlling.Transform.Right), Vector3.Dot(relative, Controlling.Transform.Forward));
			return MathHelper.Clamp(angle, -0.25f, 0.25f);
		}
		
		public void ShotBy(Ball shooter)
		{
			// Turns on an enemy shooter at once, whatever it was doing.
			if (shooter.Team == Controlling.Team)
				return;
			Target = shooter;
			Activity = AIActivity.Attack;
		}
		
		protected static Random Generator = new Random();
		
		public bool GetShooting()
		{
			// Having no target or a teammate resets the hesitation, so a full HesitationDefault
			// must elapse against an enemy before firing.
			if (Controlling.AimTarget == null)
			{
				Hesitation = HesitationDefault;
				return false;
			}
			
			if (Controlling.AimTarget.Team == Controlling.Team)
			{
				Hesitation = HesitationDefault;
				return false;
			}
			
			// Shooting starts only once Hesitation, lowered by Update, is below zero.
			if (Hesitation >= TimeSpan.Zero)
			{
				return false;
			}
			
			return true;
		}
	}
}
