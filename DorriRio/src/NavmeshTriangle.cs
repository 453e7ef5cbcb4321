/*
 * One navmesh face over three shared vertices, with per-edge lengths, unit directions and in-plane
 * perpendiculars computed up front. The perpendiculars (Tangents) drive the queries: Inside tests
 * all three edges, Constrain snaps a point onto the face, and Escaped finds the edge a movement
 * step crossed. The constructor registers the triangle with each vertex. Neighbours is filled in
 * by the code that builds the mesh.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace DorriRio {
    public class NavmeshTriangle {
        public readonly NavmeshVertex[] Vertices;
        public readonly float[] Lengths;

        public readonly Vector3[] Normals;
        public readonly Vector3[] Tangents;
        public readonly Vector3 Normal;

        public readonly NavmeshTriangle[] Neighbours;

        public List<INavmeshCachedFalloff> CachedFalloffs { get; private set; }

        public NavmeshTriangle(NavmeshVertex a, NavmeshVertex b, NavmeshVertex c) {
            // The same vertex object twice would give a zero-length edge and no usable plane.
            if(ReferenceEquals(a, b) || ReferenceEquals(a, c) || ReferenceEquals(b, c)) {
                throw new InvalidOperationException("Attempted to make a NavmeshTriangle with two identical vertices.");
            }

            Vertices = new NavmeshVertex[3];
            Vertices[0] = a;
            Vertices[1] = b;
            Vertices[2] = c;

            CachedFalloffs = new List<INavmeshCachedFalloff>();

            // Cross of (c - a) and (b - a): for a=(0,0,0), b=(1,0,0), c=(0,1,0) it is (0,0,-1).
            // That orientation makes each tangent below point into the face.
            Normal = Vector3.Normalize(Vector3.Cross(Vector3.Normalize(c.Location - a.Location), Vector3.Normalize(b.Location - a.Location)));

            Lengths = new float[3];
            Normals = new Vector3[3];
            Tangents = new Vector3[3];
            Neighbours = new NavmeshTriangle[3];

            for(int i = 0; i < 3; i++) {
                Vertices[i].Triangles.Add(this);

                // Edge i runs from vertex i to vertex i+1, wrapping around. Tangents[i] =
                // Normals[i] × Normal; in the example, edge 0 along +X gets (0,1,0), pointing
                // toward c.
                Lengths[i] = (Vertices[i].Location - Vertices[(i + 1) % 3].Location).Length();
                Normals[i] = Vector3.Normalize(Vertices[(i + 1) % 3].Location - Vertices[i].Location);
                Tangents[i] = Vector3.Normalize(Vector3.Cross(Normals[i], Normal));
            }
        }

        public Vector3 ProjectOnto(Vector3 world) {
            // Removes the offset along Normal, measured from vertex 0, which leaves a point in the
            // face plane.
            return (world - (Normal * Vector3.Dot(Normal, world - Vertices[0].Location)));
        }

        public Vector3 Constrain(Vector3 world) {
            byte outside = 0;

            if(Vector3.Dot(world - Vertices[0].Location, Tangents[0]) <= 0) outside |= (1 << 0);
            if(Vector3.Dot(world - Vertices[1].Location, Tangents[1]) <= 0) outside |= (1 << 1);
            if(Vector3.Dot(world - Vertices[2].Location, Tangents[2]) <= 0) outside |= (1 << 2);

            // Bit i is set on or beyond edge i. Two bits mean the point is past both edges at a
            // corner, so that vertex is returned; 0b011 covers edges 0 and 1, which meet at vertex
            // 1. One bit projects onto that edge, clamped to its length.
            switch(outside) {
                case 0b011:
                    return Vertices[1].Location;
                case 0b110:
                    return Vertices[2].Location;
                case 0b101:
                    return Vertices[0].Location;
                case 0b001:
                    return Vector3.Lerp(Vertices[0].Location, Vertices[1].Location, MathHelper.Clamp(Vector3.Dot(world - Vertices[0].Location, Normals[0]) / Lengths[0], 0f, 1f));
                case 0b010:
                    return Vector3.Lerp(Vertices[1].Location, Vertices[2].Location, MathHelper.Clamp(Vector3.Dot(world - Vertices[1].Location, Normals[1]) / Lengths[1], 0f, 1f));
                case 0b100:
                    return Vector3.Lerp(Vertices[2].Location, Vertices[0].Location, MathHelper.Clamp(Vector3.Dot(world - Vertices[2].Location, Normals[2]) / Lengths[2], 0f, 1f));
                case 0b000:
                    return world;
            }

            // Reached only when all three bits are set; the centroid is returned.
            return ((Vertices[0].Location + Vertices[1].Location + Vertices[2].Location) / 3);
        }

        /// <summary>
        /// For each edge World is on or beyond, finds where the step from PreviousWorld meets that
        /// edge's line. A meeting point within the edge's span returns that edge at once. Otherwise
        /// the edge overshot by the least past its end is kept, and one falling before its start is
        /// kept only if none was kept yet. StickyPoint is the meeting point and SlidingPoint is
        /// World projected onto the edge line. Returns -1 with both equal to World when no edge
        /// applies.
        /// </summary>
        public int Escaped(Vector3 World, Vector3 PreviousWorld, out Vector3 SlidingPoint, out Vector3 StickyPoint) {
            int E = -1;
            float PartingAmount = 0f;

            SlidingPoint = World;
            StickyPoint = World;

            for(int i = 0; i < 3; i++) {
                Vector3 targetRelativePosition = World - Vertices[i].Location;
                if(Vector3.Dot(targetRelativePosition, Tangents[i]) <= 0) {
                    // Calculate the intersection of the tangent and the path traveled
                    Vector3 fromRelativePosition = PreviousWorld - Vertices[i].Location;
                    float f = Vector3.Dot(targetRelativePosition, -Tangents[i]);
                    float g = Vector3.Dot(fromRelativePosition, Tangents[i]);

                    // g is the old point's inward depth and f the new point's outward depth. With
                    // 1 inside and 3 outside, lerp = 1 / 4, a quarter of the way along the step.
                    float lerp = g / (f + g);
                    Vector3 intersection = Vector3.Lerp(PreviousWorld, World, lerp);

                    float distance = Vector3.Dot(intersection - Vertices[i].Location, Normals[i]);

                    if(distance >= 0) {
                        if(distance <= Lengths[i]) {
                            StickyPoint = intersection;
                            SlidingPoint = Vertices[i].Location + Normals[i] * Vector3.Dot(World - Vertices[i].Location, Normals[i]);
                            return i;
                        } else {
                            if(E == -1) {
                                E = i;
                                PartingAmount = distance - Lengths[i];
                                StickyPoint = intersection;
                                SlidingPoint = Vertices[i].Location + Normals[i] * Vector3.Dot(World - Vertices[i].Location, Normals[i]);
                            } else {
                                if((distance - Lengths[i]) < PartingAmount) {
                                    E = i;
                                    PartingAmount = distance - Lengths[i];
                                    StickyPoint = intersection;
                                    SlidingPoint = Vertices[i].Location + Normals[i] * Vector3.Dot(World - Vertices[i].Location, Normals[i]);
                                }
                            }
                        }
                    } else {
                        if(E == -1) {
                            E = i;
                            PartingAmount = -distance;
                            StickyPoint = intersection;
                            SlidingPoint = Vertices[i].Location + Normals[i] * Vector3.Dot(World - Vertices[i].Location, Normals[i]);
                        }
                    }
                }
            }

            return E;
        }

        public bool Inside(Vector3 World) {
            for(int i = 0; i < 3; i++) {
                // Points exactly on an edge count as inside.
                if(Vector3.Dot(World - Vertices[i].Location, Tangents[i]) < 0) {
                    return false;
                }
            }
            return true;
        }

        public float Distance(Vector3 World) {
            // Signed distance from the face plane, positive on the Normal side.
            return Vector3.Dot(World - Vertices[0].Location, Normal);
        }

        public void CacheFalloff(INavmeshCachedFalloff falloff) {
            // Caches the falloff when the spot on this face nearest its centre lies inside it.
            if(falloff.GetFalloff().GetInside(Constrain(ProjectOnto(falloff.GetFalloff().GetCenter())))) {
                CachedFalloffs.Add(falloff);
            }
        }
    }
}
