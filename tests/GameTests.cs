/*
 * Drives the menus by pressing points in the 800 by 480 back buffer, then running frames until no
 * buffer transition is left in the container tree. Each test then checks the camera, the settings,
 * the heard volumes or the game state that the presses leave. NewHome disposes the previous test's
 * menu scene and roots a fresh Home, and ForgetSettings clears the loaded settings and can erase
 * their file, so every test begins from a known state. The last test starts the game as its own
 * process and quits it with a real mouse press.
 */
using System;
using System.Diagnostics;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Xunit;
using DorriRio.Presentation.Container.Divider;
using DorriRio.Presentation.Container.Transition;
using DorriRio.Presentation.Container.Wrapper;
using DorriRio.Scene.Entity;
using DorriRio.Scene.Entity.Marker;
using CombatPool.GameState;
using CombatPool.Menus;

namespace CombatPool.Tests
{
	/// <summary>
	/// The menu jobs, pressed where a user presses in the 800 by 480 window. Each test starts from a
	/// Home menu built as the game's LoadContent builds it.
	/// </summary>
	[Collection("Graphics")]
	public class GameTests
	{
		readonly GraphicsFixture Gpu;
		CombatPool.Game Game { get { return Gpu.Game; } }

		public GameTests(GraphicsFixture gpu)
		{
			Gpu = gpu;
		}

		/// <summary>
		/// Looks for a BufferTransition through both halves of each divider and the root's child;
		/// the search stops at any other container and returns false there.
		/// </summary>
		static bool Moving(DorriRio.Presentation.Container.Container container)
		{
			if (container is BufferTransition)
				return true;
			if (container is DividerContainer)
				return Moving(((DividerContainer)container).A) || Moving(((DividerContainer)container).B);
			return container is RootContainer && Moving(((RootContainer)container).Child);
		}

		/// <summary>
		/// Presses, then lets the game run until the transitions that the press started are over.
		/// </summary>
		void Press(int x, int y)
		{
			Game.Root.Click(Game.GraphicsDevice.PresentationParameters.Bounds, new Point(x, y));
			// The do-while runs at least one frame even when nothing moves, and the 20-second cap
			// stops a transition that never ends from hanging the test.
			Stopwatch watch = Stopwatch.StartNew();
			do
				Game.RunOneFrame();
			while (Moving(Game.Root) && watch.Elapsed.TotalSeconds < 20);
		}

		/// <summary>
		/// Static, so the next test can still reach the previous test's Home.
		/// </summary>
		static Home LastHome;

		Home NewHome()
		{
			// The menu scene of the test before would go on updating with this one.
			if (LastHome != null)
				LastHome.SceneContainer.Scene.Dispose();
			Home home = LastHome = new Home(Game);
			// Replacing Root drops whatever window the previous test left shown.
			Game.Root = new RootContainer(home.Window);
			Gpu.Frames(0.2);
			return home;
		}

		static Vector3 Eye(IViewpoint viewpoint)
		{
			// A zero time asks for the camera without moving the view on, and only the eye
			// position is kept.
			return viewpoint.GetCamera(new Viewport(0, 0, 800, 480), TimeSpan.Zero).Camera;
		}

		static float Distance(Home home, string camera)
		{
			// Tests take this distance before and after frames pass; a smaller value means the
			// interpolator is swinging toward that camera.
			return Vector3.Distance(Eye(home.Interpolator), Eye(Camera.GetByName(home.SceneContainer.Scene, camera)));
		}

		/// <summary>
		/// Makes the next Settings.Current load from the file again, or from defaults when the file is
		/// erased too.
		/// </summary>
		public static void ForgetSettings(bool erase)
		{
			SettingsReset.Forget();
			if (erase)
				using (var store = IsolatedStorageFile.GetUserStoreForDomain())
					if (store.FileExists("Settings"))
						store.DeleteFile("Settings");
		}

		/// <summary>
		/// Exists only to reach _Current from a subclass of Settings.
		/// </summary>
		class SettingsReset : CombatPool.Settings.Settings
		{
			public static void Forget() { _Current = null; }
		}

