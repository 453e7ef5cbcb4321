/*
 * A marker shaped as an ellipsoid with separate positive and negative radii on each local axis.
 * GetRadiusFromNormal rotates a direction into local space, then weights each axis radius by that
 * direction's component, choosing the positive or negative radius by sign. The radius, falloff,
 * inside and raycast queries all build on it. RebuildInverseRotation must run after Transform is
 * set, and Setup drops the navmesh triangle when its nearest point lies outside the shape.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using DorriRio.Scene.Entity;

namespace DorriRio.Scene.Entity.Marker
{
	public class MarkerEllipsoid : Marker
	{
        protected Matrix InverseRotation;
        protected Vector3 TransformedN, TransformedP;

		public Vector3 RadiusP
		{
			get;
			protected set;
		}

		public Vector3 RadiusN
		{
			get;
			protected set;
		}

        /// <summary>
        /// Writes the transpose of Transform's upper 3x3, which inverts it when that part is a pure
        /// rotation. The translation row is never written and stays zero, so directions are only
        /// rotated.
        /// </summary>
        protected void RebuildInverseRotation()
        {
            InverseRotation.M11 = Transform.M11;
            InverseRotation.M12 = Transform.M21;
            InverseRotation.M13 = Transform.M31;
            InverseRotation.M21 = Transform.M12;
            InverseRotation.M22 = Transform.M22;
            InverseRotation.M23 = Transform.M32;
            InverseRotation.M31 = Transform.M13;
            InverseRotation.M32 = Transform.M23;
            InverseRotation.M33 = Transform.M33;
        }

		public override void Setup(IEntity parentEntity, object data)
		{
			Import.MarkerEllipsoid markerEllipsoid = data as Import.MarkerEllipsoid;
			RadiusN = markerEllipsoid.RadiusN;
			RadiusP = markerEllipsoid.RadiusP;
			base.Setup(parentEntity, data);
            // Must follow base.Setup, which is where Transform is assigned.
            RebuildInverseRotation();
            if (NearestTriangle != null)
                if (!GetInside(NavmeshLocation))
                    NearestTriangle = null;
		}

        public override float GetFalloff(Vector3 position)
        {
            // Squared-distance falloff. With a squared radius of 4 and a squared distance of 1 it
            // returns (4-1)/4 = 0.75, and it returns 0 on or beyond the surface.
            float distance = (position - Transform.Translation).LengthSquared();
            float radius = GetRadiusSquared(position);
            if (distance >= radius)
                return 0;
            return (radius - distance) / radius;
        }

        public override float GetFalloffLinear(Vector3 position)
        {
            float distance = (position - Transform.Translation).Length();
            float radius = GetRadius(position);
            if (distance >= radius)
                return 0;
            return (radius - distance) / radius;
        }

        public override float GetRadius(Vector3 position)
        {
            // The radius depends on direction, so each position is measured against the surface
            // that faces it.
            return GetRadiusFromNormal((position - Transform.Translation).SafeNormalize());
        }

        public override float GetRadiusSquared(Vector3 position)
        {
            float radius = GetRadius(position);
            return radius * radius;
        }

        public override float GetRadiusFromNormal(Vector3 normal)
        {
            normal = Vector3.Transform(normal, InverseRotation);
            // Example: RadiusP = (2,3,1), RadiusN = (1,1,1) and local direction (0.6,-0.8,0) give
            // 0.6*2 + 0.8*1 = 2.0. An axis-aligned direction returns exactly that axis's radius.
            return MathHelper.Max(normal.X * RadiusP.X, 0) + MathHelper.Max(normal.Y * RadiusP.Y, 0) + MathHelper.Max(normal.Z * RadiusP.Z, 0) + MathHelper.Max(-normal.X * RadiusN.X, 0) + MathHelper.Max(-normal.Y * RadiusN.Y, 0) + MathHelper.Max(-normal.Z * RadiusN.Z, 0);
        }

        public override float GetRadiusSquaredFromNormal(Vector3 normal)
        {
            float radius = GetRadiusFromNormal(normal);
            return radius * radius;
        }

        public override bool GetInside(Vector3 position)
        {
            if ((position - Transform.Translation).LengthSquared() >= GetRadiusSquared(position))
                return false;
            return true;
        }

        public override RaycastResult Raycast(Vector3 end, Vector3 start, Vector3 normal, Vector3 difference, float length)
        {
            Vector3 toCenter = Center - start;
            // With a unit normal, this is the distance from start to the point on the ray closest
            // to Center.
            float along = Vector3.Dot(normal, toCenter);

            // The far end is checked against the radius facing forward along the ray, the near end
            // against the radius facing back towards the start, the side the ray meets.
            if (along > length - GetRadiusFromNormal(normal))
                return null;
            float fullRadius = GetRadiusFromNormal(-normal);
            if (along < fullRadius)
                return null;

            Vector3 hitPoint = start + normal * along;
            Vector3 offset = hitPoint - Center;
            Vector3 offsetNormal = offset.SafeNormalize();
            float surfaceRadius = GetRadiusFromNormal(offsetNormal);

            // The closest-approach distance relative to the surface radius in that direction: 0
            // when the ray passes through the centre and 1 when it just grazes the surface.
            float fraction = offset.Length() / surfaceRadius;
            if (fraction > 1.0f)
                return null;
            // The cosine sets how far to step back from the closest point. Through the centre it
            // steps back the full rear radius, at a graze it does not step back at all, and at 0.5
            // it steps back cos(pi/4), about 0.707 of it.
            fraction = (float)Math.Cos(MathHelper.PiOver2 * fraction);

            along -= fraction * fullRadius;
            // Turns the distance into a fraction of the segment, which the Lerp below maps back to
            // a point between start and end.
            along /= length;
            if (along > 1.0f)
                return null;

            hitPoint = Vector3.Lerp(start, end, along);

            return new RaycastResult(this, hitPoint, (hitPoint - Center).SafeNormalize(), along);
        }
	}
}
