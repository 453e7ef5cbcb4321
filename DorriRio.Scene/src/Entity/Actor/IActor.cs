namespace DorriRio.Scene.Entity.Actor
{
	/// <summary>
	/// An entity that the scene draws with the 3D pass, looking from Scene.Viewpoint.
	/// </summary>
	public interface IActor
	{
		void Draw();
	}
}
