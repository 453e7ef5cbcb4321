/*
 * A marker shaped as a sphere of one radius. Setup caches the squared radius so the inside and
 * falloff tests avoid a square root. Every radius query ignores its argument. Raycast finds where
 * the ray passes closest to the centre, steps back from there towards the start to estimate the
 * entry point, and reports it as a fraction of the segment.
 */
using System;
using Microsoft.Xna.Framework;
using DorriRio.Scene.Entity;

namespace DorriRio.Scene.Entity.Marker
{
	public class MarkerSphere : Marker
	{
		public float Radius
		{
			get;
			protected set;
		}

		public float RadiusSquared
		{
			get;
			protected set;
		}

		public override void Setup(IEntity parentEntity, object data)
		{
			Import.MarkerSphere markerSphere = data as Import.MarkerSphere;
			Radius = markerSphere.Radius;
			RadiusSquared = Radius * Radius;
			base.Setup(parentEntity, data);
            // A marker whose nearest navmesh point lies outside the sphere keeps no triangle.
            if (NearestTriangle != null)
                if (!GetInside(NavmeshLocation))
                    NearestTriangle = null;
		}

		public override float GetFalloff(Vector3 position)
		{
			float distance = (position - Transform.Translation).LengthSquared();
			if (distance >= RadiusSquared)
				return 0;
			return (RadiusSquared - distance) / RadiusSquared;
		}

		public override float GetFalloffLinear(Vector3 position)
		{
			// Linear falloff. With radius 4 and distance 1 it gives (4-1)/4 = 0.75, where
			// GetFalloff gives (16-1)/16, about 0.94.
			float distance = (position - Transform.Translation).Length();
			if (distance >= Radius)
				return 0;
			return (Radius - distance) / Radius;
		}

		public override float GetRadius(Vector3 position)
		{
			return Radius;
		}
		
		public override float GetRadiusSquared(Vector3 position)
		{
			return RadiusSquared;
		}

		public override float GetRadiusFromNormal(Vector3 normal)
		{
			return Radius;
		}

		public override float GetRadiusSquaredFromNormal(Vector3 normal)
		{
			return RadiusSquared;
		}

		public override bool GetInside(Vector3 position)
		{
			if ((position - Transform.Translation).LengthSquared() >= RadiusSquared)
				return false;
			return true;
		}

		public override RaycastResult Raycast(Vector3 end, Vector3 start, Vector3 normal, Vector3 difference, float length)
		{
			Vector3 toCenter = Center - start;
			float along = Vector3.Dot(normal, toCenter);

			// The closest approach must lie at least one radius inside both ends of the segment.
			// For example, length 10 and radius 2 accept along from 2 to 8.
			if (along > length - Radius)
				return null;
			if (along < Radius)
				return null;

			Vector3 hitPoint = start + normal * along;
			Vector3 offset = hitPoint - Center;

			float fraction = offset.Length() / Radius;
			if (fraction > 1.0f)
				return null;
			fraction = (float)Math.Cos(MathHelper.PiOver2 * fraction);

			along -= fraction * Radius;
			along /= length;
			if (along > 1.0f)
				return null;

			hitPoint = Vector3.Lerp(start, end, along);

			return new RaycastResult(this, hitPoint, (hitPoint - Center).SafeNormalize(), along);
		}
	}
}
