/*
 * Keeps a fixed pool of particle records and draws the live ones as sprites. SpawnParticle takes
 * the first free slot and sets each of its values at random between the import data's minimum and
 * maximum. UpdateParticles ages each live slot and turns it, and DrawParticles blends each start
 * and end pair by the fraction of life left, then hands the result to DrawBillboard. DrawBillboard
 * projects the point to the screen and calls SpriteBatch.Draw, so DrawParticles must run between
 * Begin and End. It also reads the active scene's CameraViewpoint, so a camera must be set first.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Particle = DorriRio.Import.Particle;

namespace DorriRio
{
    /// <summary>
    /// SpriteBatch that draws fixed-pool particles as screen-facing sprites projected from world
    /// positions.
    /// </summary>
    public class BillboardSpriteBatch : SpriteBatch
    {
        /// <summary>
        /// One reusable slot. SpawnParticle overwrites every field, so nothing carries over from
        /// the particle that used the slot before.
        /// </summary>
        public class PooledParticle
        {
            public Vector3 LocationStart = Vector3.Zero, LocationEnd = Vector3.Zero;
            public Rectangle UVs = new Rectangle();
            public Color ColorStart = Color.White, ColorEnd = Color.Transparent;
            public float ScaleStart = 1f, ScaleEnd = 1f;
            /// <summary>
            /// Life below zero marks a free slot; LifeDivisor keeps the starting life for
            /// normalising.
            /// </summary>
            public float Life = -1f, LifeDivisor = 0f;
            public float Rotation = 0f, RotationRateStart = 0f, RotationRateEnd = 0f;
        }

        public class ParticlePoolFullException : Exception
        {
            public ParticlePoolFullException() { }
            public ParticlePoolFullException(string message) : base(message) { }
            public ParticlePoolFullException(string message, Exception innerException) : base(message, innerException) { }
        }

        /// <summary>
        /// Each property takes its own sample, so the start and end colours, for example, vary
        /// independently of each other.
        /// </summary>
        private readonly Random Generator = new Random();

        public readonly Texture2D PoolAtlas;
        /// <summary>
        /// The slot objects are never replaced. A reference returned by SpawnParticle can therefore
        /// end up pointing at a different particle once the slot expires and is reused.
        /// </summary>
        public readonly PooledParticle[] Pool;

        public BillboardSpriteBatch(GraphicsDevice graphicsDevice, int poolSize, Texture2D poolAtlas)
            : base(graphicsDevice)
        {
            PoolAtlas = poolAtlas;
            Pool = new PooledParticle[poolSize];
            // A pool size of zero makes every spawn throw ParticlePoolFullException.
            for (int i = 0; i < poolSize; ++i)
                Pool[i] = new PooledParticle();
        }

        /// <summary>
        /// Offsets are randomised in local space, then moved into world space by the transform.
        /// </summary>
        public PooledParticle SpawnParticle(Particle particle, Matrix transform)
        {
            PooledParticle pp = SpawnParticle(particle);
            // Vector3.Transform applies the translation as well, so both endpoints move to the
            // transform's position.
            pp.LocationStart = Vector3.Transform(pp.LocationStart, transform);
            pp.LocationEnd = Vector3.Transform(pp.LocationEnd, transform);
            return pp;
        }

        public PooledParticle SpawnParticle(Particle particle)
        {
            PooledParticle pp = GetPoolSlot();
            // NextDouble is in [0, 1), so the Maximum bound itself is never quite reached. With a
            // minimum of 2 and a maximum of 4, values run from 2 up to just below 4.
            pp.ColorStart = Color.Lerp(particle.Color.Start.Minimum, particle.Color.Start.Maximum, (float)Generator.NextDouble());
            pp.ColorEnd = Color.Lerp(particle.Color.End.Minimum, particle.Color.End.Maximum, (float)Generator.NextDouble());
            // Scale is in pixels and is converted to world units by PixelsPerUnit.
            pp.ScaleStart = MathHelper.Lerp(particle.Scale.Start.Minimum, particle.Scale.Start.Maximum, (float)Generator.NextDouble()) / particle.PixelsPerUnit;
            pp.ScaleEnd = MathHelper.Lerp(particle.Scale.End.Minimum, particle.Scale.End.Maximum, (float)Generator.NextDouble()) / particle.PixelsPerUnit;
            pp.LocationStart = Vector3.Lerp(particle.Offset.Start.Minimum, particle.Offset.Start.Maximum, (float)Generator.NextDouble());
            pp.LocationEnd = Vector3.Lerp(particle.Offset.End.Minimum, particle.Offset.End.Maximum, (float)Generator.NextDouble());
            // Life counts seconds, since UpdateParticles subtracts elapsed seconds from it. If the
            // sampled life is negative, the slot stays free and the particle is never updated or
            // drawn.
            pp.Life = MathHelper.Lerp(particle.Life.Minimum, particle.Life.Maximum, (float)Generator.NextDouble());
            // A life of exactly zero gives 0/0 when normalised, producing NaN values.
            pp.LifeDivisor = pp.Life;
            pp.Rotation = MathHelper.Lerp(particle.InitialRotation.Minimum, particle.InitialRotation.Maximum, (float)Generator.NextDouble());
            pp.RotationRateStart = MathHelper.Lerp(particle.RotationRate.Start.Minimum, particle.RotationRate.Start.Maximum, (float)Generator.NextDouble());
            pp.RotationRateEnd = MathHelper.Lerp(particle.RotationRate.End.Minimum, particle.RotationRate.End.Maximum, (float)Generator.NextDouble());
            // A source rectangle in PoolAtlas pixels. DrawBillboard also uses its centre as the
            // sprite's rotation origin.
            pp.UVs = particle.UVs;
            return pp;
        }

        public void ClearPool()
        {
            // Only Life is reset here; the stale values in other fields are overwritten on the
            // next spawn.
            foreach (PooledParticle p in Pool)
                p.Life = -1f;
        }

        public PooledParticle GetPoolSlot()
        {
            // A linear scan, so each spawn costs up to the pool size.
            foreach (PooledParticle p in Pool)
                if (p.Life < 0f)
                    return p;
            // No slot is ever evicted; callers must catch this when every slot is live.
            throw new ParticlePoolFullException();
        }

        public void UpdateParticles(TimeSpan time)
        {
            foreach (PooledParticle p in Pool)
                if (p.Life >= 0f)
                {
                    // Life/LifeDivisor runs from 1 down to 0, so the rate moves from start to end
                    // value.
                    p.Rotation += (float)time.TotalSeconds * MathHelper.Lerp(p.RotationRateEnd, p.RotationRateStart, p.Life / p.LifeDivisor);
                    // One large step can take Life below zero, which frees the slot. For example,
                    // 0.01 minus 0.016 gives -0.006.
                    p.Life -= (float)time.TotalSeconds;
                }
        }

        public void DrawParticles(Matrix viewProjection)
        {
            // Screen factor from viewport height, field of view and near plane; divided by depth
            // in DrawBillboard.
            float sy = GraphicsDevice.Viewport.Height * (float)Math.Sin(MathHelper.ToRadians(SharedSceneData.ActiveScene.CameraViewpoint.FOV)) * SharedSceneData.ActiveScene.CameraViewpoint.Near;
            foreach (PooledParticle p in Pool)
                if (p.Life >= 0f)
                {
                    // The fraction is 0.75 when Life is 1.5 and LifeDivisor is 2, so the particle
                    // sits a quarter of the way from its start values toward its end values.
                    float lerp = p.Life / p.LifeDivisor;
                    DrawBillboard(viewProjection, PoolAtlas, 
                        Vector3.Lerp(p.LocationEnd, p.LocationStart, lerp), Color.Lerp(p.ColorEnd, p.ColorStart, lerp), 
                        MathHelper.Lerp(p.ScaleEnd, p.ScaleStart, lerp) * sy, p.Rotation, p.UVs);
                }
        }

        public void DrawBillboard(Matrix viewProjection, Texture2D texture, Vector3 location, Color color, float scale, float angle, Rectangle uvs)
        {
            // Manual perspective divide to normalised device coordinates; points outside the view
            // volume are skipped.
            Vector4 transformed = Vector4.Transform(new Vector4(location, 1f), viewProjection);
            transformed.X = transformed.X / transformed.W;
            transformed.Y = transformed.Y / transformed.W;
            float depth = transformed.Z / transformed.W;
            // NDC X of -1..1 maps to 0..Width, and Y is flipped so that +1 is the top edge. With X
            // 0.5 on an 800-pixel viewport, (400 + 800) * 0.5 gives 600. Dividing scale by W
            // shrinks far sprites, and depth becomes the layer depth.
            if (depth >= GraphicsDevice.Viewport.MinDepth && depth <= GraphicsDevice.Viewport.MaxDepth)
                if (transformed.X >= -1f && transformed.X <= 1f)
                    if (transformed.Y >= -1f && transformed.Y <= 1f)
                        Draw(texture, new Vector2(
                            (transformed.X * GraphicsDevice.Viewport.Width + GraphicsDevice.Viewport.Width) * 0.5f,
                            (transformed.Y * -GraphicsDevice.Viewport.Height + GraphicsDevice.Viewport.Height) * 0.5f), uvs, color, angle,
                        new Vector2(uvs.Width / 2f, uvs.Height / 2f), scale / transformed.W, SpriteEffects.None, depth);
        }

    }
}
