/*
 * Markers hold a position and, in some subclasses, a scale or rotation, and GetMatrix turns these
 * into an XNA world matrix. Every variant maps Location (x, y, z) to the translation (x, z, -y).
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DorriRio.Import
{
	public class Marker : Component
	{
		public Vector3 Location;
		public override string ClassName { get { return "DorriRio.Scene.Entity.Marker.Marker"; } }

		public virtual Matrix GetMatrix()
		{
			// Example: Location (1, 2, 3) gives a translation of (1, 3, -2).
			return Matrix.CreateTranslation(Location.X, Location.Z, -Location.Y);
		}
	}
	public class MarkerSphere : Marker
	{
		public float Radius;
		public override string ClassName { get { return "DorriRio.Scene.Entity.Marker.MarkerSphere"; } }

		public override Matrix GetMatrix()
		{
			return new Matrix(Radius, 0, 0, 0, 0, Radius, 0, 0, 0, 0, Radius, 0, Location.X, Location.Z, -Location.Y, 1);
		}
	}
	public class MarkerEllipsoid : Marker
	{
		public Vector3 RadiusP;
		public Vector3 RadiusN;
		public override string ClassName { get { return "DorriRio.Scene.Entity.Marker.MarkerEllipsoid"; } }

		public override Matrix GetMatrix()
		{
			// The scale uses RadiusP.X, RadiusP.Z and RadiusP.Y on the X, Y and Z axes, following
			// the same swap as Location.
			return new Matrix(RadiusP.X, 0, 0, 0, 0, RadiusP.Z, 0, 0, 0, 0, RadiusP.Y, 0, Location.X, Location.Z, -Location.Y, 1);
		}
	}
	public class MarkerDirectional : Marker
	{
		public Vector3 Rotation;
		public override string ClassName { get { return "DorriRio.Scene.Entity.Marker.MarkerDirectional"; } }

		public override Matrix GetMatrix()
		{
			return GetRotationMatrix() * Matrix.CreateTranslation(Location.X, Location.Z, -Location.Y);
		}

		public virtual Matrix GetRotationMatrix()
		{
			// Angles are in degrees. Because XNA uses row vectors, the X rotation applies first,
			// then a Z rotation by the negated Y angle, then a Y rotation by the Z angle.
			return Matrix.CreateRotationX(MathHelper.ToRadians(Rotation.X)) * Matrix.CreateRotationZ(MathHelper.ToRadians(-Rotation.Y)) * Matrix.CreateRotationY(MathHelper.ToRadians(Rotation.Z));
		}

		public Vector3 GetNormal()
		{
			// With zero rotation this returns (0, -1, 0).
			return Vector3.Transform(Vector3.Down, GetRotationMatrix());
		}
	}

	public class MarkerCone : MarkerDirectional
	{
		public float Radius;
		public float SpotAngle;
		public override string ClassName { get { return "DorriRio.Scene.Entity.Marker.MarkerCone"; } }
	}
}
