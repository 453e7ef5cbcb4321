/*
 * Base for scene markers. Setup reads a transform from the import data and snaps the marker to the
 * nearest navmesh triangle. Its virtual shape queries describe a point-sized marker: every
 * position counts as inside with full falloff, radii are zero, and Raycast never hits. Subclasses
 * override these queries.
 */
using Microsoft.Xna.Framework;
using DorriRio.Scene.Entity;

namespace DorriRio.Scene.Entity.Marker
{
	public class Marker : IComponent
	{
		public Matrix Transform
		{
			get;
			protected set;
		}

		public NavmeshTriangle NearestTriangle
		{
			get;
			protected set;
		}

		public Vector3 NavmeshLocation
		{
			get;
			protected set;
		}

		public virtual void Setup(IEntity parentEntity, object data)
		{
			Transform = (data as Import.Marker).GetMatrix();
			Vector3 navmeshLocation;
			// Center reads Transform, so the transform must be assigned before this lookup.
			NearestTriangle = parentEntity.ParentScene.Navmesh.FindNearestTriangle(Center, out navmeshLocation);
			NavmeshLocation = navmeshLocation;
		}

		public void Started()
		{

		}

		public Vector3 Center
		{
			get
			{
				return Transform.Translation;
			}
		}

		public virtual Vector3 GetNormal(Vector3 position)
		{
			return (position - Transform.Translation).SafeNormalize();
		}

		public virtual bool GetInside(Vector3 position)
		{
			return true;
		}

		public virtual float GetFalloff(Vector3 position)
		{
			return 1;
		}

		public virtual float GetFalloffLinear(Vector3 position)
		{
			return 1;
		}

		public virtual float GetRadius(Vector3 position)
		{
			return 0;
		}

		public virtual float GetRadiusSquared(Vector3 position)
		{
			return 0;
		}

		public virtual float GetRadiusFromNormal(Vector3 normal)
		{
			return 0;
		}

		public virtual float GetRadiusSquaredFromNormal(Vector3 normal)
		{
			return 0;
		}

		protected void SetLocation(Vector3 location)
		{
			// Transform is a struct-valued property, so the translation is changed on a copy and
			// then written back.
			Matrix newMatrix = Transform;
			newMatrix.Translation = location;
			Transform = newMatrix;
		}

		public virtual RaycastResult Raycast(Vector3 end, Vector3 start, Vector3 normal, Vector3 difference, float length)
		{
			return null;
		}
	}
}