		[Fact]
		public void StartShowsHomeOverTheMenuArenaWithItsBallsOnTheirSpawnPoints()
		{
			Gpu.Run(() =>
			{
				// The press coordinates in these tests assume this back buffer size.
				Assert.Equal(new Rectangle(0, 0, 800, 480), Game.GraphicsDevice.PresentationParameters.Bounds);
				var scene = ((DorriRio.Scene.Container)((StackContainer)Gpu.StartWindow).A).Scene;
				var points = scene.Entities.OfType<SpawnPoint>().ToList();
				var balls = scene.Entities.OfType<CombatPool.Ball.Ball>().ToList();
				Assert.Equal(points.Count, balls.Count);
				foreach (var point in points)
					Assert.Contains(balls, ball => Vector3.Distance(ball.Transform.Translation, point.Marker.GetMatrix().Translation) < 1.5f);

				Home home = NewHome();
				float title = Distance(home, "Title");
				Gpu.Frames(1);
				Assert.True(Distance(home, "Title") < title);
			});
		}

		[Fact]
		public void SettingsSwingsTheCameraToOptionsAndBackWritesChangedSettings()
		{
			Gpu.Run(() =>
			{
				ForgetSettings(true);
				Home home = NewHome();
				Press(400, 370);
				Assert.IsType<SideBySideContainer>(home.Window.B);
				float options = Distance(home, "Options");
				Gpu.Frames(0.5);
				Assert.True(Distance(home, "Options") < options);

				// Setting Changed directly marks Filtering as unsaved, so the next press is
				// expected to write it.
				CombatPool.Settings.Settings.Current.Graphics.Filtering = true;
				CombatPool.Settings.Settings.Current.Changed = true;
				Press(600, 390);
				Assert.Same(home.Toolbar, home.Window.B);
				// Changed being false after the press shows the settings were written, and the
				// reload confirms that Filtering reached the file.
				Assert.False(CombatPool.Settings.Settings.Current.Changed);
				ForgetSettings(false);
				Assert.True(CombatPool.Settings.Settings.Current.Graphics.Filtering);
				ForgetSettings(true);
			});
		}

		[Fact]
		public void GraphicsAppliesEachChangeSavesMarksCancelRestoresAndPreviewShowsTheSpectator()
		{
			Gpu.Run(() =>
			{
				ForgetSettings(true);
				var graphics = CombatPool.Settings.Settings.Current.Graphics;
				Home home = NewHome();
				Press(400, 370);
				Press(600, 189);
				Press(490, 89);
				// The settings read earlier still show the old value and the game keeps its fixed
				// step until the press that follows.
				Assert.False(graphics.FramerateUnlocked);
				Assert.True(Game.IsFixedTimeStep);
				Press(670, 390);
				Assert.True(CombatPool.Settings.Settings.Current.Graphics.FramerateUnlocked);
				Assert.False(Game.IsFixedTimeStep);
				// That press both applied and saved the change, since Changed is false again.
				Assert.False(CombatPool.Settings.Settings.Current.Changed);

				Press(600, 189);
				Press(218, 390);
				Assert.IsType<SpectatorCamera>(home.SceneContainer.Viewpoint);
				Press(400, 240);
				Assert.Same(home.Interpolator, home.SceneContainer.Viewpoint);

				Press(490, 290);
				Press(490, 390);
				Assert.Equal(CombatPool.Settings.Graphics.ParticlesSetting.Off, CombatPool.Settings.Settings.Current.Graphics.Particles);
				// Particles are Off and marked changed but not yet written.
				Assert.True(CombatPool.Settings.Settings.Current.Changed);
				ForgetSettings(true);
			});
		}

