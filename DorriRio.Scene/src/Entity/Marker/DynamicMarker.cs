/*
 * Adds write-only setters that move a marker or replace its whole transform after setup.
 */
using Microsoft.Xna.Framework;
namespace DorriRio.Scene.Entity.Marker
{
	public class DynamicMarker : Marker
	{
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
