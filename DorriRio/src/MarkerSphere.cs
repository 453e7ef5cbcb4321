/*
 * Marker with a fixed spherical reach: Setup stores the radius and its square before the base
 * Setup. It then clears the nearest navmesh triangle if the navmesh point found for the marker
 * lies outside the sphere. The queries ignore direction, and the inside and quadratic falloff
 * tests compare squared distances with the cached square.
 */
using Microsoft.Xna.Framework;

namespace DorriRio {
    public class MarkerSphere : Marker, IFalloff {
        public float Radius {
            get;
            protected set;
        }
        public float RadiusSquared {
            get;
            protected set;
        }


        public override void Setup(IEntity parentEntity, object data) {
            DorriRio.Import.MarkerSphere markersphere = data as DorriRio.Import.MarkerSphere;
            Radius = markersphere.Radius;
            RadiusSquared = Radius * Radius;
            base.Setup(parentEntity, data);

            if(NearestTriangle != null) {
                if(!GetInside(NavmeshLocation)) {
                    NearestTriangle = null;
                }
            }
        }

        public float GetFalloff(Vector3 position) {
            float dist = (position - Transform.Translation).LengthSquared();

            if(dist >= RadiusSquared) {
                return 0;
            }

            // Falls from 1 at the centre to 0 at the edge on squared distance; with radius 4, a
            // point 2 away gives (16 - 4) / 16 = 0.75.
            return (RadiusSquared - dist) / RadiusSquared;
        }

        public float GetFalloffLinear(Vector3 position) {
            float dist = (position - Transform.Translation).Length();

            if(dist >= Radius) {
                return 0;
            }

            // Linear version: with radius 4, a point 2 away gives 0.5.
            return (Radius - dist) / Radius;
        }

        public float GetRadius(Vector3 position) {
            return Radius;
        }

        public float GetRadiusSquared(Vector3 position) {
            return RadiusSquared;
        }

        public bool GetInside(Vector3 position) {
            if((position - Transform.Translation).LengthSquared() >= RadiusSquared) {
                return false;
            }

            return true;
        }
    }
}
