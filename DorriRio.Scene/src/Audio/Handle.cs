/*
 * Mixes one marker's sound as heard from one or more viewpoints and drives the sound instances
 * attached to it. Each round needs Reset, then Calculate once per viewpoint to add up
 * influence-weighted volume and pan, then Apply once. Apply turns the sums into averages and
 * enables the instances, or disables them when no viewpoint was in range. Constructing a Handle
 * registers it with the scene, and constructing an Instance registers it with its handle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using DorriRio.Scene.Entity.Marker;
using System.Collections.Generic;

namespace DorriRio.Scene.Audio
{
	public class Handle
	{
		public Marker Marker;

		public List<Instance> Instances = new List<Instance>();

		protected bool Audible = false;
		protected float TotalInfluence = 0;
		protected float Pan = 0;
		protected float Volume = 0;

		public Handle(Scene parentScene, Marker marker)
		{
			parentScene.AudioHandles.Add(this);
			Marker = marker;
		}

		public void Reset()
		{
			TotalInfluence = Pan = Volume = 0;
			Audible = false;
		}

		/// <summary>
		/// A viewpoint with influence 0.5, fader 1 and a normal at right angles to Backward adds
		/// 0.5 to TotalInfluence and 0.5 * 0.5 * 1 * 0.5 = 0.125 to Volume, which Apply turns into
		/// 0.25. The facing term runs from 0 to 1 and is highest when the normal points along
		/// Backward.
		/// </summary>
		public void Calculate(Viewpoint from)
		{
			float influence = Marker.GetFalloff(from.From.Camera);
			if (influence <= 0)
				return;

			Vector3 normal = Marker.GetNormal(from.From.Camera);
			Audible = true;
			TotalInfluence += influence;
			Volume += influence * influence * from.Fader * (Vector3.Dot(normal, from.From.Backward) * 0.5f + 0.5f);
			Pan += influence * Vector3.Dot(normal, from.From.Left);
		}

		public void Apply()
		{
			int i;
			if (Audible)
			{
				// Divides in place, so Reset has to run before the next round; TotalInfluence is
				// above zero here because Audible is set only after a positive influence is added.
				Pan /= TotalInfluence;
				Volume /= TotalInfluence;
				// i advances only on true: false means the instance removed itself and the next
				// one now sits at i, so an override that returns false must also remove itself.
				for (i = 0; i < Instances.Count; )
					if (Instances[i].Enable(Volume, Pan))
						i++;
			}
			else
			{
				for (i = 0; i < Instances.Count; )
					if (Instances[i].Disable())
						i++;
			}
		}

		public abstract class Instance
		{
			protected SoundEffectInstance EffectInstance;

			public float Volume = 1;

			public Instance(Handle parent, SoundEffect from, float volume, float pitch)
			{
				parent.Instances.Add(this);
				EffectInstance = from.CreateInstance();
				Volume = volume;
				Pitch = pitch;
				EffectInstance.Pitch = pitch;
			}

			public Instance(Handle parent, SoundEffect from)
				: this(parent, from, 1, 0.5f)
			{
			}

			public abstract bool Disable();

			protected float _Pitch;
			public float Pitch
			{
				get
				{
					return this._Pitch;
				}
				set
				{
					this.EffectInstance.Pitch = value;
					this._Pitch = value;
				}
			}

			public virtual bool Enable(float volume, float pan)
			{
				EffectInstance.Pan = pan;
				EffectInstance.Volume = volume * Volume;
				if (EffectInstance.State != SoundState.Playing)
					EffectInstance.Play();
				return true;
			}
		}

		public class InstanceOneShot : Instance
		{
			protected Handle Parent;

			public InstanceOneShot(Handle parent, SoundEffect from, float volume, float pitch)
				: base(parent, from, volume, pitch)
			{
				Parent = parent;
			}

			public InstanceOneShot(Handle parent, SoundEffect from)
				: this(parent, from, 1, 0.5f)
			{
			}

			/// <summary>
			/// Returns false because it has just removed itself from the parent list; its sound is
			/// released with it.
			/// </summary>
			public override bool Disable()
			{
				Parent.Instances.Remove(this);
				EffectInstance.Dispose();
				return false;
			}

			/// <summary>
			/// The first Enable plays the still-stopped sound; after that, not playing means
			/// finished, and the instance removes and disposes itself.
			/// </summary>
			protected bool FirstRun = true;

			public override bool Enable(float volume, float pan)
			{
				if (EffectInstance.State != SoundState.Playing)
				{
					if (FirstRun)
						FirstRun = false;
					else
						return Disable();
				}

				return base.Enable(volume, pan);
			}
		}

		public class InstanceLooping : Instance
		{
			public InstanceLooping(Handle parent, SoundEffect from, float volume, float pitch)
				: base(parent, from, volume, pitch)
			{
				EffectInstance.IsLooped = true;
			}

			public InstanceLooping(Handle parent, SoundEffect from)
				: this(parent, from, 1, 0.5f)
			{
			}

			/// <summary>
			/// Pauses rather than stops, keeping the instance listed so Enable resumes it.
			/// </summary>
			public override bool Disable()
			{
				if (EffectInstance.State == SoundState.Playing)
					EffectInstance.Pause();
				return true;
			}
		}
	}
}
