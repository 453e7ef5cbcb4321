/*
 * A camera that cycles through the scene's cameras whose names start with "Spectator_", moving to
 * the next one every 4.5 seconds by interpolation with damping 0.2. GetNextCamera picks the first
 * such camera after the current one in entity order and wraps around to the first when none
 * follows. Setup picks the first target and passes its name to the base camera.
 */
using System;

using DorriRio.Scene;
using DorriRio.Scene.Entity.Marker;

namespace CombatPool
{
	public class SpectatorCamera : CameraInterpolated
	{
		protected readonly TimeSpan Interval = TimeSpan.FromSeconds ( 4.5f );
		
		private string CurrentName = "";
		
		
		/// <summary>
		/// UntilSwitch starts at zero, so the first Update switches to the next spectator camera at
		/// once.
		/// </summary>
		protected TimeSpan UntilSwitch;
		
		protected void GetNextCamera ()
		{
			bool setnext = false;
			
			foreach (DorriRio.Scene.Entity.IEntity entity in this.ParentScene.Entities)
			{
				if (entity is Camera)
				{
					if (setnext)
					{
						if ((entity as Camera).Data.Name.StartsWith ( "Spectator_" ))
						{
							CurrentName = (entity as Camera).Data.Name;
							
							return;
						}
					}
					else
					{
						if ((entity as Camera).Data.Name == CurrentName)
							setnext = true;
					}
				}
			}
			
			// Reached when the current camera is the last one or is not found, so the cycle wraps
			// to the first spectator camera; if there is none, CurrentName stays unchanged.
			foreach (DorriRio.Scene.Entity.IEntity entity in this.ParentScene.Entities)
			{
				if (entity is Camera)
				{
					if ((entity as Camera).Data.Name.StartsWith ( "Spectator_" ))
					{
						CurrentName = (entity as Camera).Data.Name;
						
						return;
					}
				}
			}
		}
		
		public override void Setup (Scene parentScene, object data)
		{
			// ParentScene is set before base.Setup because GetNextCamera reads its entities first.
			ParentScene = parentScene;
			
			this.Damping = 0.2f;
			
			GetNextCamera ();
			
			base.Setup (parentScene, CurrentName);
		}
		
		public override void Update (TimeSpan time)
		{
			UntilSwitch -= time;
			
			if (UntilSwitch <= TimeSpan.Zero)
			{
				UntilSwitch = Interval;
				
				GetNextCamera ();
				
				base.SetTarget ( CurrentName );
			}
			
			base.Update (time);
		}
	}
}
