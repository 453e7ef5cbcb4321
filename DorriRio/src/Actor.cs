/*
 * Gives scene objects a world transform, up to three directional lighting channels built from
 * nearby lights, and a flat shadow quad per enabled channel. RecalculateLighting fills
 * LightingChannels from the lights cached on the navmesh triangle the actor stands in.
 * ApplyLighting and RecalculateShadows then read those channels, so lighting has to be
 * recalculated first for the current frame. DrawShadows renders the quads that RecalculateShadows
 * placed in ShadowVertices. Setup takes the starting Transform from the imported actor data.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using ActorData = DorriRio.Import.Actor;

namespace DorriRio
{
    public abstract class Actor : Entity, IActor, IDrawable
    {

        /// <summary>
        /// Per-channel accumulator: Normal holds the luminance-weighted sum of light directions and
        /// Luminosity the total weight, both normalized once accumulation ends.
        /// </summary>
        protected struct LightingChannel
        {
            public bool Enabled;
            public Vector3 Color;
            public Vector3 Normal;
            public float Luminosity;
        }

        /// <summary>
        /// Three quads, each two triangles over four consecutive vertices, one quad per lighting
        /// channel.
        /// </summary>
        protected static short[] ShadowIndices = new short[] {
            0, 1, 2, 2, 3, 0,
            4, 5, 6, 6, 7, 4,
            8, 9, 10, 10, 11, 8
        };
        protected float ShadowRadius = 2.0f;
        protected float ShadowLength = 4.0f;
        /// <summary>
        /// Sixteen vertices are allocated, but the indices and the draw call reach only the first
        /// twelve.
        /// </summary>
        protected VertexPositionColorTexture[] ShadowVertices = new VertexPositionColorTexture[16];

        protected LightingChannel[] LightingChannels = new LightingChannel[3];

        protected Matrix Transform = Matrix.Identity;

        public Actor()
        {
            // Each group of four vertices maps onto the same square of the atlas, from 64 to 128
            // texels on both axes, divided by the atlas width to get texture coordinates.
            for (int i = 0; i < 4; ++i)
            {
                ShadowVertices[i * 4 + 1].TextureCoordinate.X =
                    128.0f / SharedSceneData.SpriteBatch.PoolAtlas.Width;
                ShadowVertices[i * 4 + 1].TextureCoordinate.Y =
                    128.0f / SharedSceneData.SpriteBatch.PoolAtlas.Width;
                ShadowVertices[i * 4 + 2].TextureCoordinate.X =
                    128.0f / SharedSceneData.SpriteBatch.PoolAtlas.Width;
                ShadowVertices[i * 4 + 2].TextureCoordinate.Y =
                    64.0f / SharedSceneData.SpriteBatch.PoolAtlas.Width;
                ShadowVertices[i * 4 + 3].TextureCoordinate.X =
                    64.0f / SharedSceneData.SpriteBatch.PoolAtlas.Width;
                ShadowVertices[i * 4 + 3].TextureCoordinate.Y =
                    64.0f / SharedSceneData.SpriteBatch.PoolAtlas.Width;
                ShadowVertices[i * 4].TextureCoordinate.X =
                    64.0f / SharedSceneData.SpriteBatch.PoolAtlas.Width;
                ShadowVertices[i * 4].TextureCoordinate.Y =
                    128.0f / SharedSceneData.SpriteBatch.PoolAtlas.Width;
            }
        }

        public void RecalculateShadows(NavmeshTriangle InsideTriangle)
        {
            if (InsideTriangle == null)
                for (int i = 0; i < 16; ++i)
                    ShadowVertices[i].Position = Vector3.Zero;
            else
            {
                // The base point is the actor's position dropped onto the triangle and raised
                // 0.015 along its normal, so the shadow sits just above the ground rather than in
                // the same plane.
                Vector3 Shadowed = InsideTriangle.ProjectOnto(Transform.Translation) +
                    InsideTriangle.Normal * 0.015f;
                for (int i = 0; i < 3; ++i)
                {
                    int b = i * 4;
                    if (LightingChannels[i].Enabled)
                    {
                        // ShadowTarget is the offset, within the triangle's plane, from the base
                        // point to the projection of a point ShadowLength back along the light
                        // direction.
                        Vector3 ShadowTarget = InsideTriangle.ProjectOnto(
                            Transform.Translation - LightingChannels[i].Normal * ShadowLength) - Shadowed;
                        // With the defaults and a unit triangle normal, iPerp ends up 1 unit long
                        // after halving and jPerp 2 units, so each quad is 4 units wide and runs
                        // from 1 unit along ShadowTarget to the full ShadowTarget on the opposite
                        // side.
                        Vector3 iPerp = Vector3.Normalize(ShadowTarget) * ShadowRadius;
                        Vector3 jPerp = Vector3.Cross(InsideTriangle.Normal, iPerp);
                        iPerp *= 0.5f;
                        ShadowVertices[b].Position = Shadowed + (-jPerp + iPerp);
                        ShadowVertices[b + 1].Position = Shadowed + (-jPerp - ShadowTarget);
                        ShadowVertices[b + 2].Position = Shadowed + (jPerp - ShadowTarget);
                        ShadowVertices[b + 3].Position = Shadowed + (jPerp + iPerp);
                        // The shadow is tinted at 0.625 of the channel's averaged light color.
                        ShadowVertices[b].Color = new Color(
                            LightingChannels[i].Color * 0.625f);
                        ShadowVertices[b + 1].Color = ShadowVertices[b].Color;
                        ShadowVertices[b + 2].Color = ShadowVertices[b].Color;
                        ShadowVertices[b + 3].Color = ShadowVertices[b].Color;
                    }
                    else
                        for (int j = 0; j < 4; ++j)
                            ShadowVertices[b + j].Position = Transform.Translation;
                }
            }
        }

        public void DrawShadows()
        {
            SharedSceneData.ShadowEffect.CurrentTechnique.Passes[0].Apply();
            SharedSceneData.GraphicsDevice.BlendState = SharedSceneData.ShadowBlend;
            // The depth buffer is tested but not written, so the shadow is hidden by geometry in
            // front of it while overlapping quads don't block each other.
            SharedSceneData.GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
            SharedSceneData.GraphicsDevice.DrawUserIndexedPrimitives(
                PrimitiveType.TriangleList, ShadowVertices, 0, 16, ShadowIndices, 0, 6);
            // Both states are reset afterwards because the device is shared and later draws expect
            // opaque blending and normal depth.
            SharedSceneData.GraphicsDevice.BlendState = BlendState.Opaque;
            SharedSceneData.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
        }

        public void RecalculateLighting(NavmeshTriangle InsideTriangle)
        {
            if (InsideTriangle == null)
                for (int i = 0; i < 3; ++i)
                    LightingChannels[i].Enabled = false;
            else
            {
                // Set all lights disabled to prepare for lighting accumulation
                for (int i = 0; i < 3; ++i)
                {
                    LightingChannels[i].Enabled = false;
                }
                // Start lighting accumulation
                foreach (INavmeshCachedFalloff falloff in InsideTriangle.CachedFalloffs)
                    if (falloff is Light)
                    {
                        Light light = falloff as Light;
                        float whollyLuminance = falloff.GetFalloff().GetFalloff(Transform.Translation);
                        float luminance = whollyLuminance * light.Luminosity;
                        if (luminance > 0.0f)
                        {
                            if (LightingChannels[light.Channel].Enabled)
                            {
                                // Color is weighted by falloff times luminance. For example, light
                                // A with falloff 1 and luminosity 2 gives luminance 2 and color
                                // 2·A, and light B with falloff 0.5 and luminosity 1 gives
                                // luminance 0.5 and color 0.25·B. After dividing by the total of
                                // 2.5, the channel color is 0.8·A + 0.1·B.
                                LightingChannels[light.Channel].Color += light.Color * whollyLuminance * luminance;
                                LightingChannels[light.Channel].Normal += falloff.GetFalloff().GetNormal(
                                    Transform.Translation) * luminance;
                                LightingChannels[light.Channel].Luminosity += luminance;
                            }
                            else
                            {
                                LightingChannels[light.Channel].Color = light.Color * whollyLuminance * luminance;
                                LightingChannels[light.Channel].Normal = falloff.GetFalloff().GetNormal(
                                    Transform.Translation) * luminance;
                                LightingChannels[light.Channel].Luminosity = luminance;
                                LightingChannels[light.Channel].Enabled = true;
                            }
                        }
                    }
                // Normalize colors and normals
                for (int i = 0; i < 3; ++i)
                {
                    if (LightingChannels[i].Enabled)
                    {
                        LightingChannels[i].Color = LightingChannels[i].Color / LightingChannels[i].Luminosity;
                        LightingChannels[i].Normal = Vector3.Normalize(LightingChannels[i].Normal);
                    }
                }
            }
        }

        public void ApplyLighting(Model Model)
        {
            // Every effect on the model is cast to BasicEffect by the foreach, and any other
            // effect type throws InvalidCastException.
            foreach (ModelMesh mesh in Model.Meshes)
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.PreferPerPixelLighting = true;
                    effect.DiffuseColor = new Vector3(1f);
                    effect.AmbientLightColor = ParentScene.AmbientLight;
                    effect.LightingEnabled = true;
                    // Each channel drives the matching directional light, using its averaged color
                    // for both diffuse and specular and its normalized accumulated direction.
                    effect.DirectionalLight0.Enabled = LightingChannels[0].Enabled;
                    if (LightingChannels[0].Enabled)
                    {
                        effect.DirectionalLight0.DiffuseColor = LightingChannels[0].Color;
                        effect.DirectionalLight0.SpecularColor = LightingChannels[0].Color;
                        effect.DirectionalLight0.Direction = LightingChannels[0].Normal;
                    }
                    effect.DirectionalLight1.Enabled = LightingChannels[1].Enabled;
                    if (LightingChannels[1].Enabled)
                    {
                        effect.DirectionalLight1.DiffuseColor = LightingChannels[1].Color;
                        effect.DirectionalLight1.SpecularColor = LightingChannels[1].Color;
                        effect.DirectionalLight1.Direction = LightingChannels[1].Normal;
                    }
                    effect.DirectionalLight2.Enabled = LightingChannels[2].Enabled;
                    if (LightingChannels[2].Enabled)
                    {
                        effect.DirectionalLight2.DiffuseColor = LightingChannels[2].Color;
                        effect.DirectionalLight2.SpecularColor = LightingChannels[2].Color;
                        effect.DirectionalLight2.Direction = LightingChannels[2].Normal;
                    }
                }
        }

        public override void Setup(Scene parentScene, object data)
        {
            // Data of any other type gives null from the as cast, and reading Location then
            // throws.
            ActorData actorData = data as ActorData;
            Transform = actorData.Location.GetMatrix();
            base.Setup(parentScene, data);
        }

        public virtual void Draw() { }

    }
}
