/*
 * Holds a fixed camera setup and derives XNA projection and view matrices and unit direction
 * vectors from it on every property read, with nothing cached. Forward runs from Camera to Target,
 * and Right is the normalised cross of Forward and Up. Down, Backward and Left just negate Up,
 * Forward and Right.
 */
using System;
using Microsoft.Xna.Framework;

namespace DorriRio {
    public class CameraViewpoint {
        public readonly float FOV;
        public readonly float AspectRatio;
        public readonly float Near;
        public readonly float Far;
        public readonly Vector3 Camera;
        public readonly Vector3 Target;
        public readonly Vector3 Up;

        public CameraViewpoint(float fOV, float aspectRatio, float near, float far, Vector3 camera, Vector3 target, Vector3 up) {
            FOV = fOV;
            AspectRatio = aspectRatio;
            Near = near;
            Far = far;
            Camera = camera;
            Target = target;
            // Up is normalised once here, so Down and the cross product in Right start from a unit
            // vector.
            Up = Vector3.Normalize(up);
        }

        public Matrix Projection {
            get {
                // FOV is kept in degrees; 60 becomes about 1.047 radians here.
                return Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(FOV), AspectRatio, Near, Far);
            }
        }

        public Matrix View {
            get {
                return Matrix.CreateLookAt(Camera, Target, Up);
            }
        }

        public Vector3 Down {
            get {
                return -Up;
            }
        }

        public Vector3 Forward {
            get {
                return Vector3.Normalize(Target - Camera);
            }
        }

        public Vector3 Backward {
            get {
                return -Forward;
            }
        }

        public Vector3 Right {
            get {
                return Vector3.Normalize(Vector3.Cross(Forward, Up));
            }
        }

        public Vector3 Left {
            get {
                return -Right;
            }
        }
    }
}
