/*
 * Gives an actor up to three directional lighting channels gathered from Light markers, and one
 * flat shadow quad per channel laid on the navmesh triangle beneath it. RecalculateLighting fills
 * LightingChannels and RecalculateShadows reads them, so lighting must be recalculated first for
 * the quads to match the current lights. ApplyLighting copies the channels into each BasicEffect
 * of a model, and DrawShadows submits the quads. Setup takes the starting Transform from the
 * import data before the base entity setup runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DorriRio.Scene.Entity.Actor
{
    public abstract class Actor : Entity, IActor
    {
        protected float ShadowRadius = 2.0f;
        protected float ShadowLength = 4.0f;
        protected VertexPositionColorTexture[] ShadowVertices = new VertexPositionColorTexture[16];
        /// <summary>
        /// Two triangles per quad, 0-1-2 and 2-3-0, repeated with an offset of 4 for each of the
        /// three channels, giving the 6 primitives DrawShadows asks for.
        /// </summary>
        protected static short[] ShadowIndices = new short[]
        {
            0, 1, 2, 2, 3, 0,
            4, 5, 6, 6, 7, 4,
            8, 9, 10, 10, 11, 8
        };

        protected struct LightingChannel
        {
            public bool Enabled;
            public Vector3 Color;
            public Vector3 Normal;
            public float Luminosity;
        }
        /// <summary>
        /// One slot per light channel; a Light's Channel value indexes this array directly, so it
        /// must be 0, 1 or 2.
        /// </summary>
        protected LightingChannel[] LightingChannels = new LightingChannel[3];

        public Matrix Transform = Matrix.Identity;

        public Actor()
        {
            // Sets the fixed corner UVs for each quad: vertex 0 at (0,1), 1 at (1,1), 2 at (1,0)
            // and 3 at (0,0); RecalculateShadows only ever rewrites positions and colours.
            for (int i = 0; i < 4; i++)
            {
                ShadowVertices[i * 4 + 1].TextureCoordinate.X = 1.0f;
                ShadowVertices[i * 4 + 1].TextureCoordinate.Y = 1.0f;
                ShadowVertices[i * 4 + 2].TextureCoordinate.X = 1.0f;
                ShadowVertices[i * 4 + 2].TextureCoordinate.Y = 0.0f;
                ShadowVertices[i * 4 + 3].TextureCoordinate.X = 0.0f;
                ShadowVertices[i * 4 + 3].TextureCoordinate.Y = 0.0f;
                ShadowVertices[i * 4].TextureCoordinate.X = 0.0f;
                ShadowVertices[i * 4].TextureCoordinate.Y = 1.0f;
            }
        }

        public void RecalculateShadows(NavmeshTriangle InsideTriangle)
        {
            if (InsideTriangle == null)
            {
                // With no triangle there is no surface to lay shadows on, so every vertex
                // collapses to the origin and the triangles have no area.
                for (int i = 0; i < 16; i++)
                {
                    ShadowVertices[i].Position = Vector3.Zero;
                }
                return;
            }

            var point = InsideTriangle.ProjectOnto(this.Transform.Translation);
            // Lifting the quad 0.05 along the surface normal keeps it just above the triangle it
            // lies on.
            var offset = point + InsideTriangle.Normal * 0.05f;

            for (int i = 0; i < 3; i++)
            {
                var shadow = i * 4;
                if (LightingChannels[i].Enabled)
                {
                    // vector runs from the actor's ground point to the projection of a point
                    // ShadowLength back along the channel's normal. Vertices 0 and 3 sit half a
                    // radius along vector and vertices 1 and 2 at -vector, each pair spread by
                    // perpendicular, so the quad is up to 2 * ShadowRadius wide.
                    var vector = InsideTriangle.ProjectOnto(this.Transform.Translation - LightingChannels[i].Normal * ShadowLength) - point;
                    var facing = Shared.SafeNormalize(vector) * ShadowRadius;
                    var perpendicular = Vector3.Cross(InsideTriangle.Normal, facing);
                    facing *= 0.5f;

                    ShadowVertices[shadow + 0].Position = offset + (-perpendicular + facing);
                    ShadowVertices[shadow + 1].Position = offset + (-perpendicular - vector);
                    ShadowVertices[shadow + 2].Position = offset + (perpendicular - vector);
                    ShadowVertices[shadow + 3].Position = offset + (perpendicular + facing);

                    ShadowVertices[shadow + 0].Color = new Color(LightingChannels[i].Color * 0.625f);
                    ShadowVertices[shadow + 1].Color = ShadowVertices[shadow + 0].Color;
                    ShadowVertices[shadow + 2].Color = ShadowVertices[shadow + 0].Color;
                    ShadowVertices[shadow + 3].Color = ShadowVertices[shadow + 0].Color;
                }
                else
                {
                    // A channel that is off collapses its quad onto the actor's position, leaving
                    // zero area.
                    for (int v = 0; v < 4; v++)
                        ShadowVertices[shadow + v].Position = this.Transform.Translation;
                }
            }
        }

        public virtual void DrawShadows()
        {
            Shared.Device.DrawUserIndexedPrimitives<VertexPositionColorTexture>(PrimitiveType.TriangleList, ShadowVertices, 0, 16, ShadowIndices, 0, 6);
        }

        public void RecalculateLighting(NavmeshTriangle InsideTriangle)
        {
            // Channels start disabled on each call, and a channel is enabled only by the first
            // light on it with positive luminosity, so its sums never mix with the previous call's
            // values.
            for (int i = 0; i < 3; i++)
                LightingChannels[i].Enabled = false;

            DorriRio.Scene.Entity.Marker.Light light;
            float falloff;
            float luminosity;

            // Without a triangle, every Light entity in the scene is scanned; with one, only the
            // lights in the triangle's CachedFalloffs are considered.
            if (InsideTriangle == null)
            {
                foreach (var entity in ParentScene.Entities)
                    if (entity is DorriRio.Scene.Entity.Marker.Light)
                    {
                        light = entity as DorriRio.Scene.Entity.Marker.Light;
                        falloff = light.GetFalloff().GetFalloff(Transform.Translation);
                        // luminosity is the light's Luminosity scaled by its falloff at the actor;
                        // lights with zero or negative luminosity here contribute nothing.
                        luminosity = falloff * light.Luminosity;

                        if (luminosity > 0)
                        {
                            if (LightingChannels[light.Channel].Enabled)
                            {
                                // Colour is weighted by falloff * luminosity and the normal by
                                // luminosity, while Luminosity keeps the plain sum that later
                                // divides the colour.
                                LightingChannels[light.Channel].Color += light.Color * falloff * luminosity;
                                LightingChannels[light.Channel].Normal += light.GetFalloff().GetNormal(Transform.Translation) * luminosity;
                                LightingChannels[light.Channel].Luminosity += luminosity;
                            }
                            else
                            {
                                LightingChannels[light.Channel].Color = light.Color * falloff * luminosity;
                                LightingChannels[light.Channel].Normal = light.GetFalloff().GetNormal(Transform.Translation) * luminosity;
                                LightingChannels[light.Channel].Luminosity = luminosity;
                                LightingChannels[light.Channel].Enabled = true;
                            }
                        }
                    }
            }
            else
            {
                foreach (var cached in InsideTriangle.CachedFalloffs)
                    if (cached is DorriRio.Scene.Entity.Marker.Light)
                    {
                        light = cached as DorriRio.Scene.Entity.Marker.Light;
                        falloff = cached.Falloff.GetFalloff(Transform.Translation);
                        luminosity = falloff * light.Luminosity;

                        if (luminosity > 0)
                        {
                            if (LightingChannels[light.Channel].Enabled)
                            {
                                LightingChannels[light.Channel].Color += light.Color * falloff * luminosity;
                                LightingChannels[light.Channel].Normal += cached.Falloff.GetNormal(Transform.Translation) * luminosity;
                                LightingChannels[light.Channel].Luminosity += luminosity;
                            }
                            else
                            {
                                LightingChannels[light.Channel].Color = light.Color * falloff * luminosity;
                                LightingChannels[light.Channel].Normal = cached.Falloff.GetNormal(Transform.Translation) * luminosity;
                                LightingChannels[light.Channel].Luminosity = luminosity;
                                LightingChannels[light.Channel].Enabled = true;
                            }
                        }
                    }
            }

            // Dividing by the summed luminosity cannot hit zero, because a channel is only enabled
            // after a positive amount is added. Example: one white light with Luminosity 2 and
            // falloff 0.5 gives luminosity 1 and colour 1 * 0.5 * 1 = 0.5, which stays 0.5 after
            // division.
            for (int i = 0; i < 3; i++)
                if (LightingChannels[i].Enabled)
                {
                    LightingChannels[i].Color /= LightingChannels[i].Luminosity;
                    LightingChannels[i].Normal = Shared.SafeNormalize(LightingChannels[i].Normal);
                }
        }

        public void ApplyLighting(Model Model)
        {
            foreach (var mesh in Model.Meshes)
            {
                foreach (var effect in mesh.Effects)
                {
                    // Every effect on the model must be a BasicEffect; any other effect type makes
                    // this cast throw.
                    var basic = (BasicEffect)effect;

                    basic.AmbientLightColor = ParentScene.AmbientLight;

                    // A disabled channel only switches the light off; its last colour and
                    // direction stay on the effect.
                    basic.DirectionalLight0.Enabled = LightingChannels[0].Enabled;
                    if (LightingChannels[0].Enabled)
                    {
                        basic.DirectionalLight0.DiffuseColor = LightingChannels[0].Color;
                        basic.DirectionalLight0.SpecularColor = LightingChannels[0].Color;
                        basic.DirectionalLight0.Direction = LightingChannels[0].Normal;
                    }

                    basic.DirectionalLight1.Enabled = LightingChannels[1].Enabled;
                    if (LightingChannels[1].Enabled)
                    {
                        basic.DirectionalLight1.DiffuseColor = LightingChannels[1].Color;
                        basic.DirectionalLight1.SpecularColor = LightingChannels[1].Color;
                        basic.DirectionalLight1.Direction = LightingChannels[1].Normal;
                    }

                    basic.DirectionalLight2.Enabled = LightingChannels[2].Enabled;
                    if (LightingChannels[2].Enabled)
                    {
                        basic.DirectionalLight2.DiffuseColor = LightingChannels[2].Color;
                        basic.DirectionalLight2.SpecularColor = LightingChannels[2].Color;
                        basic.DirectionalLight2.Direction = LightingChannels[2].Normal;
                    }
                }
            }
        }

        public override void Setup(Scene parentScene, object data)
        {
            var actor = data as DorriRio.Import.Actor;
            // data must be an import Actor, otherwise actor is null and reading its Location
            // throws.
            Transform = actor.Location.GetMatrix();

            base.Setup(parentScene, data);
        }

        /// <summary>
        /// Draws nothing here; derived actors override it to draw themselves.
        /// </summary>
        public virtual void Draw()
        {

        }
    }
}
