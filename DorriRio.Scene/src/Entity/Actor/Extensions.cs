/*
 * Tests whether a screen point falls on a model and how near it lies. Bone transforms are combined
 * with the world and view-projection matrices, and each triangle of each mesh part is projected
 * and divided by W. The point is then checked against each triangle with barycentric weights. A
 * hit counts only when its depth lies in 0..1 and below the depth passed in, so sharing one depth
 * variable across several models keeps the nearest hit and returns true only for models that
 * improved it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DorriRio.Scene.Entity.Actor
{
	public static class Extensions
	{
		/// <summary>
		/// mouse has to be in the same -1..1 device coordinates as the projected vertices, and
		/// depth should start at 1 or more for a first hit to register.
		/// </summary>
		public static bool Picked(this Model model, Matrix viewProjection, Vector2 mouse, Matrix transformation, ref float depth)
		{
			bool Result = false;
			Matrix[] absoluteTransformations = new Matrix[model.Bones.Count];
			model.CopyAbsoluteBoneTransformsTo(absoluteTransformations);
			for (int i = 0; i < absoluteTransformations.Length; i++)
				absoluteTransformations[i] = absoluteTransformations[i] * transformation * viewProjection;

			foreach (ModelMesh me in model.Meshes)
			{
				Matrix MeshTransformation = absoluteTransformations[model.Bones.IndexOf(me.ParentBone)];
				foreach (ModelMeshPart mp in me.MeshParts)
					foreach (VertexElement position in mp.VertexBuffer.VertexDeclaration.GetVertexElements())
						if (position.VertexElementUsage == VertexElementUsage.Position)
							if (mp.IndexBuffer.IndexCount % 3 == 0)
							{
								Vector3[] Vectors = new Vector3[mp.VertexBuffer.VertexCount];
								mp.VertexBuffer.GetData(position.Offset, Vectors, 0, mp.VertexBuffer.VertexCount, mp.VertexBuffer.VertexDeclaration.VertexStride);
								// The part's own indices, which count from its vertex offset, in
								// buffers that other parts may share.
								ushort[] Indices = new ushort[mp.PrimitiveCount * 3];
								mp.IndexBuffer.GetData(mp.StartIndex * 2, Indices, 0, Indices.Length);

								for (int i = 0; i < Indices.Length; )
								{
									Vector4[] screenTriangle = new Vector4[3];
									Vector2[] screenTriangle2D = new Vector2[3];

									for (int j = 0; j < 3; j++)
									{
										screenTriangle[j] = Vector4.Transform(new Vector4(Vectors[Indices[i++] + mp.VertexOffset], 1), MeshTransformation);
										screenTriangle2D[j] = new Vector2(screenTriangle[j].X, screenTriangle[j].Y) / screenTriangle[j].W;
									}

									Vector2 v2 = screenTriangle2D[2] - screenTriangle2D[0];
									Vector2 v1 = screenTriangle2D[1] - screenTriangle2D[0];
									Vector2 v0 = mouse - screenTriangle2D[0];

									float dot00 = Vector2.Dot(v2, v2);
									float dot01 = Vector2.Dot(v2, v1);
									float dot02 = Vector2.Dot(v2, v0);
									float dot11 = Vector2.Dot(v1, v1);
									float dot12 = Vector2.Dot(v1, v0);

									float denominator = (dot00 * dot11 - dot01 * dot01);

									// X weights the edge to vertex 2 and Y the edge to vertex 1;
									// for the triangle (0,0), (1,0), (0,1) and mouse (0.25,0.25),
									// both are 0.25 with sum 0.5, so the point is inside.
									Vector2 lengths = new Vector2((dot11 * dot02 - dot01 * dot12) / denominator, (dot00 * dot12 - dot01 * dot02) / denominator);

									if (lengths.X < 0) continue;
									if (lengths.Y < 0) continue;
									if (lengths.X + lengths.Y >= 1) continue;

									// Clip-space Z and W are interpolated with the same weights
									// and then divided.
									float FoundDepth = (screenTriangle[0].Z + (screenTriangle[2].Z - screenTriangle[0].Z) * lengths.X + (screenTriangle[1].Z - screenTriangle[0].Z) * lengths.Y)
										/ (screenTriangle[0].W + (screenTriangle[2].W - screenTriangle[0].W) * lengths.X + (screenTriangle[1].W - screenTriangle[0].W) * lengths.Y);

									if (FoundDepth < 0) continue;
									if (FoundDepth > 1) continue;

									if (FoundDepth < depth)
									{
										depth = FoundDepth;
										Result = true;
									}
								}
							}
			}

			return Result;
		}
	}
}
