using System;

namespace DorriRio.Scene.Entity.Marker
{
	/// <summary>
	/// Emits its particle at its marker once every Interval.
	/// </summary>
	public class Emitter : Entity, IUpdatable
	{
		protected TimeSpan Interval;
		protected TimeSpan Elapsed = TimeSpan.Zero;
		protected Import.Particle Particle;
		protected Marker Marker;

		public override void Setup(Scene parentScene, object data)
		{
			base.Setup(parentScene, data);

			Import.Emitter emitter = data as Import.Emitter;
			Interval = emitter.Interval;
			Particle = Shared.Content.Load<Import.Particle>(emitter.Particle);
			Marker = SpawnComponent(emitter.Marker) as Marker;
		}

		/// <summary>
		/// At most one particle per update: a frame longer than Interval leaves the rest for the
		/// next frames, and an Interval of zero emits every frame instead of looping for ever.
		/// </summary>
		public void Update(TimeSpan time)
		{
			Elapsed += time;
			if (Elapsed < Interval)
				return;
			Elapsed -= Interval;
			// A full pool drops this particle rather than a live one.
			try
			{
				Shared.BillboardSpriteBatch.SpawnParticle(Particle, Marker.Center);
			}
			catch (BillboardSpriteBatch.ParticlePoolFullException)
			{
			}
		}
	}
}
