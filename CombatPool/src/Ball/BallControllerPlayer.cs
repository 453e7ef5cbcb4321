/*
 * Drives a ball from the keyboard, read afresh on every call: the Up and Down arrows give throttle
 * (both held cancel to 0), Left and Right give ±0.25 steering with left positive, and right Ctrl
 * fires. Update and ShotBy are empty because no state is kept between frames.
 */
using System;

using Microsoft.Xna.Framework.Input;

namespace CombatPool.Ball
{
	public class BallControllerPlayer : IBallController
	{
		public void Update(System.TimeSpan time)
		{
		}
		
		public float GetAccelerator()
		{
			KeyboardState keys = Keyboard.GetState();
			
			float ret = 0;
			
			if (keys.IsKeyDown(Keys.Up))
				ret++;
			
			if (keys.IsKeyDown(Keys.Down))
				ret--;
			
			return ret;
		}
		
		public float GetSteering()
		{
			KeyboardState keys = Keyboard.GetState();
			
			float ret = 0;
			
			if (keys.IsKeyDown(Keys.Left))
				ret += 0.25f;
			
			if (keys.IsKeyDown(Keys.Right))
				ret -= 0.25f;
			
			return ret;
		}
		
		public bool GetShooting()
		{
			return Keyboard.GetState().IsKeyDown(Keys.RightControl);
		}
		
		public void ShotBy(Ball shooter)
		{
		}
	}
}
