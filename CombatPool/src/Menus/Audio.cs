/*
 * Audio submenu that slides in over the settings window. The constructor snapshots the current
 * audio settings, builds three sliders and two buttons, and swaps the settings window out. Each
 * slider move writes into the live settings and applies at once; Cancel restores the snapshot,
 * Save flags the settings as changed only if they differ from it, and both slide the settings
 * window back.
 */
using System;
using DorriRio.Presentation.Container;
using DorriRio.Presentation.Container.Constructs;
using DorriRio.Presentation.Container.Divider;
using DorriRio.Presentation.Theme;
using DorriRio.Presentation.Container.Transition;
using Microsoft.Xna.Framework;

namespace CombatPool.Menus
{
	public class Audio
	{
		public readonly Settings ParentSettings;
		
		protected readonly Slider Master;
		
		protected readonly Slider Effects;
		
		protected readonly Slider Music;
		
		protected readonly Button Cancel;
		
		protected readonly Button Save;
		
		protected readonly GridContainer Grid;
		
		public readonly MenuSpriteContainer Window;
		
		/// <summary>
		/// Taken with Clone when the menu opens; Cancel reinstates it and Save compares the current
		/// settings against it.
		/// </summary>
		protected readonly CombatPool.Settings.Audio Backup;
		
		/// <summary>
		/// Writes the sliders into the current settings and makes them the volumes heard at once.
		/// </summary>
		public void AudioChanged(object caller,EventArgs e)
		{
			CombatPool.Settings.Audio audio = CombatPool.Settings.Settings.Current.Audio;
			
			audio.Master = Master.Value;
			audio.Effects = Effects.Value;
			audio.Music = Music.Value;
			
			audio.Apply();
		}
		
		public void CancelButton(object caller,EventArgs e)
		{
			// Backup itself becomes the current audio settings, and Apply makes the volumes heard
			// match it again.
			CombatPool.Settings.Settings.Current.Audio = Backup;
			Backup.Apply();
			
			Close();
		}
		
		public void SaveButton(object caller,EventArgs e)
		{
			// Nothing is written here; raising Changed makes Settings.CheckChanged write the file
			// later.
			if (Backup.Changed(CombatPool.Settings.Settings.Current.Audio))
				CombatPool.Settings.Settings.Current.Changed = true;
			
			Close();
		}
		
		protected void Close()
		{
			DorriRio.Presentation.Container.Container parent = Window.ParentContainer;
			parent.ChildChanged(Window,new StackContainer(new SlideTransition(new Vector2(-1,0),ParentSettings.Window,false,false),new SlideTransition(new Vector2(1,0),Window,false,true)));
			
			ParentSettings.ParentHome.Interpolator.SetTarget("Options");
		}
		
		public Audio(Settings parentSettings)
		{
			this.ParentSettings = parentSettings;
			
			Backup = CombatPool.Settings.Settings.Current.Audio.Clone();
			
			// In the 4×4 grid the sliders span columns 1–3 of rows 0–2, Save sits at column 2 and
			// Cancel at column 3 of row 3, and column 0 stays empty.
			Grid = new GridContainer(4,4);
			
			// Sliders start at the current values, so opening and saving untouched leaves Changed
			// unset.
			Master = new Slider(CombatPool.Settings.Settings.Current.Audio.Master);
			
			Effects = new Slider(CombatPool.Settings.Settings.Current.Audio.Effects);
			
			Music = new Slider(CombatPool.Settings.Settings.Current.Audio.Music);
			
			Save = new Button("Save");
			Cancel = new Button("Cancel");
			
			new GridContainer.GridItem(Grid,new Rectangle(1,0,3,1),Master);
			new GridContainer.GridItem(Grid,new Rectangle(1,1,3,1),Effects);
			new GridContainer.GridItem(Grid,new Rectangle(1,2,3,1),Music);
			
			new GridContainer.GridItem(Grid,new Rectangle(3,3,1,1),Cancel);
			new GridContainer.GridItem(Grid,new Rectangle(2,3,1,1),Save);
			
			Window = new MenuSpriteContainer(Theme.Current.WindowBorder,Grid);
			
			Master.ValueChanged += AudioChanged;
			Effects.ValueChanged += AudioChanged;
			Music.ValueChanged += AudioChanged;
			Save.Clicked += SaveButton;
			Cancel.Clicked += CancelButton;
			
			
			DorriRio.Presentation.Container.Container parent = ParentSettings.Window.ParentContainer;
			parent.ChildChanged(ParentSettings.Window,new StackContainer(new SlideTransition(new Vector2(-1,0),ParentSettings.Window,false,true),new SlideTransition(new Vector2(1,0),Window,false,false)));
			
			ParentSettings.ParentHome.Interpolator.SetTarget("Graphics");
		}
	}
}
