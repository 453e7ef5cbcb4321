/*
 * Marker whose normal is one fixed direction from its import data, the same at every position; it
 * is read before base Setup runs.
 */
using Microsoft.Xna.Framework;

namespace DorriRio.Scene.Entity.Marker
{
	public class MarkerDirectional : Marker
	{
		public Vector3 Normal { get; protected set; }

		public override Vector3 GetNormal(Vector3 position)
		{
			return Normal;
		}

		public override void Setup(IEntity parentEntity, object data)
		{
			Normal = (data as Import.MarkerDirectional).GetNormal();
			base.Setup(parentEntity, data);
		}
	}
}
