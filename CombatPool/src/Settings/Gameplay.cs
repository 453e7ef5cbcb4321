/*
 * Holds the gameplay settings: an AI intensity that defaults to 0.5 and a default ruleset name.
 * Verify rejects any AI value outside 0 to 1 inclusive.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace CombatPool.Settings
{
	public class Gameplay
	{
		public float AI = 0.5f;
		
		public string DefaultRuleset = null;
		
		public void Verify ()
		{
			if (AI < 0)
				throw new InvalidSettingsException ("the AI intensity is below zero.  ");
			
			if (AI > 1)
				throw new InvalidSettingsException ("the AI intensity is above one.  ");
		}
	}
}
