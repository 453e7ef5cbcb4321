/*
 * Ball entity pairing a marker location with a team flag, both set by its constructor.
 */
using DorriRio.Import;

namespace CombatPool.Import
{
	public class Ball : Entity
	{
		public Marker Location;
		public BallTeam Team;

		public override string ClassName { get { return "CombatPool.Ball.Ball"; } }
		
		public Ball(Marker location, BallTeam team)
		{
			Location = location;
			Team = team;
		}
	}
}
