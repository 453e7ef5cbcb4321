/*
 * Builds the settings menu and slides it in. The constructor lays out Gameplay, Graphics, Audio
 * and Back buttons in a one-column grid inside a bordered frame. It then points the home
 * interpolator at "Options" and swaps the home toolbar for a stack that slides the toolbar out and
 * this window in. Graphics and Audio each open their own submenu and hand it this object. Back
 * aims the interpolator at "Title", lets the current settings check for changes, and slides the
 * toolbar back in place of the window.
 */
using System;

using Microsoft.Xna.Framework;

using DorriRio;
using DorriRio.Presentation;
using DorriRio.Presentation.Theme;
using DorriRio.Presentation.Container;
using DorriRio.Presentation.Container.Wrapper;
using DorriRio.Presentation.Container.Divider;
using DorriRio.Presentation.Container.Constructs;
using DorriRio.Presentation.Container.Transition;

namespace CombatPool.Menus
{
	public class Settings
	{
		/// <summary>
		/// This field is public so submenus can reach the home screen's scene, window and
		/// interpolator, as GraphicsPreview does through ParentSettings.ParentHome.
		/// </summary>
		public readonly Home ParentHome;
		
		protected readonly Button Gameplay;
		protected readonly Button Graphics;
		protected readonly Button Audio;
		
		protected readonly Button Back;
		
		protected readonly GridContainer Grid;
		protected readonly MenuSpriteContainer Frame;
		
		public readonly SideBySideContainer Window;
		
		public Settings (Home parentHome)
		{
			ParentHome = parentHome;
			
			// The grid is one column by four rows; each GridItem below takes a 1 by 1 cell in rows
			// 0 to 3, from top to bottom.
			Grid = new GridContainer (1, 4);
			
			Gameplay = new Button ("Gameplay");
			
			Graphics = new Button ("Graphics");
			
			Audio = new Button ("Audio");
			
			Back = new Button ("Back");
			
			
			Graphics.Clicked += this.GraphicsClicked;
			
			Audio.Clicked += this.AudioClicked;
			
			Back.Clicked += this.BackClicked;
			
			
			new GridContainer.GridItem ( Grid, new Rectangle ( 0, 0, 1, 1), Gameplay );
			
			new GridContainer.GridItem ( Grid, new Rectangle ( 0, 1, 1, 1), Graphics );
			
			new GridContainer.GridItem ( Grid, new Rectangle ( 0, 2, 1, 1), Audio );
			
			new GridContainer.GridItem ( Grid, new Rectangle ( 0, 3, 1, 1), Back );
			
			
			Frame = new MenuSpriteContainer ( Theme.Current.WindowBorder, Grid );
			
			Window = new SideBySideContainer ( null, Frame);
			
			// Parent Integration
			parentHome.Interpolator.SetTarget ( "Options" );
			
			// The toolbar slide uses offset (-1, 0) and the window slide (0.5, 0). BackClicked
			// reuses both offsets with each slide's last flag flipped to undo this change.
			parentHome.Window.ChildChanged ( parentHome.Toolbar, new StackContainer ( new SlideTransition ( new Vector2 ( -1.0f, 0 ), parentHome.Toolbar, false, true ), new SlideTransition ( new Vector2 (  0.5f, 0 ), Window, false, false ) ) );
		}
		
		public void GraphicsClicked (object caller, EventArgs e)
		{
			new CombatPool.Menus.Graphics (this);
		}
		
		public void AudioClicked (object caller, EventArgs e)
		{
			new CombatPool.Menus.Audio (this);
		}
		
		public void BackClicked (object caller, EventArgs e)
		{
			// Do not return button to original state, still need original menu item.
			this.ParentHome.Interpolator.SetTarget ( "Title" );
			
			// CheckChanged runs once when leaving the menu, so edits made in any submenu are
			// checked together on the way out.
			CombatPool.Settings.Settings.Current.CheckChanged ();
			
			this.ParentHome.Window.ChildChanged ( Window, new StackContainer ( new SlideTransition ( new Vector2 ( -1.0f, 0 ), ParentHome.Toolbar, false, false ), new SlideTransition ( new Vector2 (  0.5f, 0 ), Window, false, true ) ) );
		}
	}
}
