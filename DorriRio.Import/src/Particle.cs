/*
 * Plain data for particle and billboard settings. Each random quantity is a Minimum/Maximum range,
 * and the paired structs hold one range for Start and another for End.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DorriRio.Import
{
	// Settings for particles emitted.
	public class Particle
	{
		public ParticleColor Color;
		public ParticleScale Scale;
		public ParticleOffset Offset;
		/// <summary>
		/// Unlike Scale, this is a single range with no separate start and end.
		/// </summary>
		public ParticleScaleStartEnd InitialRotation;
		public ParticleScale RotationRate;
		public Rectangle UVs;
		public ParticleScaleStartEnd Life;

		public float PixelsPerUnit;

		public struct ParticleScaleStartEnd
		{
			public float   Minimum;
			public float   Maximum;
		}
		public struct ParticleScale
		{
			public ParticleScaleStartEnd Start;
			public ParticleScaleStartEnd End;
		}
		public struct ParticleOffsetStartEnd
		{
			public Vector3 Minimum;
			public Vector3 Maximum;
		}
		public struct ParticleOffset
		{
			public ParticleOffsetStartEnd Start;
			public ParticleOffsetStartEnd End;
		}
		public struct ParticleColorStartEnd
		{
			public Color Minimum;
			public Color Maximum;
		}
		public struct ParticleColor
		{
			public ParticleColorStartEnd Start;
			public ParticleColorStartEnd End;
		}
	}
	public class BillboardMarker : Entity
	{
		public Marker Marker;
		public string Billboard;
		public bool IsLensFlare;
		public override string ClassName
		{
			// IsLensFlare switches the reported name between LensFlareMarker and BillboardMarker,
			// and nothing else differs.
			get { if (IsLensFlare) return "DorriRio.Scene.Entity.Marker.LensFlareMarker"; else return "DorriRio.Scene.Entity.Marker.BillboardMarker"; }
		}
	}

	public class Billboard
	{
		public Rectangle UVs;
		public float Scale;
	}
}
