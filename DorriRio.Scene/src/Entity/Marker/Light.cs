/*
 * Light entity built from imported light data: the colour is pre-multiplied by intensity and its
 * luminance taken from that with Rec. 709 weights, so white at intensity 2 gives 2. The falloff
 * marker is spawned as a child component and exposed as Falloff.
 */
using Microsoft.Xna.Framework;

namespace DorriRio.Scene.Entity.Marker
{
	public class Light : Entity, INavmeshCachedFalloff
	{
		public Vector3 Color { get; protected set; }
		public float Luminosity { get; protected set; }
		public Marker Falloff { get; protected set; }
		public byte Channel { get; protected set; }

		public Marker GetFalloff()
		{
			return Falloff;
		}

		public override void Setup(Scene parentScene, object data)
		{
			base.Setup(parentScene, data);

			Import.Light importLight = data as Import.Light;
			Color = importLight.Color.ToVector3() * importLight.Intensity;
			Luminosity = Color.X * 0.2126f + Color.Y * 0.7152f + Color.Z * 0.0722f;
			Channel = importLight.Channel;
			Falloff = SpawnComponent(importLight.Falloff) as Marker;
		}
	}
}
