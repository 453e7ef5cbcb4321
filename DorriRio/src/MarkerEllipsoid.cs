/*
 * Marker whose reach depends on direction: each axis has one radius on its positive side and one
 * on its negative side, and GetRadius blends them toward a query point. Setup copies both radius
 * vectors before the base Setup, then clears the nearest navmesh triangle when the navmesh point
 * lies outside the shape. Falloff and the inside test build on GetRadius.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace DorriRio {
    public class MarkerEllipsoid : Marker, IFalloff {
        public Vector3 RadiusP {
            get;
            protected set;
        }
        public Vector3 RadiusN {
            get;
            protected set;
        }

        public override void Setup(IEntity parentEntity, object data) {
            DorriRio.Import.MarkerEllipsoid markerellipsoid = data as DorriRio.Import.MarkerEllipsoid;
            RadiusN = markerellipsoid.RadiusN;
            RadiusP = markerellipsoid.RadiusP;
            base.Setup(parentEntity, data);

            if(NearestTriangle != null) {
                if(!GetInside(NavmeshLocation)) {
                    NearestTriangle = null;
                }
            }
        }

        public float GetFalloff(Vector3 position) {
            float dist = (position - Transform.Translation).LengthSquared();
            float radSqrd = GetRadiusSquared(position);

            if(dist >= radSqrd) {
                return 0;
            }

            // Quadratic falloff, 1 at the centre and 0 at the radius; halfway out it is 1 - 0.25 =
            // 0.75.
            return (radSqrd - dist) / radSqrd;
        }

        public float GetFalloffLinear(Vector3 position) {
            float dist = (position - Transform.Translation).Length();
            float rad = GetRadius(position);

            if(dist >= rad) {
                return 0;
            }

            return (rad - dist) / rad;
        }

        public float GetRadius(Vector3 position) {
            // Adds each unit-direction component times the radius on that side, and drops negative
            // terms. With RadiusP (2,2,0), the direction (1,1,0) normalised gives 0.707*2 +
            // 0.707*2 ≈ 2.83, while straight along +X it gives 2.
            Vector3 v = Vector3.Normalize(position - Transform.Translation);
            return MathHelper.Max(v.X * RadiusP.X, 0)
                + MathHelper.Max(v.Y * RadiusP.Y, 0)
                + MathHelper.Max(v.Z * RadiusP.Z, 0)
                + MathHelper.Max(-v.X * RadiusN.X, 0)
                + MathHelper.Max(-v.Y * RadiusN.Y, 0)
                + MathHelper.Max(-v.Z * RadiusN.Z, 0);
        }

        public float GetRadiusSquared(Vector3 position) {
            float rad = GetRadius(position);
            return rad * rad;
        }

        public bool GetInside(Vector3 position) {
            if((position - Transform.Translation).LengthSquared() >= GetRadiusSquared(position)) {
                return false;
            }

            return true;
        }
    }
}
