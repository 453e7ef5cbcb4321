/*
 * Previews the scene with the graphics menu out of the way. Construction points the home scene at
 * a new spectator camera and swaps the graphics window for a switch button stacked over a fade of
 * that window. Clicking the switch fades the window back, disposes the spectator camera and
 * returns the view to the home screen's interpolator.
 */
using System;
    
using Microsoft.Xna.Framework;

using DorriRio.Scene;
using DorriRio.Scene.Entity.Marker;

using DorriRio.Presentation;
using DorriRio.Presentation.Theme;
using DorriRio.Presentation.Container;
using DorriRio.Presentation.Container.Wrapper;
using DorriRio.Presentation.Container.Divider;
using DorriRio.Presentation.Container.Constructs;
using DorriRio.Presentation.Container.Transition;
using Container = DorriRio.Presentation.Container.Container;

namespace CombatPool.Menus
{
	public class GraphicsPreview
	{
		protected readonly Graphics ParentGraphics;
		protected readonly Container ParentContainer;
		
		protected readonly ButtonBase Switch;
		
		public GraphicsPreview (Graphics parentGraphics)
		{
			ParentGraphics = parentGraphics;
			
			ParentGraphics.ParentSettings.ParentHome.SceneContainer.Viewpoint = (ParentGraphics.ParentSettings.ParentHome.SceneContainer.Scene.AddEntity ( new SpectatorCamera (), null) as DorriRio.Scene.Entity.IViewpoint);
			
			// The container is captured before ChildChanged swaps out the window, because
			// ClosePreview needs it to swap the switch back.
			ParentContainer = ParentGraphics.Window.ParentContainer;
			
			Switch = new ButtonBase ();
			
			// The fade here passes true as its last flag; ClosePreview builds the same fade with
			// false to reverse it.
			ParentContainer.ChildChanged (ParentGraphics.Window, new StackContainer ( Switch, new FadeTransition (ParentGraphics.Window, false, true, true)) );
			
			Switch.Clicked += this.ClosePreview;
		}
		
		public void ClosePreview (object caller, EventArgs e)
		{
			ParentContainer.ChildChanged (Switch, new FadeTransition (ParentGraphics.Window, false, true, false) );
			
			// Restore camera; the preview's own camera leaves the scene.
			(ParentGraphics.ParentSettings.ParentHome.SceneContainer.Viewpoint as SpectatorCamera).Dispose ();
			// The interpolator becomes the viewpoint again once the disposed spectator camera is
			// dropped, so the home menu's camera moves resume.
			ParentGraphics.ParentSettings.ParentHome.SceneContainer.Viewpoint = ParentGraphics.ParentSettings.ParentHome.Interpolator;
		}
	}
}
