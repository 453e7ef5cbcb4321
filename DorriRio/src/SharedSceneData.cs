/*
 * Holds the engine's global state: the graphics device, content manager, billboard sprite batch,
 * shadow effect and blend, and the active scene. Setup must run first, because assigning
 * ActiveScene, Update and Draw all use SpriteBatch or GraphicsDevice. Replacing the scene pauses
 * the old one and clears the sprite pool, and Draw renders the scene, then particles, then a
 * full-screen transition overlay.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace DorriRio
{
    public static class SharedSceneData
    {
        /// <summary>
        /// Makes Setup run only once; any later call returns before replacing the device objects.
        /// </summary>
        private static bool AlreadyInitialized = false;
        /// <summary>
        /// Starts true, so a scene assigned before the first Unpause stays paused.
        /// </summary>
        public static bool Paused = true;
        private static Scene _ActiveScene;
        public static GraphicsDevice GraphicsDevice;
        public static BillboardSpriteBatch SpriteBatch;
        public static Microsoft.Xna.Framework.Content.ContentManager Content;
        private static AlphaTestEffect SceneTransitionEffect;
        private static Texture2D SceneTransitionTexture;
        /// <summary>
        /// A non-empty value starts a fade-out, and Draw clears it once the transition has been
        /// invoked.
        /// </summary>
        public static string TransitionTarget = String.Empty;
        /// <summary>
        /// 1 means no overlay and 0 means fully covered, so the first frame shows no overlay.
        /// </summary>
        private static float TransitionProgress = 1.0f;

        /// <summary>
        /// Gets or sets the currently active in-game scene
        /// </summary>
        public static Scene ActiveScene
        {
            get { return _ActiveScene; }

            set
            {
                if (_ActiveScene != null) _ActiveScene.Pause();
                // Throws if Setup has not run yet, since SpriteBatch is still null.
                SpriteBatch.ClearPool();
                _ActiveScene = value;
                // While the game is paused the new scene is left paused; a later Unpause resumes
                // it.
                if (value != null)
                    if (!Paused)
                        value.Unpause();
            }
        }

        /// <summary>
        /// Pauses the game
        /// </summary>
        public static void Pause()
        {
            if (ActiveScene != null) ActiveScene.Pause();
            // The flag is set even with no scene, so a scene assigned later follows it.
            Paused = true;
        }

        /// <summary>
        /// Unpauses the game
        /// </summary>
        public static void Unpause()
        {
            if (ActiveScene != null) ActiveScene.Unpause();
            Paused = false;
        }

        public delegate Type GetTypeFromGameDelegate(string type);
        public static GetTypeFromGameDelegate GetTypeFromGame;

        public delegate void PerformTransitionDelegate(string Destination);

        /// <summary>
        /// Must be assigned before TransitionTarget is set, or the Invoke at the end of the
        /// fade-out throws.
        /// </summary>
        public static PerformTransitionDelegate PerformTransition;

        private static Random Generator = new Random();

        private static BasicEffect _ShadowEffect;
        public static BasicEffect ShadowEffect
        {
            get { return _ShadowEffect; }
            private set { _ShadowEffect = value; }
        }

        private static BlendState _ShadowBlend;
        public static BlendState ShadowBlend
        {
            get { return _ShadowBlend; }
            private set { _ShadowBlend = value; }
        }

        public static void Setup(GraphicsDevice graphicsDevice,
                                 Microsoft.Xna.Framework.Content.ContentManager content,
                                 GetTypeFromGameDelegate getTypeFromGame,
                                 int poolSize, Texture2D poolAtlas,
                                 Texture2D sceneTransitionTexture)
        {
            if (AlreadyInitialized)
                return;
            AlreadyInitialized = true;

            GraphicsDevice = graphicsDevice;
            // The pool atlas also becomes the ShadowEffect texture, so shadow sprites sample the
            // same sheet as particles.
            SpriteBatch = new BillboardSpriteBatch(GraphicsDevice, poolSize, poolAtlas);
            Content = content;
            GetTypeFromGame = getTypeFromGame;

            ShadowEffect = new BasicEffect(GraphicsDevice);
            ShadowEffect.VertexColorEnabled = true;
            ShadowEffect.Texture = poolAtlas;
            ShadowEffect.TextureEnabled = true;

            ShadowBlend = new BlendState();
            // ReverseSubtract with One/One gives destination minus source, so shadow sprites
            // darken both the color and the alpha beneath them by their own values.
            ShadowBlend.AlphaBlendFunction = BlendFunction.ReverseSubtract;
            ShadowBlend.AlphaSourceBlend = Blend.One;
            ShadowBlend.AlphaDestinationBlend = Blend.One;
            ShadowBlend.ColorBlendFunction = BlendFunction.ReverseSubtract;
            ShadowBlend.ColorSourceBlend = Blend.One;
            ShadowBlend.ColorDestinationBlend = Blend.One;

            SceneTransitionEffect = new AlphaTestEffect(GraphicsDevice);
            SceneTransitionTexture = sceneTransitionTexture;
        }

        public static void Update(object sender, TimeSpan time)
        {
            if (ActiveScene != null)
            {
                ActiveScene.Update(time);
                SpriteBatch.UpdateParticles(time);
            }
        }

        public static void Draw(object sender, TimeSpan time)
        {
            // Resets the device state at the start of every frame, because the sprite passes below
            // leave other states set.
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            GraphicsDevice.BlendState = BlendState.Opaque;
            GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

            if (String.IsNullOrEmpty(TransitionTarget))
            {
                // The rate of 4 per second makes a fade last 0.25 s; at 60 fps each frame adds
                // about 0.067, or about 15 frames.
                TransitionProgress += (float)time.TotalSeconds * 4f;
                if (TransitionProgress >= 1.0f)
                    TransitionProgress = 1.0f;
            }
            else
            {
                TransitionProgress -= (float)time.TotalSeconds * 4f;
                if (TransitionProgress <= 0.0f)
                {
                    TransitionProgress = 0.0f;
                    // Runs once, when progress reaches zero; clearing the target afterwards makes
                    // the next frames fade back in.
                    PerformTransition.Invoke(TransitionTarget);
                    TransitionTarget = String.Empty;
                }
            }

            if (ActiveScene == null)
                GraphicsDevice.Clear(Color.Black);
            else
                GraphicsDevice.Clear(ActiveScene.Background);
            if (ActiveScene != null)
            {
                // Copies the scene's camera into ShadowEffect before ActiveScene.Draw runs.
                ShadowEffect.View = ActiveScene.View;
                ShadowEffect.Projection = ActiveScene.Projection;

                ActiveScene.Draw();

                // DepthRead lets the scene's geometry hide particles without the particles writing
                // depth.
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.DepthRead, RasterizerState.CullNone);
                SpriteBatch.DrawParticles(ActiveScene.View * ActiveScene.Projection);
                SpriteBatch.End();
            }

            // The sweep follows the fade: TransitionProgress maps to an alpha cutoff, 1.0 (no
            // transition) giving 255, which culls every pixel of the transition texture, and 0.0
            // giving 0, which draws it all black.
            SceneTransitionEffect.ReferenceAlpha = (byte)MathHelper.Lerp(0.0f, Byte.MaxValue, TransitionProgress);
            // Maps pixel coordinates, with y pointing down, to clip space; the half-pixel shift
            // lines up texel centers with pixel centers.
            Matrix OrthoMatrix = Matrix.CreateOrthographicOffCenter(0.0f, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height, 0.0f, 0.0f, 1.0f);
            Matrix HalfPixelOffset = Matrix.CreateTranslation(-0.5f, -0.5f, 0);
            SceneTransitionEffect.World = Matrix.Identity;
            SceneTransitionEffect.View = Matrix.Identity;
            SceneTransitionEffect.Projection = HalfPixelOffset * OrthoMatrix;
            SceneTransitionEffect.VertexColorEnabled = true;
            // Opaque blending is enough here, because AlphaTestEffect throws away the pixels below
            // the reference alpha.
            SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone, SceneTransitionEffect);
            // Drawn at the origin at the texture's own size, with every surviving pixel tinted
            // black.
            SpriteBatch.Draw(SceneTransitionTexture, new Vector2(0), null, Color.Black);
            SpriteBatch.End();
        }
    }
}
