using Microsoft.Xna.Framework;

namespace DorriRio.Scene.Entity.Marker
{
	/// <summary>
	/// Something a ray from start to end can hit; normal is the ray's direction, difference is end
	/// minus start and length its length. Returns null for a miss.
	/// </summary>
	public interface IRaycastable
	{
		RaycastResult Raycast(Vector3 end, Vector3 start, Vector3 normal, Vector3 difference, float length);
	}
}
