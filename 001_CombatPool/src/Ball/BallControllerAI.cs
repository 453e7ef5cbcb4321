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
			
			// Shooting starts only once Hesitation is below zero; nothing shown here decreases it.
			if (Hesitation >= TimeSpan.Zero)
			{
				return false;
			}
			
			return true;
		}
	}
}
