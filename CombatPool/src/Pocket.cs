/*
 * Sets up a pocket from imported pocket data. It becomes an attractor with strength -128 and a
 * sphere falloff of radius 5 at the pocket. It then spawns a yellow light, a smoke emitter that
 * fires once a second, and a looping sound on a handle bound to a marker spawned from the same
 * sphere. The sound is skipped when no audio hardware is present.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

using DorriRio.Import;
using Scene = DorriRio.Scene.Scene;

using DorriRio.Scene;
using DorriRio.Scene.Audio;
using DorriRio.Scene.Entity.Marker;

using DorriRio.Presentation.Theme;

namespace CombatPool
{
	using CombatPool.Import;

	public class Pocket : DorriRio.Scene.Entity.Marker.Attractor
	{
		public Handle Handle;
		
		public override void Setup (Scene parentScene, object data)
		{
			// Avoid downcast errors to registry.
			CombatPool.Import.Pocket pocket = data as CombatPool.Import.Pocket;
			
			
			DorriRio.Import.Attractor attractor = new DorriRio.Import.Attractor ();
			
			DorriRio.Import.MarkerSphere sphere = new DorriRio.Import.MarkerSphere ();
			
			// data must be a CombatPool.Import.Pocket; the as cast leaves pocket null for any
			// other type, and this line then throws NullReferenceException.
			sphere.Location = pocket.Location.Location;
			
			sphere.Radius = 5.0f;
			
			attractor.Falloff = sphere;
			
			attractor.Strength = -128;
			
			
			base.Setup ( parentScene, attractor );
			
			
			DorriRio.Import.Light plight = new DorriRio.Import.Light ();
			plight.Channel = 2;
			
			plight.Color = new Color ( 255, 221, 34 );
			
			plight.Intensity = 1.6f;
			
			// The light reuses the sphere object given to the attractor, now set to radius 25, and
			// the sound marker below uses it too.
			sphere.Radius = 25.0f;
			
			plight.Falloff = sphere;
			
			base.ParentScene.SpawnEntity ( plight );
			
			
			DorriRio.Import.Emitter emitter = new DorriRio.Import.Emitter ();
			
			emitter.Interval = TimeSpan.FromSeconds ( 1.0f );
			
			emitter.Particle = "Arenas/Assets/PocketSmoke";
			
			// The imported marker's position is lowered by 2 units before it goes to the emitter
			// as its marker.
			pocket.Location.Location.Y -= 2;
			emitter.Marker = pocket.Location;
			
			base.ParentScene.SpawnEntity ( emitter );
			
			
			Handle = new Handle ( base.ParentScene, SpawnComponent ( sphere ) as DorriRio.Scene.Entity.Marker.Marker );
			
			// XNA throws NoAudioHardwareException when there is no audio device, and the pocket
			// then stays silent.
			try
			{
				new Handle.InstanceLooping ( Handle, Shared.Content.Load<SoundEffect> ( "Arenas/Assets/PocketLoop" ) );
			}
			catch (NoAudioHardwareException)
			{
			}
		}
	}
}
