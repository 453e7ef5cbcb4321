namespace DorriRio.Scene.Entity.Marker
{
	/// <summary>
	/// Pulls or pushes the physics actors on the triangles its marker reaches: each gets Strength
	/// times the falloff at its position along the marker's normal there, so a negative Strength
	/// pulls towards the centre.
	/// </summary>
	public class Attractor : Entity, INavmeshCachedFalloff
	{
		public float Strength { get; protected set; }
		public Marker Falloff { get; protected set; }

		public Marker GetFalloff()
		{
			return Falloff;
		}

		public override void Setup(Scene parentScene, object data)
		{
			base.Setup(parentScene, data);

			Import.Attractor attractor = data as Import.Attractor;
			Strength = attractor.Strength;
			// The marker copies its import values now, so later changes to them do not reach it.
			Falloff = SpawnComponent(attractor.Falloff) as Marker;
		}
	}
}
