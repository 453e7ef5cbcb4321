/*
 * Graphics options submenu that edits the current graphics settings live and lets the user keep or
 * revert them. The constructor snapshots the settings into Backup, builds a grid of three
 * selectors and three buttons, and slides this window in over the parent settings window. Every
 * selector change is written straight into Settings.Current.Graphics and applied to the game at
 * once. Cancel puts the snapshot back and reapplies it. Save keeps the live values and flags the
 * settings as changed only when they differ from the snapshot. Both then slide back to the parent
 * window.
 */
using System;
using System.Collections.Generic;
using DorriRio.Presentation.Container;
using DorriRio.Presentation.Container.Constructs;
using DorriRio.Presentation.Container.Divider;
using DorriRio.Presentation.Container.Text;
using DorriRio.Presentation.Container.Transition;
using Microsoft.Xna.Framework;
using DorriRio.Presentation.Theme;

namespace CombatPool.Menus
{
    public class Graphics
    {
        /// <summary>
        /// Source of the window being replaced, the game that settings are applied to, and the
        /// interpolator target.
        /// </summary>
        public readonly Settings ParentSettings;

        protected readonly Selector Framerate;
        protected readonly Selector Filtering;
        protected readonly Selector Particles;

        protected readonly Button Cancel;
        protected readonly Button Preview;
        protected readonly Button Save;

        protected readonly GridContainer Grid;
        public readonly MenuSpriteContainer Window;

        /// <summary>
        /// Clone taken before any edits; it is the value Cancel restores and the baseline Save
        /// compares against.
        /// </summary>
        protected readonly CombatPool.Settings.Graphics Backup;

        public void GraphicsChanged(object caller, EventArgs e)
        {
            // Edits the live settings object in place, so each change takes effect before Save or
            // Cancel is pressed.
            CombatPool.Settings.Graphics Graphics = CombatPool.Settings.Settings.Current.Graphics;
            if (Framerate.Selected == 0) Graphics.FramerateUnlocked = false;
            else Graphics.FramerateUnlocked = true;
            if (Filtering.Selected == 0) Graphics.Filtering = false;
            else Graphics.Filtering = true;
            // Index 0 maps to Off and 1 to Gameplay; index 2, or any other index, falls through to
            // On.
            switch (Particles.Selected)
            {
                case 0:
                    Graphics.Particles = CombatPool.Settings.Graphics.ParticlesSetting.Off;
                    break;
                case 1:
                    Graphics.Particles = CombatPool.Settings.Graphics.ParticlesSetting.Gameplay;
                    break;
                default:
                    Graphics.Particles = CombatPool.Settings.Graphics.ParticlesSetting.On;
                    break;
            }
            // Applying on every selection lets the user see each change immediately.
            Graphics.Apply(ParentSettings.ParentHome.Game);
        }
        public void PreviewButton(object caller, EventArgs e)
        {
            new GraphicsPreview(this);
        }
        public void CancelButton(object caller, EventArgs e)
        {
            // Swaps in the snapshot object itself, not a copy, then reapplies it to undo any live
            // changes.
            CombatPool.Settings.Settings.Current.Graphics = Backup;
            Backup.Apply(ParentSettings.ParentHome.Game);
            Close();
        }
        public void SaveButton(object caller, EventArgs e)
        {
            // The edits are already live, so Save only decides whether the settings need
            // persisting, using Backup.Changed against the current values.
            if (Backup.Changed(CombatPool.Settings.Settings.Current.Graphics)) CombatPool.Settings.Settings.Current.Changed = true;
            Close();
        }
        protected void Close()
        {
            Container Parent = Window.ParentContainer;
            // Replaces this window in its parent with two slide transitions: the settings window
            // comes back in and this one goes out. The final flags are the reverse of those used
            // when opening.
            Parent.ChildChanged(Window, new StackContainer(new SlideTransition(new Vector2(-1, 0), ParentSettings.Window, false, false), new SlideTransition(new Vector2(1, 0), Window, false, true)));
            ParentSettings.ParentHome.Interpolator.SetTarget("Options");
        }
        public Graphics(Settings parentSettings)
        {
            ParentSettings = parentSettings;
            Backup = CombatPool.Settings.Settings.Current.Graphics.Clone();
            Grid = new GridContainer(4, 4);
            Framerate = new Selector(new List<List<string>>{
                new List<string>{"30FPS", "Saves battery."},
                new List<string>{"Maximum", "Smoother."}
            });
            Filtering = new Selector(new List<List<string>>{
                new List<string>{"Off", "Faster."},
                new List<string>{"On", "Softens edges."}
            });
            Particles = new Selector(new List<List<string>>{
                new List<string>{"Off", "Fastest."},
                new List<string>{"Gameplay only", "Adds indicating effects."},
                new List<string>{"On", "Adds atmospheric effects."}
            });
            Preview = new Button("Preview");
            Save = new Button("Save");
            Cancel = new Button("Cancel");

            new GridContainer.GridItem(Grid, new Rectangle(0, 0, 1, 1),
                new SingleTextContainer("Framerate:", Theme.Current.TextColor, TextContainer.HorizontalAlign.Right, TextContainer.VerticalAlign.Centre));
            new GridContainer.GridItem(Grid, new Rectangle(1, 0, 3, 1), Framerate);
            new GridContainer.GridItem(Grid, new Rectangle(1, 1, 3, 1), Filtering);
            new GridContainer.GridItem(Grid, new Rectangle(1, 2, 3, 1), Particles);
            new GridContainer.GridItem(Grid, new Rectangle(3, 3, 1, 1), Cancel);
            new GridContainer.GridItem(Grid, new Rectangle(2, 3, 1, 1), Save);
            new GridContainer.GridItem(Grid, new Rectangle(0, 3, 2, 1), Preview);
            Window = new MenuSpriteContainer(Theme.Current.WindowBorder, Grid);
            CombatPool.Settings.Graphics Graphics = CombatPool.Settings.Settings.Current.Graphics;

            // Reverse of GraphicsChanged: unlocked framerate selects "Maximum" (1), and anything
            // not Off or Gameplay selects "On" (2).
            if (Graphics.FramerateUnlocked) Framerate.Selected = 1;
            else Framerate.Selected = 0;
            if (Graphics.Filtering) Filtering.Selected = 1;
            else Filtering.Selected = 0;
            switch (Graphics.Particles)
            {
                case CombatPool.Settings.Graphics.ParticlesSetting.Off:
                    Particles.Selected = 0;
                    break;
                case CombatPool.Settings.Graphics.ParticlesSetting.Gameplay:
                    Particles.Selected = 1;
                    break;
                default:
                    Particles.Selected = 2;
                    break;
            }

            // Handlers are attached only after the initial selections are set. Any
            // SelectionChanged raised while syncing therefore finds no handler and does not
            // reapply settings.
            Framerate.SelectionChanged += GraphicsChanged;
            Filtering.SelectionChanged += GraphicsChanged;
            Particles.SelectionChanged += GraphicsChanged;
            Preview.Clicked += PreviewButton;
            Save.Clicked += SaveButton;
            Cancel.Clicked += CancelButton;

            Container Parent = ParentSettings.Window.ParentContainer;
            // Mirror of Close: the settings window slides out and this window slides in.
            Parent.ChildChanged(ParentSettings.Window, new StackContainer(new SlideTransition(new Vector2(-1, 0), ParentSettings.Window, false, true), new SlideTransition(new Vector2(1, 0), Window, false, false)));
            ParentSettings.ParentHome.Interpolator.SetTarget("Graphics");
        }
    }
}
