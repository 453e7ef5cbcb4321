using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DorriRio.Scene.Entity;
using DorriRio.Scene.Audio;

namespace DorriRio.Scene.Entity.Marker
{
	/// <summary>
	/// Ray blocker made of world-space triangles taken from a model's meshes.
	/// </summary>
	public class RayBlocker : Entity, IRaycastable
	{
		protected string ModelFile;
		protected Matrix Transform;
		protected Model Model;
		protected List<CachedTriangle> CachedTriangles;

		/// <summary>
		/// The model is loaded again and all cached triangles are rebuilt, so Transform must be set
		/// first.
		/// </summary>
		public override void Reload()
		{
			Model = Shared.Content.Load<Model>(ModelFile);
			RebuildCache();
		}

		protected void RebuildCache()
		{
			//Convert into triangles from Model
			CachedTriangles = new List<CachedTriangle>();
			Matrix[] transforms = new Matrix[Model.Bones.Count];
			Model.CopyAbsoluteBoneTransformsTo(transforms);

			// Bone transforms are combined with the blocker placement to put vertices in world
			// space.
			for(int m = 0; m < transforms.Length; m++)
				transforms[m] *= Transform;

			foreach (ModelMesh mesh in Model.Meshes)
			{
				Matrix meshTransform = transforms[Model.Bones.IndexOf(mesh.ParentBone)];
				foreach (ModelMeshPart part in mesh.MeshParts)
				{
					foreach (VertexElement element in part.VertexBuffer.VertexDeclaration.GetVertexElements())
					{
						//If it's a position
						if (element.VertexElementUsage == VertexElementUsage.Position)
						{
							// Parts whose index count is not a multiple of three are skipped.
							if (part.IndexBuffer.IndexCount % 3 != 0)
								continue;
							Vector3[] vertices = new Vector3[part.VertexBuffer.VertexCount];
							part.VertexBuffer.GetData(element.Offset, vertices, 0, part.VertexBuffer.VertexCount, part.VertexBuffer.VertexDeclaration.VertexStride);
							// The part's own indices, at the buffer's element size, count from its vertex
							// offset in buffers that other parts may share.
							int[] indices = new int[part.PrimitiveCount * 3];
							if (part.IndexBuffer.IndexElementSize == IndexElementSize.ThirtyTwoBits)
								part.IndexBuffer.GetData(part.StartIndex * 4, indices, 0, indices.Length);
							else
							{
								ushort[] shortIndices = new ushort[indices.Length];
								part.IndexBuffer.GetData(part.StartIndex * 2, shortIndices, 0, shortIndices.Length);
								Array.Copy(shortIndices, indices, indices.Length);
							}
							
							for (int i = 0; i < indices.Length; )
							{
								Vector3[] newVertices = new Vector3[3];
								for (int j = 0; j < 3; j++)
									newVertices[j] = Vector3.Transform(vertices[indices[i++] + part.VertexOffset], meshTransform);
								CachedTriangles.Add(new CachedTriangle(newVertices));
							}
						}
					}
				}
			}
		}

		public RaycastResult Raycast(Vector3 end, Vector3 start, Vector3 normal, Vector3 difference, float length)
		{
			// Keeps the nearest hit distance along the ray.
			float bestFraction = 0;
			CachedTriangle bestTri = null;
			foreach (CachedTriangle tri in CachedTriangles)
			{
				//Calculate start border
				Vector3 start_normal = Vector3.Cross(normal, tri.Edges[1]);
				float start_dot = Vector3.Dot(tri.Edges[0], start_normal);

				//If it's one-sided, backwards, or parallel, it cannot hit us
				if (start_dot < Shared.Epsilon)
					continue;

				//Check E0
				Vector3 diff = start - tri.Vertex;
				Vector2 testValue = new Vector2();
				testValue.X = Vector3.Dot(diff, start_normal);
				if (testValue.X < 0 || testValue.X > start_dot)
					continue;

				//Check E1
				Vector3 diffCrossEdge0 = Vector3.Cross(diff, tri.Edges[0]);
				testValue.Y = Vector3.Dot(normal, diffCrossEdge0);
				if (testValue.Y < 0 || testValue.X + testValue.Y > start_dot)
					continue;

				//Determine the hit point along edge 1, but unconstrained by edge 2
				float UnconstrainedFraction = Vector3.Dot(tri.Edges[1], diffCrossEdge0) / start_dot;
				// Distance along the ray, as the comments of this method say.
				if (UnconstrainedFraction <= 0) //Behind the starting point, or on the line
					continue;
				// Past the end point: the ray stops short of it.
				if (UnconstrainedFraction > length)
					continue;

				//It hit! But it might hit another surface on the way, so test if we already found a hit that we should pop to instead.
				if (bestTri != null)
					if (UnconstrainedFraction >= bestFraction)
						continue;

				//We have a new winner! Pop all hits back to this one.
				bestTri = tri;
				bestFraction = UnconstrainedFraction;
			}

			if(bestTri != null)
			{
				// Along is divided by length to give a fraction, matching the marker results.
				RaycastResult result = new RaycastResult(null, start + normal * bestFraction, bestTri.Normal, bestFraction / length);
				result.CustomData = this;
				return result;
			}
			return null;
		}

		public override void Setup(Scene parentScene, object data)
		{
			Import.RayBlocker rayBlocker = data as Import.RayBlocker;
			ModelFile = rayBlocker.Model;
			this.Transform = rayBlocker.Location.GetMatrix();
			base.Setup(parentScene, data);
			// Reload needs ModelFile and Transform, which are set above.
			Reload();
		}

		protected class CachedTriangle
		{
			public readonly Vector3 Vertex;
			public readonly Vector3 Normal;
			public readonly Vector3[] Edges = new Vector3[2];

			public CachedTriangle(Vector3[] vertices)
			{
				Vertex = vertices[0];
				// Edges are v2 - v0 and v1 - v0; Raycast depends on this order for its face side.
				Edges[0] = vertices[2] - vertices[0];
				Edges[1] = vertices[1] - vertices[0];
				// Edges are normalised before the cross product.
				Normal = Vector3.Normalize(Vector3.Cross(Vector3.Normalize(Edges[0]), Vector3.Normalize(Edges[1])));
			}
		}
	}
}
