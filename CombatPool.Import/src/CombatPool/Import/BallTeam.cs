using System;

namespace CombatPool.Import
{
	/// <summary>
	/// These are team colors but also the striped/solid colors
	/// </summary>
	[Flags()]
	public enum BallTeam
	{
		/// <summary>
		/// The values are distinct bits, so teams can be combined, for example Red | Yellow = 0x06.
		/// </summary>
		Black = 0x01,
		Red = 0x02,
		Yellow = 0x04,
		// The same values under the names that the match (two teams), the spawn points (no team)
		// and the menu (cue, white and eight ball) use.
		None = 0,
		Green = Red,
		Blue = Yellow,
		Cue = Red,
		White = Yellow,
		Eight = Black
	}
}
