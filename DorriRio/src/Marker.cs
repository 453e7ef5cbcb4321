/*
 * Base marker component: Setup reads a world matrix from the imported marker data, then asks the
 * parent scene's navmesh for the triangle under the marker's translation. It stores that triangle
 * and the clamped point on it. Subclass Setups assign their own fields before calling this one.
 */
using System;
using Microsoft.Xna.Framework;

namespace DorriRio {
    public class Marker : IComponent {
        public virtual void Setup(IEntity parentEntity, object data) {
            Transform = (data as DorriRio.Import.Marker).GetMatrix();
            Vector3 newlocation;
            NearestTriangle = parentEntity.GetParentScene().Navmesh.FindNearestTriangle(GetCenter(), out newlocation);
            NavmeshLocation = newlocation;
        }

        public void Started() { }

        public Matrix Transform {
            get;
            protected set;
        }

        public NavmeshTriangle NearestTriangle {
            get;
            protected set;
        }

        public Vector3 NavmeshLocation {
            get;
            protected set;
        }

        public Vector3 GetCenter() {
            return Transform.Translation;
        }

        public Vector3 GetNormal(Vector3 position) {
            return Vector3.Normalize(position - Transform.Translation);
        }
    }
}
