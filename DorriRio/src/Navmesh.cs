/*
 * Builds a walkable triangle mesh from the first part of a model's first mesh. Vertex positions
 * are read from the vertex buffer and moved by the mesh's parent bone. The index buffer then joins
 * them into triangles that share vertex objects. Neighbour links come from comparing vertices
 * between every pair of triangles. A lookup picks the triangle whose face region covers a point
 * and clamps the point onto it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DorriRio {
    public class Navmesh {
        private readonly NavmeshTriangle[] Triangles;
        private readonly NavmeshVertex[] Vertices;

        public readonly Model Model;

        public Navmesh(Model buildFrom) {
            Model = buildFrom;
            // Empty until a part is read, so a model without one gives an empty navmesh.
            Triangles = new NavmeshTriangle[0];
            Vertices = new NavmeshVertex[0];

            if(buildFrom.Meshes.Count > 0) {
                if(buildFrom.Meshes[0].MeshParts.Count > 0) {
                    ModelMeshPart part = buildFrom.Meshes[0].MeshParts[0];

                    foreach(VertexElement element in part.VertexBuffer.VertexDeclaration.GetVertexElements()) {
                        if(element.VertexElementUsage == VertexElementUsage.Position) {
                            // If the index count is not a multiple of 3 or no Position element
                            // exists, Triangles stays empty.
                            if(part.IndexBuffer.IndexCount % 3 == 0) {
                                Vector3[] vertexBufferData = new Vector3[part.VertexBuffer.VertexCount];
                                // Reads only the Position element, using its offset and the full
                                // stride, so other interleaved attributes are skipped.
                                part.VertexBuffer.GetData<Vector3>(element.Offset, vertexBufferData, 0, part.VertexBuffer.VertexCount, part.VertexBuffer.VertexDeclaration.VertexStride);

                                short[] indexBufferData = new short[part.IndexBuffer.IndexCount];
                                part.IndexBuffer.GetData<short>(indexBufferData);

                                Vertices = new NavmeshVertex[part.VertexBuffer.VertexCount];
                                Triangles = new NavmeshTriangle[part.IndexBuffer.IndexCount / 3];

                                for(int i = 0; i < part.VertexBuffer.VertexCount; i++) {
                                    // Positions are stored after the parent bone's transform, so
                                    // every later query compares against these transformed points.
                                    Vertices[i] = new NavmeshVertex(Vector3.Transform(vertexBufferData[i], buildFrom.Meshes[0].ParentBone.Transform));
                                }

                                // Each run of three consecutive indices forms one triangle.
                                for(int i = 0; i < part.IndexBuffer.IndexCount; i += 3) {
                                    Triangles[i / 3] = new NavmeshTriangle(Vertices[indexBufferData[i]], Vertices[indexBufferData[i + 1]], Vertices[indexBufferData[i + 2]]);
                                }

                                // Stops after the first Position element, so the arrays are built
                                // once.
                                break;
                            }
                        }
                    }
                }
            }

            // All ordered pairs are checked; a triangle paired with itself sets all three bits
            // (0b111) and matches no case.
            foreach(NavmeshTriangle a in Triangles) {
                foreach(NavmeshTriangle b in Triangles) {
                    byte same = 0;

                    for(int i = 0; i < 3; i++) {
                        for(int j = 0; j < 3; j++) {
                            if(ReferenceEquals(a.Vertices[i], b.Vertices[j])) same |= (byte)(1 << i);
                        }
                    }

                    // Bit i marks that vertex i of a is shared with b; two shared vertices mean a
                    // common edge. 0b011 is edge 0→1, 0b110 is edge 1→2 and 0b101 is edge 2→0,
                    // matching the edge numbering of Lengths and Tangents.
                    switch(same) {
                        case 0b011:
                            a.Neighbours[0] = b;
                            break;
                        case 0b110:
                            a.Neighbours[1] = b;
                            break;
                        case 0b101:
                            a.Neighbours[2] = b;
                            break;
                    }
                }
            }
        }

        public void CacheFalloff(INavmeshCachedFalloff falloff) {
            foreach(NavmeshTriangle tri in Triangles) {
                tri.CacheFalloff(falloff);
            }
        }

        public NavmeshTriangle FindNearestTriangle(Vector3 world, out Vector3 where) {
            where = Vector3.Zero;

            float minDist = 0f;
            NavmeshTriangle minTri = null;

            // Only triangles whose region contains the point are candidates. Among them the
            // smallest absolute distance to the plane wins, so above stacked floors the nearer one
            // is chosen.
            foreach(NavmeshTriangle t in Triangles) {
                if(t.Inside(world)) {
                    if(minTri == null) {
                        minDist = Math.Abs(t.Distance(world));
                        minTri = t;
                    } else {
                        float d = Math.Abs(t.Distance(world));

                        if(d < minDist) {
                            minDist = d;
                            minTri = t;
                        }
                    }
                }
            }

            // With no candidate, where stays zero and null is returned.
            if(minTri != null) {
                where = minTri.Constrain(minTri.ProjectOnto(world));
            }

            return minTri;
        }
    }
}
