namespace DorriRio.Scene.Entity.Actor
{
	/// <summary>
	/// An actor drawn over the finished 3D pass: its shadow quads with the shadow effect and blend
	/// already applied, then its billboards inside the scene's sprite pass. Only these actors cast
	/// shadows.
	/// </summary>
	public interface IShadowCaster
	{
		void DrawShadows();

		void DrawSprites();
	}
}
