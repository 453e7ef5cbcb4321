/*
 * Marks a team spawn location and picks free ones at random. Setup reads the marker and team from
 * imported data, and it rejects flags other than Blue and Green, or no team at all. Pick counts
 * the unoccupied points that match a team filter, draws a random index, walks the entities again
 * to the point at that index, and marks it occupied. Occupation is a one-second countdown lowered
 * by each Update, so a picked point becomes free again a second later.
 */
using System;

using Microsoft.Xna.Framework;

using DorriRio.Import;
using Scene = DorriRio.Scene.Scene;

using DorriRio.Scene;
using DorriRio.Scene.Entity;
using DorriRio.Scene.Entity.Marker;

using CombatPool.Import;

namespace CombatPool
{
	public class SpawnPoint : DorriRio.Scene.Entity.Entity, IUpdatable
	{
		[Serializable]
		public class NoValidSpawnPointsException : Exception
		{
			public NoValidSpawnPointsException()
			{
			}

			public NoValidSpawnPointsException(string message)
				: base(message)
			{
			}

			public NoValidSpawnPointsException(string message, Exception inner)
				: base(message, inner)
			{
			}
		}
		
		/// <summary>
		/// This generator is static, so every Pick across all spawn points draws from one random
		/// sequence.
		/// </summary>
		protected static Random Generator = new Random ();
		
		protected TimeSpan OccupiedTimer = TimeSpan.Zero;
		protected readonly TimeSpan OccupiedInterval = TimeSpan.FromSeconds ( 1 );
		
		public DorriRio.Import.Marker Marker
		{
			get;
			protected set;
		}
		
		
		public bool Occupied
		{
			get
			{
				// Update keeps subtracting, so the timer goes negative; any value at or below zero
				// counts as free.
				return OccupiedTimer > TimeSpan.Zero;
			}
			
			protected set
			{
				if (value)
					OccupiedTimer = OccupiedInterval;
				else
					OccupiedTimer = TimeSpan.Zero;
			}
		}
		
		public BallTeam Team
		{
			get;
			protected set;
		}
		
		public override void Setup (Scene parentScene, object data)
		{
			CombatPool.Import.SpawnPoint point = data as CombatPool.Import.SpawnPoint;
			
			this.Marker = point.Marker;
			
			this.Team = point.Team;
			
			
			// Error testing
			if ((this.Team - (this.Team & (BallTeam.Blue | BallTeam.Green))) != 0)
				throw new InvalidOperationException ("Cannot create a SpawnPoint with invalid team flags.");
			
			if (this.Team == BallTeam.None)
				throw new InvalidOperationException ("Cannot create a SpawnPoint with no team affliation.");
			
			
			base.Setup (parentScene, data);
		}
		
		public static SpawnPoint Pick (Scene parentScene, BallTeam filter)
		{
			int count = 0;
			
			foreach (IEntity entity in parentScene.Entities)
			{
				if (entity is SpawnPoint)
				{
					SpawnPoint point = (entity as SpawnPoint);
					
					if (point.Occupied)
						continue;
					
					// The filter is a flag mask, and a point matches if it shares any bit with it,
					// so Blue | Green accepts points of either team.
					if ((point.Team & filter) == 0)
						continue;
					
					count ++;
				}
			}
			
			if (count == 0)
				throw new NoValidSpawnPointsException ("Cannot spawn a ball as there are no free matching spawn points.");
			
			// Next(count) returns 0 to count minus 1; for example, three free points give 0, 1 or
			// 2, which is the point's position among the matches in the second pass.
			count = Generator.Next (count);
			
			foreach (IEntity entity in parentScene.Entities)
			{
				if (entity is SpawnPoint)
				{
					SpawnPoint point = (entity as SpawnPoint);
					
					if (point.Occupied)
						continue;
					
					if ((point.Team & filter) == 0)
						continue;
					
					// The second pass must skip exactly what the first pass skipped, so both loops
					// apply the same occupied and team tests in the same entity order.
					if (count == 0)
					{
						point.Occupied = true;
						
						return point;
					}
					
					count --;
				}
			}
			
			// Reached only if the entities or their occupied states change between the two passes.
			throw new NoValidSpawnPointsException ("Somehow managed to not find a valid spawn point on the second list iteration.  Should never, ever happen.");
		}
		
		public void Update (TimeSpan time)
		{
			// Nothing clamps the timer, so it keeps falling below zero while the point is free.
			OccupiedTimer -= time;
		}
	}
}
