using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DorriRio.Scene
{
	/// <summary>
	/// SpriteBatch that draws world positions as screen-facing sprites, and a fixed pool of
	/// particles drawn that way from one atlas.
	/// </summary>
	public class BillboardSpriteBatch : SpriteBatch
	{
		public class PooledParticle
		{
			public Vector3 LocationStart, LocationEnd;
			public Rectangle UVs;
			public Color ColorStart, ColorEnd;
			public float ScaleStart, ScaleEnd;
			/// <summary>
			/// Life below zero marks a free slot; LifeDivisor keeps the starting life, so
			/// Life / LifeDivisor runs from 1 at birth to 0 at death.
			/// </summary>
			public float Life = -1f, LifeDivisor;
			public float Rotation, RotationRateStart, RotationRateEnd;
		}

		/// <summary>
		/// No slot is ever taken from a live particle; spawners catch this and drop the particle.
		/// </summary>
		public class ParticlePoolFullException : Exception
		{
		}

		protected readonly Random Generator = new Random();

		public readonly Texture2D PoolAtlas;
		public readonly PooledParticle[] Pool;

		public BillboardSpriteBatch(GraphicsDevice graphicsDevice, int poolSize, Texture2D poolAtlas)
			: base(graphicsDevice)
		{
			PoolAtlas = poolAtlas;
			Pool = new PooledParticle[poolSize];
			for (int i = 0; i < poolSize; i++)
				Pool[i] = new PooledParticle();
		}

		protected float Pick(Import.Particle.ParticleScaleStartEnd range)
		{
			return MathHelper.Lerp(range.Minimum, range.Maximum, (float)Generator.NextDouble());
		}

		/// <summary>
		/// Each value is picked at random within its range, and the offsets are added to the world
		/// location. Scale / PixelsPerUnit is the particle's width in world units; divided by its
		/// atlas width it becomes the world units per atlas pixel that DrawBillboard takes.
		/// </summary>
		public void SpawnParticle(Import.Particle particle, Vector3 location)
		{
			PooledParticle p = Array.Find(Pool, slot => slot.Life < 0f);
			if (p == null)
				throw new ParticlePoolFullException();

			p.ColorStart = Color.Lerp(particle.Color.Start.Minimum, particle.Color.Start.Maximum, (float)Generator.NextDouble());
			p.ColorEnd = Color.Lerp(particle.Color.End.Minimum, particle.Color.End.Maximum, (float)Generator.NextDouble());
			p.ScaleStart = Pick(particle.Scale.Start) / particle.PixelsPerUnit / particle.UVs.Width;
			p.ScaleEnd = Pick(particle.Scale.End) / particle.PixelsPerUnit / particle.UVs.Width;
			p.LocationStart = location + Vector3.Lerp(particle.Offset.Start.Minimum, particle.Offset.Start.Maximum, (float)Generator.NextDouble());
			p.LocationEnd = location + Vector3.Lerp(particle.Offset.End.Minimum, particle.Offset.End.Maximum, (float)Generator.NextDouble());
			p.Rotation = Pick(particle.InitialRotation);
			p.RotationRateStart = Pick(particle.RotationRate.Start);
			p.RotationRateEnd = Pick(particle.RotationRate.End);
			p.UVs = particle.UVs;
			p.Life = p.LifeDivisor = Pick(particle.Life);
		}

		public void UpdateParticles(TimeSpan time)
		{
			foreach (PooledParticle p in Pool)
				if (p.Life >= 0f)
				{
					p.Rotation += (float)time.TotalSeconds * MathHelper.Lerp(p.RotationRateEnd, p.RotationRateStart, p.Life / p.LifeDivisor);
					p.Life -= (float)time.TotalSeconds;
				}
		}

		/// <summary>
		/// Draws every live particle between its start and end values; call between Begin and End.
		/// </summary>
		public void DrawParticles(CameraViewpoint camera)
		{
			foreach (PooledParticle p in Pool)
				if (p.Life >= 0f)
				{
					float lerp = p.Life / p.LifeDivisor;
					DrawBillboard(camera, PoolAtlas, Vector3.Lerp(p.LocationEnd, p.LocationStart, lerp), Color.Lerp(p.ColorEnd, p.ColorStart, lerp),
						MathHelper.Lerp(p.ScaleEnd, p.ScaleStart, lerp), p.Rotation, p.UVs);
				}
		}

		/// <summary>
		/// Scale is world units per atlas pixel, brought to the screen by the camera's Scale and
		/// shrunk by the distance in front of the camera (clip W). The layer depth is the projected
		/// depth, so a depth-reading batch hides the sprite behind the scene. Billboards whose centre
		/// lies outside the view are skipped.
		/// </summary>
		public void DrawBillboard(CameraViewpoint camera, Texture2D texture, Vector3 location, Color color, float scale, float angle, Rectangle uvs)
		{
			Vector4 clip = Vector4.Transform(new Vector4(location, 1f), camera.ViewProjection);
			Vector3 device = new Vector3(clip.X, clip.Y, clip.Z) / clip.W;
			if (device.Z < 0f || device.Z > 1f || Math.Abs(device.X) > 1f || Math.Abs(device.Y) > 1f)
				return;
			Vector2 screen = new Vector2((device.X + 1f) * camera.Viewport.Width, (1f - device.Y) * camera.Viewport.Height) * 0.5f;
			Draw(texture, screen, uvs, color, angle, new Vector2(uvs.Width, uvs.Height) * 0.5f, scale * camera.Scale / clip.W, SpriteEffects.None, device.Z);
		}
	}
}
