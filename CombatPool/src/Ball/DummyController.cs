using System;

namespace CombatPool.Ball
{
	// This is a dummy controller, for remote users, drawn for AI when there is no controller to draw from
	// and for testing purposes.  It essentially squelches the main game from complaining about lacking
	// AI controllers, and serves as a null input to the local ball.
	public class DummyController : IBallController
	{
		/// <summary>
		/// Every input reads as neutral: no throttle, no steering, no shooting, and hits are
		/// ignored.
		/// </summary>
		public void Update (TimeSpan time)
		{
		}
		
		public float GetAccelerator()
		{
			return 0;
		}
		
		public float GetSteering ()
		{
			return 0;
		}
		
		public bool GetShooting ()
		{
			return false;
		}
		
		public void ShotBy (Ball shooter)
		{
		}
	}
}
