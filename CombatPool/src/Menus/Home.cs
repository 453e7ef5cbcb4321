/*
 * Builds the main menu: a live scene of dummy-controlled balls, shown through a camera easing from
 * "Start" to "Title", stacked with a framed toolbar holding the Play Demo, Settings and Quit
 * buttons. Play disposes the menu scene, then swaps this window in its parent for the demo game's
 * window through a fade. Settings opens a settings menu given this Home. Quit exits the game.
 */
using System;

using DorriRio.Import;
using Scene = DorriRio.Scene.Scene;

using DorriRio.Scene;
using DorriRio.Scene.Entity.Marker;

using DorriRio.Presentation.Container;
using DorriRio.Presentation.Container.Divider;
using DorriRio.Presentation.Container.Transition;
using DorriRio.Presentation.Container.Constructs;

using CombatPool.Import;
using CombatPool.GameState;
using CombatPool.GameState.Client;

namespace CombatPool.Menus {
	/// <summary>
	/// the main menu, shown over a live scene
	/// </summary>
	public class Home {
		public readonly Game Game;
		
		public readonly DorriRio.Scene.Container SceneContainer;
		public readonly CameraInterpolated Interpolator;
		
		protected Scene ActiveScene;
		
		protected readonly Button Quit;
		protected readonly Button Settings;
		protected readonly Button Play;
		protected readonly GridContainer Grid;
		protected readonly MenuSpriteContainer WindowFrame;
		
		public readonly ToolbarContainer Toolbar;
		public readonly StackContainer Window;
		
		public void PlayClicked(object caller, EventArgs e) {
			// The parent is read first because the window is about to be swapped out of it; the
			// new stack fades from the old window into the game state's window.
			DorriRio.Presentation.Container.Container parent = Window.ParentContainer;
			Game.Clients.Add(new LocalClient());
			// The menu scene is disposed before the game state loads its own arena.
			ActiveScene.Dispose();
			Game.GameState = new LocalGameState("Arenas/Jack's Track/Master", new Ruleset(), Game.Clients);
			StackContainer container = new StackContainer(Game.GameState.Window, new FadeTransition(Window, true, true, true));
			parent.ChildChanged(Window, container);
		}
		public void SettingsClicked(object caller, EventArgs e) {
			new Settings(this);
		}
		public void QuitClicked(object caller, EventArgs e) {
			Game.Exit();
		}
		
		public Home(Game game) {
			Game = game;
			
			Grid = new GridContainer(3, 1);
			Play = new Button("Play Demo");
			Play.Clicked += PlayClicked;
			Settings = new Button("Settings");
			Settings.Clicked += SettingsClicked;
			Quit = new Button("Quit");
			Quit.Clicked += QuitClicked;
			new GridContainer.GridItem(Grid, new Microsoft.Xna.Framework.Rectangle(0, 0, 1, 1), Play);
			new GridContainer.GridItem(Grid, new Microsoft.Xna.Framework.Rectangle(1, 0, 1, 1), Settings);
			new GridContainer.GridItem(Grid, new Microsoft.Xna.Framework.Rectangle(2, 0, 1, 1), Quit);
			WindowFrame = new MenuSpriteContainer(DorriRio.Presentation.Theme.Theme.Current.WindowBorder, Grid);
			
			ActiveScene = new Scene("Arenas/Main Menu/Master");
			// Steps through Cue, then White, then Eight, and stops at None. For each team, the
			// inner loop keeps spawning balls until SpawnPoint.Pick throws
			// NoValidSpawnPointsException, so the team gets one ball per spawn point that Pick
			// hands out.
			for (BallTeam team = BallTeam.Cue; team != BallTeam.None; team = team == BallTeam.Cue ? BallTeam.White : team == BallTeam.White ? BallTeam.Eight : BallTeam.None) {
				try {
					do {
						var spawnpoint = SpawnPoint.Pick(ActiveScene, team);
						var ball = ActiveScene.SpawnEntity(new CombatPool.Import.Ball(spawnpoint.Marker, team)) as CombatPool.Ball.Ball;
						new DummyClient().Spawned(ball);
						ball.Controller = new CombatPool.Ball.DummyController();
					} while (true);
				} catch (SpawnPoint.NoValidSpawnPointsException) {
					// next team!
				}
			}
			
			Interpolator = ActiveScene.AddEntity(new CameraInterpolated(), "Start") as CameraInterpolated;
			Interpolator.SetTarget("Title");
			
			// The toolbar height is the button outline height plus the window's bottom margin
			// minus its top margin, for example 20 + 8 - 4 = 24.
			Toolbar = new ToolbarContainer(null, WindowFrame, DorriRio.Presentation.Theme.Theme.Current.ButtonBorder.Outline.Height + DorriRio.Presentation.Theme.Theme.Current.WindowBorder.Margins.Bottom - DorriRio.Presentation.Theme.Theme.Current.WindowBorder.Margins.Top);
			SceneContainer = new DorriRio.Scene.Container(ActiveScene, Interpolator);
			Window = new StackContainer(SceneContainer, Toolbar);
		}
	}
}
