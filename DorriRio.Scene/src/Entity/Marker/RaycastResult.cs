/*
 * One ray hit: the marker that was hit, the hit point, the surface normal, and Along, the hit's
 * fraction of the segment. RayBlocker passes a null target and sets CustomData to itself.
 */
using Microsoft.Xna.Framework;
using DorriRio.Scene.Entity;

namespace DorriRio.Scene.Entity.Marker
{
	public class RaycastResult
	{
		public readonly Marker Target;
		public readonly Vector3 HitPoint;
		public readonly Vector3 Normal;
		public readonly float Along;
		public object CustomData = null;
		
		public RaycastResult(Marker target, Vector3 hitPoint, Vector3 normal, float along)
		{
			Target = target;
			HitPoint = hitPoint;
			Normal = normal;
			Along = along;
		}
	}
}
