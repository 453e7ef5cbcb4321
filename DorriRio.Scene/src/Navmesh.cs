/*
 * Navigation mesh built from the first part of a model's first mesh. Vertices are shared objects,
 * each triangle precomputes its normal, edge lengths, edge directions and in-plane edge tangents,
 * and the constructor links triangles that share an edge. Queries find the triangle under a point,
 * clamp points onto a triangle, and walk a movement step across neighbours to see whether it stays
 * on the mesh. Triangles also list the falloff volumes that reach them, which Navmesh adds to or
 * removes from every triangle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DorriRio.Scene.Entity.Marker;
using System;
using System.Collections.Generic;

namespace DorriRio.Scene
{
	public class NavmeshVertex
	{
		public Vector3 Location;
		public List<NavmeshTriangle> Triangles = new List<NavmeshTriangle>();

		public NavmeshVertex(Vector3 location)
		{
			Location = location;
		}
	}

	public class NavmeshTriangle
	{
		public readonly Navmesh ParentNavmesh;
		public readonly NavmeshVertex[] Vertices = new NavmeshVertex[3];
		public readonly Vector3 Normal;
		/// <summary>
		/// Index i of these arrays describes the edge from Vertices[i] to Vertices[(i + 1) % 3]:
		/// its length, unit direction, tangent and the triangle across it.
		/// </summary>
		public readonly float[] Lengths = new float[3];
		public readonly Vector3[] Normals = new Vector3[3];
		public readonly Vector3[] Tangents = new Vector3[3];
		public readonly NavmeshTriangle[] Neighbours = new NavmeshTriangle[3];
		public Vector3 Center = Vector3.Zero;
		public List<INavmeshCachedFalloff> CachedFalloffs { get; private set; }

		public NavmeshTriangle(Navmesh parentNavmesh, NavmeshVertex a, NavmeshVertex b, NavmeshVertex c)
		{
			if (a == b || a == c || b == c)
				throw new InvalidOperationException("Attempted to make a NavmeshTriangle with two identical vertices.");

			ParentNavmesh = parentNavmesh;
			Vertices[0] = a;
			Vertices[1] = b;
			Vertices[2] = c;
			CachedFalloffs = new List<INavmeshCachedFalloff>();

			// Normal is cross(c - a, b - a): for a (0,0,0), b (1,0,0), c (0,1,0) it is (0,0,-1),
			// and the tangents then point into the triangle, (0,1,0) across edge 0; reversing the
			// winding flips both, so they still point inward.
			Normal = Shared.SafeNormalize(Vector3.Cross(Shared.SafeNormalize(c.Location - a.Location), Shared.SafeNormalize(b.Location - a.Location)));

			for (int i = 0; i < 3; i++)
			{
				Vertices[i].Triangles.Add(this);
				Lengths[i] = (Vertices[i].Location - Vertices[(i + 1) % 3].Location).Length();
				Normals[i] = Shared.SafeNormalize(Vertices[(i + 1) % 3].Location - Vertices[i].Location);
				Tangents[i] = Shared.SafeNormalize(Vector3.Cross(Normals[i], Normal));
				Center += Vertices[i].Location;
			}

			Center /= 3;
		}

		/// <summary>
		/// Moves the point along Normal onto the triangle's plane; the result may lie outside the
		/// triangle.
		/// </summary>
		public Vector3 ProjectOnto(Vector3 world)
		{
			return world - Normal * Vector3.Dot(Normal, world - Vertices[0].Location);
		}

		/// <summary>
		/// Expects a point already in the plane. Edge i's flag is set when the point is on or past
		/// that edge. Two flags give the vertex both edges share, one clamps the point's position
		/// along that edge to 0..1, none returns it unchanged, and three give the centroid. With
		/// the triangle above, (0.5,-1,0) flags only edge 0 and becomes (0.5,0,0).
		/// </summary>
		public Vector3 Constrain(Vector3 world)
		{
			byte constraint = 0;
			if (Vector3.Dot(world - Vertices[0].Location, Tangents[0]) <= 0)
				constraint |= 1;
			if (Vector3.Dot(world - Vertices[1].Location, Tangents[1]) <= 0)
				constraint |= 2;
			if (Vector3.Dot(world - Vertices[2].Location, Tangents[2]) <= 0)
				constraint |= 4;

			switch (constraint)
			{
				case 3:
					return Vertices[1].Location;
				case 6:
					return Vertices[2].Location;
				case 5:
					return Vertices[0].Location;
				case 1:
					return Vector3.Lerp(Vertices[0].Location, Vertices[1].Location, MathHelper.Clamp(Vector3.Dot(world - Vertices[0].Location, Normals[0]) / Lengths[0], 0, 1));
				case 2:
					return Vector3.Lerp(Vertices[1].Location, Vertices[2].Location, MathHelper.Clamp(Vector3.Dot(world - Vertices[1].Location, Normals[1]) / Lengths[1], 0, 1));
				case 4:
					return Vector3.Lerp(Vertices[2].Location, Vertices[0].Location, MathHelper.Clamp(Vector3.Dot(world - Vertices[2].Location, Normals[2]) / Lengths[2], 0, 1));
				case 0:
					return world;
				default:
					return (Vertices[0].Location + Vertices[1].Location + Vertices[2].Location) / 3;
			}
		}

		/// <summary>
		/// Returns -1 when World is strictly inside, otherwise an edge the step from PreviousWorld
		/// crossed. Parallax is where the step meets that edge's line: 1 unit inside before and 3
		/// outside now gives 0.25. A crossing between the edge's ends returns at once; otherwise
		/// the first flagged edge is kept unless a later one overshoots its far end by less.
		/// StickyPoint is the crossing, and SlidingPoint is World projected onto the edge's line.
		/// </summary>
		public int Escaped(Vector3 World, Vector3 PreviousWorld, out Vector3 SlidingPoint, out Vector3 StickyPoint)
		{
			int WorstEdge = -1;
			float WorstEdgeValue = 0;

			SlidingPoint = World;
			StickyPoint = World;

			for (int i = 0; i < 3; i++)
			{
				Vector3 NewProjectionVector = World - Vertices[i].Location;
				if (Vector3.Dot(NewProjectionVector, Tangents[i]) <= 0)
				{
					Vector3 OldProjectionVector = PreviousWorld - Vertices[i].Location;
					float dNewProjectionVector = Vector3.Dot(NewProjectionVector, -Tangents[i]);
					float dOldProjectionVector = Vector3.Dot(OldProjectionVector, Tangents[i]);
					float Parallax = dOldProjectionVector / (dNewProjectionVector + dOldProjectionVector);
					Vector3 EscapedTo = Vector3.Lerp(PreviousWorld, World, Parallax);
					float EscapedCut = Vector3.Dot(EscapedTo - Vertices[i].Location, Normals[i]);
					if (EscapedCut >= 0)
					{
						if (EscapedCut <= Lengths[i])
						{
							StickyPoint = EscapedTo;
							SlidingPoint = Vertices[i].Location + Normals[i] * Vector3.Dot(World - Vertices[i].Location, Normals[i]);
							return i;
						}
						if (WorstEdge == -1)
						{
							WorstEdge = i;
							WorstEdgeValue = EscapedCut - Lengths[i];
							StickyPoint = EscapedTo;
							SlidingPoint = Vertices[i].Location + Normals[i] * Vector3.Dot(World - Vertices[i].Location, Normals[i]);
						}
						else
							if (EscapedCut - Lengths[i] < WorstEdgeValue)
							{
								WorstEdge = i;
								WorstEdgeValue = EscapedCut - Lengths[i];
								StickyPoint = EscapedTo;
								SlidingPoint = Vertices[i].Location + Normals[i] * Vector3.Dot(World - Vertices[i].Location, Normals[i]);
							}
					}
					else
					{
						if (WorstEdge == -1)
						{
							WorstEdge = i;
							WorstEdgeValue = -EscapedCut;
							StickyPoint = EscapedTo;
							SlidingPoint = Vertices[i].Location + Normals[i] * Vector3.Dot(World - Vertices[i].Location, Normals[i]);
						}
					}
				}
			}

			return WorstEdge;
		}

		/// <summary>
		/// Walks from this triangle toward End: each crossed edge leads to its neighbour, and the
		/// walk goes on from the crossing point. It fails at an edge with no neighbour, on
		/// revisiting a triangle, or when it ends on a triangle other than the one
		/// FindNearestTriangle picks for End; HitBorder, HitSide and CollisionPoint tell where it
		/// stopped.
		/// </summary>
		public bool Raycast(Vector3 End, Vector3 Start, out NavmeshTriangle HitBorder, out int HitSide, out Vector3 CollisionPoint)
		{
			HitBorder = this;
			Vector3 Dummy;
			List<NavmeshTriangle> troubleMakers = new List<NavmeshTriangle>();
			troubleMakers.Add(this);

			HitSide = Escaped(End, Start, out Dummy, out CollisionPoint);
			while (HitSide != -1)
			{
				if (HitBorder.Neighbours[HitSide] == null)
					return false;
				else
					HitBorder = HitBorder.Neighbours[HitSide];

				if (troubleMakers.Contains(HitBorder))
					return false;
				else
					troubleMakers.Add(HitBorder);

				HitSide = HitBorder.Escaped(End, CollisionPoint, out Dummy, out CollisionPoint);
			}

			if (HitBorder != ParentNavmesh.FindNearestTriangle(End, out Dummy))
				return false;

			return true;
		}

		/// <summary>
		/// Ignores height above the plane, so it tests an infinite prism; points exactly on an edge
		/// pass here but are flagged in Constrain and Escaped.
		/// </summary>
		public bool Inside(Vector3 World)
		{
			for (int i = 0; i < 3; i++)
				if (Vector3.Dot(World - Vertices[i].Location, Tangents[i]) < 0)
					return false;
			return true;
		}

		public float Distance(Vector3 World)
		{
			return Vector3.Dot(World - Vertices[0].Location, Normal);
		}

		/// <summary>
		/// Tests one point: the falloff's centre projected onto the plane and clamped into the
		/// triangle.
		/// </summary>
		public void CacheFalloff(INavmeshCachedFalloff falloff)
		{
			Vector3 worldMarkerCenter = falloff.Falloff.Center;
			Vector3 projectedMarkerCenter = ProjectOnto(worldMarkerCenter);
			Vector3 nearestPoint = Constrain(projectedMarkerCenter);
			bool inside = falloff.Falloff.GetInside(nearestPoint);
			if (inside)
				CachedFalloffs.Add(falloff);
		}

		public override string ToString()
		{
			return "NavmeshTriangle{" + Vertices[0].Location + ", " + Vertices[1].Location + ", " + Vertices[2].Location + "}";
		}
	}

	public class Navmesh
	{
		private readonly NavmeshTriangle[] Triangles;
		private readonly NavmeshVertex[] Vertices;
		public readonly Model Model;

		/// <summary>
		/// Adds the falloff once per call, so caching it twice lists it twice on a triangle, and
		/// each UncacheFalloff call removes one copy.
		/// </summary>
		public void CacheFalloff(INavmeshCachedFalloff falloff)
		{
			foreach (NavmeshTriangle triangle in Triangles)
				triangle.CacheFalloff(falloff);
		}

		public void UncacheFalloff(INavmeshCachedFalloff falloff)
		{
			foreach (NavmeshTriangle triangle in Triangles)
				triangle.CachedFalloffs.Remove(falloff);
		}

		/// <summary>
		/// Among triangles whose prism holds the point, picks the one nearest its plane, keeping
		/// the first on ties; where is the point clamped onto it, or Vector3.Zero with a null
		/// result.
		/// </summary>
		public NavmeshTriangle FindNearestTriangle(Vector3 world, out Vector3 where)
		{
			NavmeshTriangle Result = null;

			where = Vector3.Zero;
			float distanceToResult = 0;

			foreach (NavmeshTriangle checkMe in Triangles)
				if (checkMe.Inside(world))
				{
					if (Result == null)
					{
						distanceToResult = Math.Abs(checkMe.Distance(world));
						Result = checkMe;
						continue;
					}
					else
					{
						float tempResult = Math.Abs(checkMe.Distance(world));
						if (tempResult < distanceToResult)
						{
							distanceToResult = tempResult;
							Result = checkMe;
						}
					}
				}

			if (Result != null)
				where = Result.Constrain(Result.ProjectOnto(world));

			return Result;
		}

		public Navmesh()
		{
			Vertices = new NavmeshVertex[0];
			Triangles = new NavmeshTriangle[0];
		}

		/// <summary>
		/// Uses the first Position element of the first part; without one, or with an index count
		/// that is not a multiple of 3, the mesh stays empty from this(). A repeated vertex index
		/// in a triangle throws.
		/// </summary>
		public Navmesh(Model buildFrom) : this()
		{
			Model = buildFrom;
			if (buildFrom.Meshes.Count > 0 && buildFrom.Meshes[0].MeshParts.Count > 0)
			{
				ModelMeshPart modelMeshPart = buildFrom.Meshes[0].MeshParts[0];

				VertexElement position;

				VertexElement[] elements = modelMeshPart.VertexBuffer.VertexDeclaration.GetVertexElements();
				for (int i = 0; i < elements.Length; i++)
					if ((position = elements[i]).VertexElementUsage == VertexElementUsage.Position)
						if (modelMeshPart.IndexBuffer.IndexCount % 3 == 0)
						{
							Vector3[] vectors = new Vector3[modelMeshPart.VertexBuffer.VertexCount];
							modelMeshPart.VertexBuffer.GetData(position.Offset, vectors, 0, modelMeshPart.VertexBuffer.VertexCount, modelMeshPart.VertexBuffer.VertexDeclaration.VertexStride);
							// Indices are read as 16-bit, so the index buffer must use 16-bit
							// indices; only the part's own, which count from its vertex offset in
							// buffers that other parts may share.
							short[] indices = new short[modelMeshPart.PrimitiveCount * 3];
							modelMeshPart.IndexBuffer.GetData(modelMeshPart.StartIndex * 2, indices, 0, indices.Length);

							Vertices = new NavmeshVertex[modelMeshPart.VertexBuffer.VertexCount];
							Triangles = new NavmeshTriangle[modelMeshPart.PrimitiveCount];

							for (int j = 0; j < modelMeshPart.VertexBuffer.VertexCount; j++)
								Vertices[j] = new NavmeshVertex(Vector3.Transform(vectors[j], buildFrom.Meshes[0].ParentBone.Transform));
							for (int j = 0; j < indices.Length; j += 3)
								Triangles[j / 3] = new NavmeshTriangle(this, Vertices[indices[j] + modelMeshPart.VertexOffset], Vertices[indices[j + 1] + modelMeshPart.VertexOffset], Vertices[indices[j + 2] + modelMeshPart.VertexOffset]);
							break;
						}
			}

			// Compares every pair, so linking is quadratic in triangle count; only triangles built
			// on the same vertex objects, meaning the same indices, count as sharing an edge.
			foreach (NavmeshTriangle a in Triangles)
				foreach (NavmeshTriangle b in Triangles)
				{
					int equalVertices = 0;
					for (int i = 0; i < 3; i++)
						for (int j = 0; j < 3; j++)
							if (a.Vertices[i] == b.Vertices[j])
								equalVertices |= (1 << i);

					// Each bit marks a vertex of a that b shares: 3 means edge 0, 6 edge 1 and 5
					// edge 2, matching the per-edge arrays so Escaped's result indexes Neighbours.
					// A full match (7), such as a with itself, is ignored, and a later triangle on
					// the same edge overwrites an earlier one.
					switch (equalVertices)
					{
						case 3:
							a.Neighbours[0] = b;
							break;
						case 6:
							a.Neighbours[1] = b;
							break;
						case 5:
							a.Neighbours[2] = b;
							break;
						default:
							break;
					}
				}
		}
	}
}
