/*
 * Checks the rules beneath the menus and the match: the range checks of Ruleset and the settings,
 * how settings compare and clone, how the settings file is written and read back, how spawn points
 * are picked, and how a match fills its teams. Tests that need content or Settings.Current run
 * inside Gpu.Run, and each scene they make is disposed at the end so it leaves Shared's updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using CombatPool.Import;
using CombatPool.GameState;
using CombatPool.GameState.Client;
using CombatPool.Settings;
using Scene = DorriRio.Scene.Scene;

namespace CombatPool.Tests
{
	/// <summary>
	/// The rules that the menus and the match rest on. In the game's collection: the settings are
	/// shared with it, and the scenes need its device.
	/// </summary>
	[Collection("Graphics")]
	public class GameRuleTests
	{
		readonly GraphicsFixture Gpu;

		public GameRuleTests(GraphicsFixture gpu)
		{
			Gpu = gpu;
		}

		[Fact]
		public void RulesetRefusesEachCountOutOfRange()
		{
			new Ruleset(1, 1, 0, 0, 59, false, false).Verify();
			// The constructor itself refuses, since these calls make no Verify call. Each case
			// puts one count just past its edge (the first at 0, the second or third at 8, the
			// fourth or fifth at 60), while the accepted 1, 1, 0, 0, 59 passes.
			Assert.Throws<Ruleset.InvalidRulesetException>(() => new Ruleset(0, 7, 3, 5, 0, true, false));
			Assert.Throws<Ruleset.InvalidRulesetException>(() => new Ruleset(3, 8, 3, 5, 0, true, false));
			Assert.Throws<Ruleset.InvalidRulesetException>(() => new Ruleset(3, 7, 8, 5, 0, true, false));
			Assert.Throws<Ruleset.InvalidRulesetException>(() => new Ruleset(3, 7, 3, 5, 60, true, false));
			Assert.Throws<Ruleset.InvalidRulesetException>(() => new Ruleset(3, 7, 3, 60, 0, true, false));
		}

		[Fact]
		public void SettingsVerifyRefusesValuesOutOfRange()
		{
			new Audio(0, 1, 0.5f, false).Verify();
			// Verify names the failing value in its message, and both ends are strict: 0 and 1
			// pass, -0.1 and 1.1 do not.
			Assert.Contains("master volume is below zero", Assert.Throws<InvalidSettingsException>(() => new Audio(-0.1f, 1, 1, true).Verify()).Message);
			Assert.Contains("effects volume is above one", Assert.Throws<InvalidSettingsException>(() => new Audio(1, 1.1f, 1, true).Verify()).Message);
			Assert.Contains("music volume is below zero", Assert.Throws<InvalidSettingsException>(() => new Audio(1, 1, -1, true).Verify()).Message);
			Assert.Throws<InvalidSettingsException>(() => new Graphics((Graphics.ParticlesSetting)7, true, false).Verify());
			Assert.Throws<InvalidSettingsException>(() => new Gameplay { AI = 1.5f }.Verify());
		}

		[Fact]
		public void ChangedIgnoresSliderNoiseButNotARealChangeAndClonesStandAlone()
		{
			Audio audio = new Audio(0.5f, 0.5f, 0.5f, true);
			Audio copy = audio.Clone();
			copy.Master = 0.505f;
			// A change of 0.005 counts as no change while 0.02 does, so the tolerance of Changed
			// lies between the two.
			Assert.False(audio.Changed(copy));
			copy.Music = 0.52f;
			Assert.True(audio.Changed(copy));
			// The original keeps 0.5 after its clone moved, so the test expects Clone to copy the
			// values rather than share them.
			Assert.Equal(0.5f, audio.Music);
			Audio mono = audio.Clone();
			mono.Stereo = false;
			Assert.True(audio.Changed(mono));

			Graphics graphics = new Graphics();
			Graphics other = graphics.Clone();
			Assert.False(graphics.Changed(other));
			other.Particles = Graphics.ParticlesSetting.Gameplay;
			Assert.True(graphics.Changed(other));
			Assert.Equal(Graphics.ParticlesSetting.On, graphics.Particles);
			other = graphics.Clone();
			other.FramerateUnlocked = false;
			Assert.True(graphics.Changed(other));
		}

		[Fact]
		public void SettingsAreWrittenOnlyWhenChangedAndReadBackWhole()
		{
			Gpu.Run(() =>
			{
				Settings.Settings current = Settings.Settings.Current;
				Audio before = current.Audio.Clone();
				// Effects changes without Changed being set, so CheckChanged is expected to write
				// nothing, and the reload gives back the old value.
				current.Audio.Effects = 0.25f;
				current.CheckChanged();
				GameTests.ForgetSettings(false);
				Assert.Equal(before.Effects, Settings.Settings.Current.Audio.Effects);

				Settings.Settings.Current.Audio.Effects = 0.25f;
				Settings.Settings.Current.Gameplay.AI = 0.75f;
				// With Changed set, both values reach the file and survive a reload.
				Settings.Settings.Current.Changed = true;
				Settings.Settings.Current.CheckChanged();
				GameTests.ForgetSettings(false);
				Assert.Equal(0.25f, Settings.Settings.Current.Audio.Effects);
				Assert.Equal(0.75f, Settings.Settings.Current.Gameplay.AI);
				// Erasing the file lets the next test start from defaults.
				GameTests.ForgetSettings(true);
			});
		}

		[Fact]
		public void SpawnPointPickTakesAFreePointOfTheTeamAndRefusesWhenNoneIsLeft()
		{
			Gpu.Run(() =>
			{
				Scene scene = new Scene("Arenas/Jack's Track/Master");
				var picked = new List<SpawnPoint>();
				for (int i = 0; i < 3; i++)
					picked.Add(SpawnPoint.Pick(scene, BallTeam.Green));
				// Three picks give three different green points and a fourth throws, so a picked
				// point stays taken for a while.
				Assert.Equal(3, picked.Distinct().Count());
				Assert.All(picked, point => Assert.Equal(BallTeam.Green, point.Team));
				Assert.Throws<SpawnPoint.NoValidSpawnPointsException>(() => SpawnPoint.Pick(scene, BallTeam.Green));
				Assert.Throws<SpawnPoint.NoValidSpawnPointsException>(() => SpawnPoint.Pick(scene, BallTeam.Black));
				// With every green point taken, asking for Green or Blue falls through to a blue
				// point.
				Assert.Equal(BallTeam.Blue, SpawnPoint.Pick(scene, BallTeam.Green | BallTeam.Blue).Team);
				// A point is free again a second after it was picked.
				scene.Update(TimeSpan.FromSeconds(1.1));
				SpawnPoint.Pick(scene, BallTeam.Green);
				// Dispose removes the scene from Shared.Scenes, so later tests do not keep
				// updating it.
				scene.Dispose();
			});
		}

		internal static void Statistics(LocalGameState match, BallTeam team, out byte alive, out byte reserve)
		{
			byte dead;
			bool contains;
			// These tests have no use for the dead count or the contains flag, and null goes to
			// the last argument.
			match.GetTeamStatistics(team, out alive, out dead, out reserve, out contains, null);
		}

		[Fact]
		public void TeamsFillTheirPlacesWithPlayersThenAIFromTheirReserves()
		{
			Gpu.Run(() =>
			{
				byte alive, reserve;
				var player = new LocalClient();
				// Under the default Ruleset, green has 3 balls alive and 4 in reserve, and the
				// single local client's ball is steered by the player controller.
				var match = new LocalGameState("Arenas/Jack's Track/Master", new Ruleset(), new List<Client> { player });
				Statistics(match, BallTeam.Green, out alive, out reserve);
				Assert.Equal(3, alive);
				Assert.Equal(4, reserve);
				Assert.IsType<CombatPool.Ball.BallControllerPlayer>(player.Ball.Controller);
				match.Scene.Dispose();

				// One AI a team at most, and reserves that run out before the places are filled.
				match = new LocalGameState("Arenas/Jack's Track/Master", new Ruleset(3, 1, 1, 5, 0, true, false), new List<Client> { new LocalClient(), new LocalClient() });
				// Under this ruleset, two local clients leave green and blue each with one ball
				// alive and none in reserve.
				Statistics(match, BallTeam.Green, out alive, out reserve);
				Assert.Equal(1, alive);
				Assert.Equal(0, reserve);
				Statistics(match, BallTeam.Blue, out alive, out reserve);
				Assert.Equal(1, alive);
				Assert.Equal(0, reserve);
				match.Scene.Dispose();
			});
		}
	}
}
