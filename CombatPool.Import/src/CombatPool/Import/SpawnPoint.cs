/*
 * Spawn point entity that holds a marker and a team flag.
 */
using DorriRio.Import;

namespace CombatPool.Import
{
	public class SpawnPoint : Entity
	{
		public Marker Marker;
		public BallTeam Team;

		/// <summary>
		/// Assigns nothing, so Team starts at 0, the BallTeam value named None.
		/// </summary>
		public SpawnPoint() : base()
		{

		}

		public override string ClassName
		{
			get
			{
				return "CombatPool.SpawnPoint";
			}
		}
	}
}
