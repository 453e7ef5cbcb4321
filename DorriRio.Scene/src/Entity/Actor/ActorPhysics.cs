/*
 * Moves an actor across a navmesh and resolves contacts with other collidables. PreCollision adds
 * attractor pull from the current triangle, applies drag and moves. It then walks through
 * neighbouring triangles while the move escapes one, reflecting off edges that have no neighbour.
 * ProcessCollision sums a push-out position and velocity for each overlapping collidable, and
 * ApplyCollision replaces both with their averages. PostCollision snaps the actor above its
 * triangle, tilts its up axis toward the triangle normal and stores PreviousTransform for the next
 * escape test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace DorriRio.Scene.Entity.Actor
{
    public abstract class ActorPhysics : Actor
    {
        protected float Drag = 0.1f;
        protected float GroundClearance = 1.0f;
        protected float Stabilize = 0.1f;
        protected Matrix PreviousTransform;

        public NavmeshTriangle NavmeshTriangle { get; protected set; }
        public DorriRio.Scene.Entity.Marker.Marker Collision { get; protected set; }

        protected Vector3 Velocity;

        protected virtual void SetNavmeshTriangle(NavmeshTriangle newTriangle)
        {
            this.NavmeshTriangle = newTriangle;
        }

        protected Vector3 GetAttractorInfluence()
        {
            Vector3 netInfluence = Vector3.Zero;

            if (this.NavmeshTriangle != null)
            {
                foreach (var cached in this.NavmeshTriangle.CachedFalloffs)
                {
                    if (cached is DorriRio.Scene.Entity.Marker.Attractor)
                        netInfluence += ConsiderInfluence(cached as DorriRio.Scene.Entity.Marker.Attractor);
                }
            }

            return netInfluence;
        }

        protected virtual Vector3 ConsiderInfluence(DorriRio.Scene.Entity.Marker.Attractor influence)
        {
            // The pull is falloff * Strength along the falloff's normal at the actor's position;
            // no falloff means no pull.
            float falloff = influence.GetFalloff().GetFalloff(Transform.Translation);
            if (falloff > 0.0f)
                return falloff * influence.Strength * influence.GetFalloff().GetNormal(Transform.Translation);
            else return Vector3.Zero;
        }

        protected void PreCollision(TimeSpan time)
        {
            // update our velocity based on the attractor potentials.
            Velocity += (float)time.TotalSeconds * GetAttractorInfluence();
            // Drag is raised to the elapsed seconds so decay does not depend on step length: with
            // Drag 0.1, one second leaves 10% of the velocity and half a second about 31.6%.
            Velocity *= (float)Math.Pow(Drag, time.TotalSeconds);
            
            // move by our velocity.
            Transform.Translation += (float)time.TotalSeconds * Velocity;
            
            // if we are in a valid triangle, move.
            if (this.NavmeshTriangle != null)
            {
                // align our velocity.
                Velocity -= Vector3.Dot(Velocity, this.NavmeshTriangle.Normal) * this.NavmeshTriangle.Normal;

                // identify if we escaped a triangle.
                Vector3 enter;
                Vector3 walk;
                // Escaped gives the index of the edge being left, or -1 to end the walk; enter is
                // the point the actor is put back onto when that edge has no neighbour.
                int index = this.NavmeshTriangle.Escaped(Transform.Translation, PreviousTransform.Translation, out enter, out walk);
                bool wasReflection = false;
                // Triangles already entered in this step; re-entering one ends the walk, so two
                // triangles cannot hand the actor back and forth forever.
                List<NavmeshTriangle> previous = new List<NavmeshTriangle>();
                previous.Add(this.NavmeshTriangle);

                // start those checks!
                while (index != -1)
                {
                    // check adjacency.
                    if (this.NavmeshTriangle.Neighbours[index] == null)
                    {
                        // if no adjacency, reflect.
                        Transform.Translation = this.NavmeshTriangle.ProjectOnto(enter) + this.NavmeshTriangle.Normal * GroundClearance;

                        if (wasReflection)
                        {
                            // If we are about to reflect again, just stick here.  RIP.
                            break;
                        }
                        else
                        {
                            wasReflection = true;
                            // Vector3.Reflect flips the velocity's component along the edge's
                            // Tangents entry, turning it back from the open edge.
                            Velocity = Vector3.Reflect(Velocity, this.NavmeshTriangle.Tangents[index]);
                        }
                    }
                    else
                    {
                        // continue on!
                        SetNavmeshTriangle(this.NavmeshTriangle.Neighbours[index]);

                        if (previous.Contains(this.NavmeshTriangle))
                        {
                            // we didn't actually move.  Just stop.
                            break;
                        }
                        else
                        {
                            previous.Add(this.NavmeshTriangle);
                        }

                        // Entering a neighbour allows a fresh reflection on the next open edge.
                        wasReflection = false;
                    }

                    // check if we're still escaping.
                    index = this.NavmeshTriangle.Escaped(Transform.Translation, PreviousTransform.Translation, out enter, out walk);
                }
            }
        }

        protected void PostCollision(TimeSpan time)
        {
            // we could have escaped without releasing our hold, so resolve ourselves to the triangle if we have one.
            if (this.NavmeshTriangle != null)
            {
                // we might have rotated.  Rotate with the triangle.
                Vector3 anchor = this.NavmeshTriangle.ProjectOnto(Transform.Translation) + this.NavmeshTriangle.Normal * GroundClearance;

                // Stabilize raised to the elapsed seconds is the share of the old up that is kept:
                // with 0.1 and a 1/60 s step that is about 0.962, so up moves roughly 4% toward
                // the triangle normal per step.
                Vector3 newUp = Vector3.Lerp(this.NavmeshTriangle.Normal, Transform.Up, (float)Math.Pow(Stabilize, time.TotalSeconds));

                // Right and forward are rebuilt from the current forward and the new up, keeping
                // the basis perpendicular to the new up as it tilts.
                Vector3 newRight = Shared.SafeNormalize(Vector3.Cross(Transform.Forward, newUp));
                Vector3 newForward = -Shared.SafeNormalize(Vector3.Cross(newUp, newRight));

                Transform = new Matrix(
                    newRight.X, newRight.Y, newRight.Z, 0.0f,
                    newUp.X, newUp.Y, newUp.Z, 0.0f,
                    newForward.X, newForward.Y, newForward.Z, 0.0f,
                    anchor.X, anchor.Y, anchor.Z, 1.0f
                );
            }
            // Stored even off the navmesh, as the next escape test's starting point.
            PreviousTransform = Transform;
        }

        public DorriRio.Scene.Entity.Marker.RaycastResult Raycast(Vector3 end, Vector3 start, Vector3 normal, Vector3 difference, float length)
        {
            // Returns null when the collision marker is not hit; a hit is tagged with this actor
            // in CustomData.
            var result = Collision.Raycast(end, start, normal, difference, length);
            if (result == null) return null;
            result.CustomData = this;
            return result;
        }

        /// <summary>
        /// Contacts found by ProcessCollision; ApplyCollision averages them and resets all three.
        /// </summary>
        protected int Collisions = 0;
        protected Vector3 CollisionAccumulator = Vector3.Zero;
        protected Vector3 CollisionVelocityAccumulator = Vector3.Zero;
        public Vector3 CollisionCenter
        {
            get
            {
                return Collision.Center;
            }
        }
        public float CollisionRadius(Vector3 normal)
        {
            return Collision.GetRadiusFromNormal(normal);
        }

        public virtual void ProcessCollision()
        {
            foreach (var e in ParentScene.Collidables)
            {
                if (e == this) continue;

                Vector3 otherCenter = e.CollisionCenter;
                Vector3 difference = Transform.Translation - otherCenter;
                float distance = difference.Length();

                // Two centres at the same point give zero distance; SafeNormalize then gives Up,
                // which the ground takes back, where a division would give NaN.
                Vector3 normal = difference.SafeNormalize();
                // Two collidables overlap when the distance between centres is within the sum of
                // their radii along the joining direction.
                float maximumDistance = this.CollisionRadius(normal) + e.CollisionRadius(-normal);
                if (distance > maximumDistance) continue;

                // Each contact proposes moving out by half the overlap: radii 1 and 1 at distance
                // 1.5 give a push of 0.25 along normal.
                CollisionAccumulator += Transform.Translation + normal * ((maximumDistance - distance) * 0.5f);

                // Velocity heading into the other is reflected about the contact normal; velocity
                // already moving away is kept as is.
                if (Vector3.Dot(Velocity, normal) < 0.0f)
                    CollisionVelocityAccumulator += Vector3.Reflect(Velocity, normal);
                else
                    CollisionVelocityAccumulator += Velocity;

                Collisions++;
            }
        }

        public virtual void ApplyCollision()
        {
            if (Collisions == 0) return;
            // Two contacts proposing positions at x = 1 and x = 2 place the actor at x = 1.5;
            // velocities are averaged the same way.
            Transform.Translation = CollisionAccumulator / (float)Collisions;
            Velocity = CollisionVelocityAccumulator / (float)Collisions;
            Collisions = 0;
            CollisionVelocityAccumulator = Vector3.Zero;
            CollisionAccumulator = Vector3.Zero;
        }

        public override void Setup(Scene parentScene, object data)
        {
            base.Setup(parentScene, data);

            // base.Setup has already set Transform from the data, which PreviousTransform copies
            // below; data must be an import ActorPhysics.
            DorriRio.Import.ActorPhysics actor = data as DorriRio.Import.ActorPhysics;
            DorriRio.Scene.Entity.Marker.Marker newCollision = SpawnComponent(actor.Location) as DorriRio.Scene.Entity.Marker.Marker;
            Collision = newCollision;
            // The first step's escape test starts from where the actor stands.
            PreviousTransform = Transform;
            // Off the navmesh the triangle is assigned directly, skipping the SetNavmeshTriangle
            // override, and PreCollision and PostCollision then skip their triangle work.
            if (newCollision.NearestTriangle == null)
                NavmeshTriangle = null;
            else SetNavmeshTriangle(newCollision.NearestTriangle);
        }
    }
}
