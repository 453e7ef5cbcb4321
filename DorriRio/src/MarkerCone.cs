using System;
using Microsoft.Xna.Framework;

namespace DorriRio {
    public class MarkerCone : MarkerDirectional, IFalloff {
        public float Radius {
            get;
            protected set;
        }
        public float RadiusSquared {
            get;
            protected set;
        }
        public float SpotAngle {
            get;
            protected set;
        }


        public override void Setup(IEntity parentEntity, object data) {
            DorriRio.Import.MarkerCone markercone = data as DorriRio.Import.MarkerCone;
            Radius = markercone.Radius;
            RadiusSquared = Radius * Radius;
            // SpotAngle keeps 1 - cos of the configured angle in degrees, not an angle, and is
            // compared against 1 - cos of the offset.
            SpotAngle = 1 - (float)Math.Cos(MathHelper.ToRadians(markercone.SpotAngle));
            base.Setup(parentEntity, data);

            // Cone Markers that are relocated can be removed if they have an erroneous position.
            if(NearestTriangle != null) {
                if(!GetInside(NavmeshLocation)) {
                    NearestTriangle = null;
                }
            }
        }

        public bool GetInSpot(Vector3 position) {
            // Inside the spot when 1 - cos(angle to Normal) is at most SpotAngle; for 30 degrees
            // SpotAngle is about 0.134, allowing offsets up to 30 degrees.
            if(1 - Vector3.Dot(Vector3.Normalize(position - Transform.Translation), Normal) > SpotAngle) {
                return false;
            }

            return true;
        }

        public float GetSpotFalloff(Vector3 position) {
            float dp = 1 - Vector3.Dot(Vector3.Normalize(position - Transform.Translation), Normal);

            if(dp >= SpotAngle) {
                return 0;
            }

            // 1 on the axis, dropping linearly in 1 - cos to 0 at the spot edge.
            return 1 - (dp / SpotAngle);
        }

        public float GetFalloff(Vector3 position) {
            float dist = (position - Transform.Translation).LengthSquared();

            if(dist >= RadiusSquared) {
                return 0;
            }

            // Distance falloff times spot falloff, so both must be non-zero.
            return (RadiusSquared - dist) / RadiusSquared * GetSpotFalloff(position);
        }

        public float GetFalloffLinear(Vector3 position) {
            float dist = (position - Transform.Translation).Length();

            if(dist >= Radius) {
                return 0;
            }

            return (Radius - dist) / Radius * GetSpotFalloff(position);
        }

        /// <summary>
        /// Zero outside the spot, which makes GetInside false there.
        /// </summary>
        public float GetRadius(Vector3 position) {
            return GetInSpot(position) ? Radius : 0;
        }

        public float GetRadiusSquared(Vector3 position) {
            return GetInSpot(position) ? RadiusSquared : 0;
        }

        public bool GetInside(Vector3 position) {
            if(!GetInSpot(position)) {
                return false;
            }

            if((position - Transform.Translation).LengthSquared() >= RadiusSquared) {
                return false;
            }

            return true;
        }
    }
}