		[Fact]
		public void AudioSlidersSetTheSettingsAndTheVolumesHeardAndCancelRestoresThem()
		{
			Gpu.Run(() =>
			{
				ForgetSettings(true);
				NewHome();
				Press(400, 370);
				Press(600, 290);
				Press(235, 89);
				Press(745, 290);
				var audio = CombatPool.Settings.Settings.Current.Audio;
				Assert.Equal(0, audio.Master);
				Assert.Equal(1, audio.Music);
				Assert.Equal(0, SoundEffect.MasterVolume);
				// The heard volumes follow the sliders at once, before any confirming press.
				Assert.Equal(0, MediaPlayer.Volume);
				Press(670, 390);
				Assert.Equal(1, CombatPool.Settings.Settings.Current.Audio.Master);
				Assert.Equal(1, SoundEffect.MasterVolume);
				// Compared to three decimals, as the player's volume may not come back exactly as
				// 1.
				Assert.Equal(1, MediaPlayer.Volume, 3);
				ForgetSettings(true);
			});
		}

		[Fact]
		public void ASettingsFileThatFailsVerifyShowsTheThemesMessageAndTheDefaults()
		{
			Gpu.Run(() =>
			{
				ForgetSettings(true);
				CombatPool.Settings.Settings.Current.Audio.Music = 3;
				CombatPool.Settings.Settings.Current.Changed = true;
				// Music is 3 when it is written, so the next read fails Verify.
				CombatPool.Settings.Settings.Current.CheckChanged();
				ForgetSettings(false);
				Assert.Equal(1, CombatPool.Settings.Settings.Current.Audio.Music);
				// Message is a protected field of Theme and can only be read through reflection.
				FieldInfo message = typeof(DorriRio.Presentation.Theme.Theme).GetField("Message", BindingFlags.NonPublic | BindingFlags.Instance);
				string text = (string)message.GetValue(Game.Theme);
				Assert.Contains("the music volume is above one", text);
				// The message, measured with the theme's font and Scale, must fit across the back
				// buffer.
				Assert.InRange(Game.Theme.Font.MeasureString(text).X * Game.Theme.Scale, 0, Game.GraphicsDevice.PresentationParameters.BackBufferWidth);
				using (var store = IsolatedStorageFile.GetUserStoreForDomain())
					Assert.False(store.FileExists("Settings"));
				// Clears the message so it does not cover later tests.
				Game.Theme.SetMessage(null, false);
			});
		}

		[Fact]
		public void PlayDemoFadesIntoTheMatch()
		{
			Gpu.Run(() =>
			{
				Home home = NewHome();
				Press(157, 370);
				LocalGameState match = Assert.IsType<LocalGameState>(Game.GameState);
				Assert.Same(match.Window, Game.Root.Child);
				// The menu scene has left Shared.Scenes once the match begins.
				Assert.DoesNotContain(DorriRio.Scene.Shared.Scenes, reference => reference.Target == home.SceneContainer.Scene);
				Assert.NotNull(Game.Clients.Last().Ball);
				Game.GameState = null;
				// Clearing the match and its clients keeps them out of later tests.
				Game.Clients.Clear();
			});
		}

		[Fact]
		public void TheStartOpensTheWindowAndQuitEndsTheGame()
		{
			string game = typeof(CombatPool.Game).Assembly.Location;
			using (Process process = Process.Start(new ProcessStartInfo("dotnet", "\"" + game + "\"") { WorkingDirectory = System.IO.Path.GetDirectoryName(game) }))
			{
				// The sync search waits until a visible window of the game's process exists and
				// prints its id.
				Process window = Process.Start(new ProcessStartInfo("xdotool", "search --sync --onlyvisible --pid " + process.Id) { RedirectStandardOutput = true });
				string id = window.StandardOutput.ReadLine();
				Assert.True(window.WaitForExit(60000) && id != null);
				// Wait for the Home menu, then press Quit as a user does: down, a moment, up.
				System.Threading.Thread.Sleep(5000);
				Process.Start("xdotool", "mousemove --window " + id + " 640 370 mousedown 1 sleep 0.3 mouseup 1").WaitForExit();
				Assert.True(process.WaitForExit(20000));
				// Exit code 0 within 20 seconds shows that the press closed the game normally.
				Assert.Equal(0, process.ExitCode);
			}
		}
	}
}
