/*
 * Moves an actor under gravity and drag across a navmesh, keeping it on the triangle it occupies.
 * PreCollision integrates motion and walks to neighbouring triangles, or bounces off open edges,
 * whenever the new position escapes the current triangle. PostCollision then snaps the actor to
 * GroundClearance above that triangle, tilts its up axis toward the surface normal and stores
 * PreviousTransform for the next step's escape test. Setup finds the starting triangle from a
 * marker spawned at the actor's location.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using ActorPhysicsData = DorriRio.Import.ActorPhysics;

namespace DorriRio
{
    public abstract class ActorPhysics : Actor
    {

        protected float Drag = 0.1f;
        protected float GroundClearance = 1.0f;
        protected float Stabilize = 0.1f;

        protected Matrix PreviousTransform;

        protected NavmeshTriangle NavmeshTriangle;

        protected Vector3 Velocity = Vector3.Zero;

        protected ActorPhysics() { }

        /// <summary>
        /// Every change of triangle in PreCollision goes through this override point.
        /// </summary>
        protected virtual void SetNavmeshTriangle(NavmeshTriangle newTriangle)
        {
            NavmeshTriangle = newTriangle;
        }

        protected void PreCollision(TimeSpan time)
        {
            Velocity += (float)time.TotalSeconds * ParentScene.Gravity;
            // Drag is applied per second independent of step size. With Drag 0.1, a 0.5 s step
            // keeps about 31.6% of the velocity and a full second keeps 10%.
            Velocity *= (float)Math.Pow(Drag, time.TotalSeconds);
            Transform *= Matrix.CreateTranslation((float)time.TotalSeconds * Velocity);
            if (NavmeshTriangle != null)
            {
                // NORMAL
                Velocity -= Vector3.Dot(Velocity, NavmeshTriangle.Normal) * NavmeshTriangle.Normal;
                // META-TRIANGLE TO TRIANGLE
                Vector3 Escapator = Vector3.Zero;
                Vector3 ReverseEscapator = Vector3.Zero; // dummy output, don't need
                int Escaped = NavmeshTriangle.Escaped(Transform.Translation, PreviousTransform.Translation, out Escapator, out ReverseEscapator);
                // HORRIBLE COLLISION DETECTION
                bool wasReflection = false;
                List<NavmeshTriangle> check = new List<NavmeshTriangle>();
                check.Add(NavmeshTriangle);
                // Escaped returns the index of the crossed edge, or -1 once the position lies
                // within the current triangle.
                while (Escaped != -1)
                {
                    if (NavmeshTriangle.Neighbours[Escaped] == null)
                    {
                        // An open edge pins the actor back onto the triangle and reflects its
                        // velocity across that edge. A second wall in a row without entering a new
                        // triangle ends the loop.
                        Transform.Translation = NavmeshTriangle.ProjectOnto(Escapator) + NavmeshTriangle.Normal * GroundClearance;
                        if (wasReflection)
                            break;
                        wasReflection = true;
                        Velocity = Vector3.Reflect(Velocity, NavmeshTriangle.Tangents[Escaped]);
                    }
                    else
                    {
                        SetNavmeshTriangle(NavmeshTriangle.Neighbours[Escaped]);
                        // Revisiting a triangle already entered this step stops the walk, which
                        // keeps the loop from cycling between neighbours.
                        if (check.Contains(NavmeshTriangle))
                            break;
                        check.Add(NavmeshTriangle);
                        wasReflection = false;
                    }
                    Escaped = NavmeshTriangle.Escaped(Transform.Translation, PreviousTransform.Translation, out Escapator, out ReverseEscapator);
                }
            }
        }

        protected void PostCollision(TimeSpan time)
        {
            if (NavmeshTriangle != null)
            {
                Vector3 anchor = NavmeshTriangle.ProjectOnto(Transform.Translation) + NavmeshTriangle.Normal * GroundClearance;
                // TILT
                /////////////////////////// ORTHONORMAL BASIS FIXING
                Vector3 newUp = Vector3.Lerp(NavmeshTriangle.Normal, Transform.Up, (float)Math.Pow(Stabilize, time.TotalSeconds));
                Vector3 newRight = Vector3.Normalize(Vector3.Cross(Transform.Forward, newUp));
                Vector3 newForward = -Vector3.Normalize(Vector3.Cross(newUp, newRight));
                Transform = new Matrix(
                       newRight.X,    newRight.Y,    newRight.Z, 0.0f,
                          newUp.X,       newUp.Y,       newUp.Z, 0.0f,
                     newForward.X,  newForward.Y,  newForward.Z, 0.0f,
                         anchor.X,      anchor.Y,      anchor.Z, 1.0f);
            }
            // The next PreCollision measures escape from this position, so it must be stored at
            // the end of every step.
            PreviousTransform = Transform;
        }

        public override void Setup(Scene parentScene, object data)
        {
            base.Setup(parentScene, data);
            ActorPhysicsData actorData = data as ActorPhysicsData;
            // The marker is spawned only to learn which navmesh triangle lies nearest the spawn
            // location.
            Marker mark = SpawnComponent(actorData.Location) as Marker;
            // The first step's escape test starts from where the actor stands.
            PreviousTransform = Transform;
            if (mark.NearestTriangle == null)
                NavmeshTriangle = null;
            else
                SetNavmeshTriangle(mark.NearestTriangle);
        }

    }
}
