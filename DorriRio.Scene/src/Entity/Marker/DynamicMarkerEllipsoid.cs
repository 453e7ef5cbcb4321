/*
 * An ellipsoid marker built in code from six per-axis radii, with setters to move it or replace
 * its transform.
 */
using Microsoft.Xna.Framework;

namespace DorriRio.Scene.Entity.Marker
{
	public class DynamicMarkerEllipsoid : MarkerEllipsoid
	{
		public DynamicMarkerEllipsoid(float xP, float xN, float yP, float yN, float zP, float zN)
		{
			RadiusP = new Vector3(xP, yP, zP);
			RadiusN = new Vector3(xN, yN, zN);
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
                // Refreshes the rotation read by GetRadiusFromNormal. Location needs no rebuild
                // because it only changes translation.
                RebuildInverseRotation();
			}
		}
	}
}
