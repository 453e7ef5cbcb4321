/*
 * A sphere marker sized in code, with setters to move it or replace its transform.
 */
using Microsoft.Xna.Framework;
namespace DorriRio.Scene.Entity.Marker
{
	public class DynamicMarkerSphere : MarkerSphere
	{
		public DynamicMarkerSphere(float radius)
		{
			Radius = radius;
			// Kept in step with Radius for the squared distance tests.
			RadiusSquared = radius * radius;
		}

		public Vector3 Location
		{
			set
			{
				SetLocation(value);
			}
		}

		public Matrix SetTransform
		{
			set
			{
				Transform = value;
			}
		}
	}
}
