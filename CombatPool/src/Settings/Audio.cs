using System;

using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace CombatPool.Settings {
	/// <summary>
	/// controls the audio levels for different groupings of sounds, and whether or not to play game sounds in stereo
	/// </summary>
	public class Audio {
		/// <summary>
		/// overall volume level
		/// </summary>
		public float Master = 1;
		/// <summary>
		/// volume for sound effects
		/// </summary>
		public float Effects = 1;
		/// <summary>
		/// volume for music
		/// </summary>
		public float Music = 1;
		/// <summary>
		/// whether or not to play game sounds in stereo
		/// </summary>
		public bool Stereo = true;
		
		/// <summary>
		/// create a deep copy of this audio settings
		/// </summary>
		/// <returns></returns>
		public Audio Clone() {
			// every field is a float or bool, so copying the values gives a fully independent
			// instance
			return new Audio(Master, Effects, Music, Stereo);
		}
		/// <summary>
		/// compares this audio settings to another audio settings, returns true if they're different by any amount
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public bool Changed(Audio other) {
			// differences of 0.01 or less count as unchanged, so a slider nudge from 0.500 to
			// 0.505 reports no change while 0.50 to 0.52 does
			if (Math.Abs(Master - other.Master) > 0.01f)
				return true;
			
			if (Math.Abs(Effects - other.Effects) > 0.01f)
				return true;
				
			if (Math.Abs(Music - other.Music) > 0.01f)
				return true;
				
			// stereo has no tolerance, any flip counts as a change
			if (Stereo != other.Stereo)
				return true;
			
			return false;
		}
		/// <summary>
		/// verifies that the settings are valid, if they are not will throw an invalidsettingsexception
		/// </summary>
		/// <exception cref="InvalidSettingsException">the settings were invalid and the reason is stored in the exception's message</exception>
		public void Verify() {
			// each volume must lie in 0 to 1 inclusive, and the first bound that fails decides the
			// exception message
			if (Master < 0)
				throw new InvalidSettingsException("the master volume is below zero.  ");
			if (Master > 1)
				throw new InvalidSettingsException("the master volume is above one.  ");
			if (Effects < 0)
				throw new InvalidSettingsException("the effects volume is below zero.  ");
			if (Effects > 1)
				throw new InvalidSettingsException("the effects volume is above one.  ");
			if (Music < 0)
				throw new InvalidSettingsException("the music volume is below zero.  ");
			if (Music > 1)
				throw new InvalidSettingsException("the music volume is above one.  ");
		}
		
		/// <summary>
		/// sets the volumes heard: sound effects at master times effects, music at master times music
		/// </summary>
		public void Apply() {
			SoundEffect.MasterVolume = Master * Effects;
			MediaPlayer.Volume = Master * Music;
		}
		
		/// <summary>
		/// default constructor, leaves all volumes at 1 and stereo on
		/// </summary>
		public Audio() { }
		/// <summary>
		/// initialize this settings object with the given values
		/// </summary>
		/// <param name="master"></param>
		/// <param name="effects"></param>
		/// <param name="music"></param>
		/// <param name="stereo"></param>
		public Audio(float master, float effects, float music, bool stereo) {
			// values are stored as given, callers should run verify before relying on them
			Master = master;
			Effects = effects;
			Music = music;
			Stereo = stereo;
		}
	}
}
