using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace CombatPool.Settings 
{
	public class Audio
	{
		public float Master 		= 0.5f;
		public float Music 			= 0.8f;
		public float Effect 		= 1;
		
		public Audio ()
		{
		}
		
		public Audio (float master, float music, float effect)
		{
			this.Master = master;
			
			this.Music = music;
			
			this.Effect = effect;
		}
		
		public Audio Clone ()
		{
			return new Audio (this.Master, this.Music, this.Effect);
		}
		
		/// <summary>
		/// Each volume must be within 0 to 1, ends included.
		/// </summary>
		public void Verify ()
		{
			if (Master < 0)
				throw new InvalidSettingsException ("the master volume is below zero.  ");
			
			if (Master > 1)
				throw new InvalidSettingsException ("the master volume is above one.  ");
			
			if (Music < 0)
				throw new InvalidSettingsException ("the music volume is below zero.  ");
			
			if (Music > 1)
				throw new InvalidSettingsException ("the music volume is above one.  ");
			
			if (Effect < 0)
				throw new InvalidSettingsException ("the effect volume is below zero.  ");
			
			if (Effect > 1)
				throw new InvalidSettingsException ("the effect volume is above one.  ");
		}
	}
}
