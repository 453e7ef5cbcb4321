namespace DorriRio.Scene.Entity.Marker
{
	/// <summary>
	/// An entity whose marker the navmesh caches on the triangles it reaches, so actors only test
	/// the ones over their own triangle.
	/// </summary>
	public interface INavmeshCachedFalloff
	{
		Marker Falloff { get; }
	}
}
