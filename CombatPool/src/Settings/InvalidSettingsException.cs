using System;

namespace CombatPool.Settings
{
	/// <summary>
	/// Thrown by the settings' Verify; the message says which value is out of range.
	/// </summary>
	[Serializable]
	public class InvalidSettingsException : Exception
	{
		public InvalidSettingsException ()
		{
		}
		
		public InvalidSettingsException (string message) : base (message)
		{
		}
		
		public InvalidSettingsException (string message, Exception inner) : base (message, inner)
		{
		}
	}
}
