/*
 * Holds the graphics options: particle level, unlocked framerate and filtering. The class can
 * clone these options, compare two sets, check the particle value and apply the timing, vsync and
 * multisampling choices to the game. Changed returns true as soon as any one of the three fields
 * differs.
 */
using System;

namespace CombatPool.Settings
{
	public class Graphics
	{
		public enum ParticlesSetting
		{
			Off,
			Gameplay,
			On
		}
		
		public ParticlesSetting 	Particles 			= ParticlesSetting.On;
		public bool 				FramerateUnlocked 	= true;
		public bool 				Filtering 			= false;
		
		public Graphics ()
		{
		}
		
		public Graphics (ParticlesSetting particles, bool framerateUnlocked, bool filtering)
		{
			this.Particles 			= particles;
			this.FramerateUnlocked 	= framerateUnlocked;
			this.Filtering 			= filtering;
		}
		
		public Graphics Clone ()
		{
			return new Graphics (
				this.Particles,
				this.FramerateUnlocked,
				this.Filtering );
		}
		
		public bool Changed (Graphics other)
		{
			if (this.Particles != other.Particles)
				return true;
			
			if (this.FramerateUnlocked != other.FramerateUnlocked)
				return true;
			
			if (this.Filtering != other.Filtering)
				return true;
			
			return false;
		}
		
		public void Apply (Game game)
		{
			// While the window is inactive, the game sleeps one second between frames.
			game.InactiveSleepTime = TimeSpan.FromSeconds( 1 );
			
			// Locked mode uses a fixed 30 frames per second with vsync; unlocked mode uses a
			// variable step and turns vsync off.
			if (!this.FramerateUnlocked)
			{
				// Locked mode targets about 33 milliseconds per update.
				game.TargetElapsedTime = TimeSpan.FromSeconds( 1.0 / 30.0 );
				game.IsFixedTimeStep = true;
				
				game.Manager.SynchronizeWithVerticalRetrace = true;
			}
			else
			{
				// Unlocked mode still records a 60 per second target, but with IsFixedTimeStep
				// false the game runs one update per frame with a variable length.
				game.TargetElapsedTime = TimeSpan.FromSeconds ( 1.0 / 60.0 );
				game.IsFixedTimeStep = false;
				
				game.Manager.SynchronizeWithVerticalRetrace = false;
			}
			
			game.Manager.PreferMultiSampling 		= this.Filtering;
			// ApplyChanges is what makes the vsync and multisampling changes take effect on the
			// graphics device.
			game.Manager.ApplyChanges ();
		}
		
		public void Verify ()
		{
			// An enum field can hold any integer cast into it, so values outside the three named
			// ones reach the default case and throw.
			switch (this.Particles)
			{
			case ParticlesSetting.Off:
			case ParticlesSetting.Gameplay:
			case ParticlesSetting.On:
				break;
				
			default:
				throw new InvalidSettingsException ("the particles setting is invalid.  ");
			}
		}
	}
}
