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
		Yellow = 0x04
	}
}
