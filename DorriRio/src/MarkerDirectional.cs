/*
 * Adds a facing Normal from the imported data, set before the base Setup so later subclass checks
 * can use it.
 */
using Microsoft.Xna.Framework;

namespace DorriRio {
    public class MarkerDirectional : Marker {
        public Vector3 Normal {
            get;
            protected set;
        }

        public override void Setup(IEntity parentEntity, object data) {
            Normal = (data as DorriRio.Import.MarkerDirectional).GetNormal();
            base.Setup(parentEntity, data);
        }
    }
}
