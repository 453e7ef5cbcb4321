using System.Collections.Generic;

namespace DorriRio.Scene.Entity.Actor.Rig
{
	/// <summary>
	/// The surface values of a rig material, read once from its asset.
	/// </summary>
	public class CachedMaterial
	{
		public readonly float SurfaceFriction;
		public readonly float AirFriction;
		public readonly float Restitution;
		public readonly string Billboard;

		public CachedMaterial(Import.RigMaterial material)
		{
			SurfaceFriction = material.SurfaceFriction;
			AirFriction = material.AirFriction;
			Restitution = material.Restitution;
			Billboard = material.Billboard;
		}
	}

	/// <summary>
	/// One CachedMaterial per asset name, shared by every vertex of the scene that names it.
	/// </summary>
	public class MaterialManager
	{
		protected readonly Dictionary<string, CachedMaterial> Materials = new Dictionary<string, CachedMaterial>();

		public CachedMaterial GetMaterial(string name)
		{
			CachedMaterial material;
			if (!Materials.TryGetValue(name, out material))
				Materials[name] = material = new CachedMaterial(Shared.Content.Load<Import.RigMaterial>(name));
			return material;
		}
	}
}
