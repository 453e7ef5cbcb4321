/*
 * Holds process-wide static state for scenes: the content manager, the graphics device, and the
 * shadow and billboard resources built from them, plus weak references to live scenes. Update and
 * Reload walk that list, and Update prunes scenes that have been collected.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace DorriRio.Scene
{
	public static class Shared
	{
		public const float Epsilon = 0.000001f;
		
		public delegate object GetObjectFromGameDelegate(string type);

		public static GetObjectFromGameDelegate GetObjectFromGame;

		public static string AtlasFilename, ShadowFilename;

		public static ContentManager Content;

		private static GraphicsDevice _Device;

		public static Vector3 SafeNormalize(this Vector3 input)
		{
			// Vectors shorter than about 0.001 (squared length under Epsilon) become Vector3.Up
			// instead of being divided by a near-zero length.
			if (input.LengthSquared() < Epsilon)
				return Vector3.Up;
			return Vector3.Normalize(input);
		}

		public static GraphicsDevice Device
		{
			get
			{
				return _Device;
			}
			set
			{
				_Device = value;
				// Setting Device loads the atlas and shadow textures, so Content and both
				// filenames must already be assigned.
				Atlas = Content.Load<Texture2D>(AtlasFilename);
				Shadow = Content.Load<Texture2D>(ShadowFilename);
				BillboardSpriteBatch = new BillboardSpriteBatch(value, 128, Atlas);
				ShadowEffect = new BasicEffect(Device);
				ShadowEffect.VertexColorEnabled = true;
				ShadowEffect.Texture = Shadow;
				ShadowEffect.TextureEnabled = true;
				ShadowEffect.LightingEnabled = false;
				ShadowEffect.FogEnabled = false;
				ShadowBlend = new BlendState();
				// ReverseSubtract with both factors set to One gives destination minus source, so
				// drawing the shadow texture darkens what lies underneath by its colour.
				ShadowBlend.AlphaBlendFunction = BlendFunction.ReverseSubtract;
				ShadowBlend.AlphaSourceBlend = Blend.One;
				ShadowBlend.AlphaDestinationBlend = Blend.One;
				ShadowBlend.ColorBlendFunction = BlendFunction.ReverseSubtract;
				ShadowBlend.ColorSourceBlend = Blend.One;
				ShadowBlend.ColorDestinationBlend = Blend.One;
			}
		}

		public static BasicEffect ShadowEffect
		{
			get;
			private set;
		}

		public static BlendState ShadowBlend
		{
			get;
			private set;
		}

		public static Texture2D Atlas
		{
			get;
			private set;
		}

		public static Texture2D Shadow
		{
			get;
			private set;
		}

		public static BillboardSpriteBatch BillboardSpriteBatch
		{
			get;
			private set;
		}

		public static void Update(TimeSpan time)
		{
			// The index only advances past a live scene. A collected reference is removed and the
			// same index is checked again.
			for (int i = 0; i < Scenes.Count;)
			{
				object target = Scenes[i].Target;
				if (target != null)
				{
					Scene scene = target as Scene;
					scene.Update(time);
					i++;
					continue;
				}
				Scenes.RemoveAt(i);
			}
			BillboardSpriteBatch.UpdateParticles(time);
		}

		public static void Reload()
		{
			foreach (WeakReference reference in Scenes)
			{
				object target = reference.Target;
				if (target != null)
				{
					Scene scene = target as Scene;
					scene.Reload();
				}
			}
		}

		public static List<WeakReference> Scenes = new List<WeakReference>();
		
	}
}
