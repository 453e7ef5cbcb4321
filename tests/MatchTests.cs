using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;
using DorriRio.Presentation.Container.Divider;
using DorriRio.Presentation.Container.Text;
using DorriRio.Presentation.Container.Wrapper;
using CombatPool.Ball;
using CombatPool.GameState;
using CombatPool.GameState.Client;
using CombatPool.Import;

namespace CombatPool.Tests
{
	/// <summary>
	/// A Play Demo match on Jack's Track, and the AI's rules. Green spawns at z = 30 facing -z, blue
	/// at z = -30 facing +z; the wall stands at x -4..4, z -1..1.
	/// </summary>
	[Collection("Graphics")]
	public class MatchTests
	{
		readonly GraphicsFixture Gpu;
		CombatPool.Game Game { get { return Gpu.Game; } }

		public MatchTests(GraphicsFixture gpu)
		{
			Gpu = gpu;
		}

		/// <summary>
		/// The player's client, counting the shots that land on its ball.
		/// </summary>
		class Witness : LocalClient
		{
			public int Shots;

			public override void Shot(CombatPool.Ball.Ball by, Vector3 normal)
			{
				Shots++;
				base.Shot(by, normal);
			}
		}

		[Fact]
		public void AIPlaysShotsLandAndAPocketedBallRespawnsFromItsReserves()
		{
			Gpu.Run(() =>
			{
				Witness player = new Witness();
				LocalGameState match = new LocalGameState("Arenas/Jack's Track/Master", new Ruleset(), new List<Client> { player });
				Game.GameState = match;
				Game.Root = new RootContainer(match.Window);
				var starts = match.Balls.Cast<CombatPool.Ball.Ball>().ToDictionary(ball => ball, ball => ball.Transform.Translation);
				// The AI closes in on the player's idle ball and shoots until one lands.
				for (int i = 0; i < 20 && player.Shots == 0; i++)
					Gpu.Frames(1);
				Assert.True(player.Shots > 0);
				Assert.True(match.EliminationMinutes * 60 + match.EliminationSeconds < 5 * 60);
				Assert.Contains(starts, start => start.Key != player.Ball && Vector3.Distance(start.Key.Transform.Translation, start.Value) > 2);

				byte alive, reserve, after;
				GameRuleTests.Statistics(match, BallTeam.Green, out alive, out reserve);
				Carry(player.Ball, match.Scene.Entities.OfType<Pocket>().First().GetFalloff().Center);
				while (player.Ball != null)
					Game.RunOneFrame();
				// Sunk: the viewport waits with the spectator's view until the ball is back.
				var waiting = (StackContainer)match.Window.Items[0].Child;
				Assert.IsType<SingleTextContainer>(waiting.B);
				Assert.Same(match.Spectator, ((DorriRio.Scene.Container)waiting.A).Viewpoint);
				Gpu.Frames(0.5);
				Assert.False(player.Dead);
				Assert.Same(player.Ball, ((DorriRio.Scene.Container)((StackContainer)match.Window.Items[0].Child).A).Viewpoint);
				GameRuleTests.Statistics(match, BallTeam.Green, out alive, out after);
				Assert.True(after < reserve);
				Game.GameState = null;
				match.Scene.Dispose();
			});
		}

		[Fact]
		public void ASpawnThatFindsNoFreePointWaitsAndIsTriedAgain()
		{
			Gpu.Run(() =>
			{
				LocalClient player = new LocalClient();
				LocalGameState match = new LocalGameState("Arenas/Jack's Track/Master", new Ruleset(), new List<Client> { player });
				// Sunk at once: its team's three points were all taken a moment ago.
				player.Died();
				player.Destroyed();
				match.Update(TimeSpan.FromSeconds(0.1));
				Assert.Null(player.Ball);
				match.Scene.Update(TimeSpan.FromSeconds(1));
				match.Update(TimeSpan.FromSeconds(0.1));
				Assert.NotNull(player.Ball);
				match.Scene.Dispose();
			});
		}

		static int Particles()
		{
			return DorriRio.Scene.Shared.BillboardSpriteBatch.Pool.Count(particle => particle.Life >= 0);
		}

		[Fact]
		public void TheBallsParticlesFollowTheGraphicsSetting()
		{
			Gpu.Run(() =>
			{
				LocalGameState match = new LocalGameState("Arenas/Jack's Track/Master", new Ruleset(), new List<Client>());
				var balls = match.Balls.Cast<CombatPool.Ball.Ball>().ToList();
				var graphics = CombatPool.Settings.Settings.Current.Graphics;
				var expected = new[] { new[] { 0, 0 }, new[] { 0, 1 }, new[] { 2, 3 } };
				var settings = new[] { CombatPool.Settings.Graphics.ParticlesSetting.Off, CombatPool.Settings.Graphics.ParticlesSetting.Gameplay, CombatPool.Settings.Graphics.ParticlesSetting.On };
				for (int i = 0; i < 3; i++)
				{
					graphics.Particles = settings[i];
					DorriRio.Scene.Shared.BillboardSpriteBatch.UpdateParticles(TimeSpan.FromHours(1));
					// Driving leaves exhaust and dirt; dying, the death's burst.
					balls[i].Update(TimeSpan.FromSeconds(0.1));
					Assert.Equal(expected[i][0], Particles());
					balls[i].Client.Died();
					Assert.Equal(expected[i][1], Particles());
				}
				match.Scene.Dispose();
			});
		}

		/// <summary>
		/// Carries a ball to a place in short steps, so that it walks the navmesh there as if it drove.
		/// </summary>
		static void Carry(CombatPool.Ball.Ball ball, Vector3 to)
		{
			IBallController controller = ball.Controller;
			ball.Controller = new DummyController();
			Vector3 from = ball.Transform.Translation;
			for (int i = 1; i <= 50; i++)
			{
				ball.Transform.Translation = Vector3.Lerp(from, to, i / 50f);
				ball.Update(TimeSpan.FromMilliseconds(1));
			}
			ball.Controller = controller;
		}

		[Fact]
		public void TheAimStopsAtTheNearestOfTheSurfacesInLine()
		{
			Gpu.Run(() =>
			{
				LocalClient player = new LocalClient();
				LocalGameState match = new LocalGameState("Arenas/Jack's Track/Master", new Ruleset(1, 1, 1, 5, 0, true, false), new List<Client> { player });
				// A second wall behind the first, whose near face, at z = 1, stays the nearest surface in line.
				match.Scene.SpawnEntity(new DorriRio.Import.RayBlocker { Model = "Arenas/Jack's Track/Wall", Location = new DorriRio.Import.Marker { Location = new Vector3(0, 15, 0) } });
				CombatPool.Ball.Ball enemy = match.Balls.Cast<CombatPool.Ball.Ball>().Single(ball => ball != player.Ball);
				// The enemy behind both walls, then out of line: the left gun is at x = 0.
				foreach (Vector3 at in new[] { new Vector3(1.5f, 1, -30), new Vector3(40, 1, -30) })
				{
					Carry(enemy, at);
					Carry(player.Ball, new Vector3(1.5f, 1, 20));
					Assert.True(player.Ball.AimHit);
					Assert.Equal(1, player.Ball.AimPoint.Z, 2);
				}
				match.Scene.Dispose();
			});
		}

		/// <summary>
		/// One AI ball a team; the green one stands at its spawn point facing -z, on the open floor.
		/// </summary>
		static LocalGameState Duel(out CombatPool.Ball.Ball green, out CombatPool.Ball.Ball blue)
		{
			LocalGameState match = new LocalGameState("Arenas/Jack's Track/Master", new Ruleset(1, 1, 1, 5, 0, true, false), new List<Client>());
			var balls = match.Balls.Cast<CombatPool.Ball.Ball>().ToList();
			green = balls.Single(ball => ball.Team == BallTeam.Green);
			blue = balls.Single(ball => ball.Team == BallTeam.Blue);
			return match;
		}

		[Fact]
		public void AIAttacksAnEnemyInItsFieldOfViewAndTurnsOnAShooterBehindIt()
		{
			Gpu.Run(() =>
			{
				CombatPool.Ball.Ball green, blue;
				LocalGameState match = Duel(out green, out blue);
				Vector3 at = green.Transform.Translation;
				BallControllerAI ai = new BallControllerAI(green, match);

				// Far ahead and to the left: closes in, turning left; near: holds.
				Carry(blue, at + new Vector3(-5, 0, -40));
				ai.Update(TimeSpan.FromSeconds(0.1));
				Assert.Equal(1, ai.GetAccelerator());
				Assert.InRange(ai.GetSteering(), 0.05f, 0.25f);
				Carry(blue, at + new Vector3(0, 0, -10));
				ai.Update(TimeSpan.FromSeconds(0.1));
				Assert.Equal(0, ai.GetAccelerator());

				// Behind it and unseen, the enemy is no target; once it shoots, it is; a teammate's
				// shot is not answered.
				ai = new BallControllerAI(green, match);
				Carry(blue, at + new Vector3(0, 0, 8));
				ai.Update(TimeSpan.FromSeconds(0.1));
				Assert.Equal(0.6f, ai.GetAccelerator());
				ai.ShotBy(green);
				ai.Update(TimeSpan.FromSeconds(0.1));
				Assert.Equal(0.6f, ai.GetAccelerator());
				ai.ShotBy(blue);
				ai.Update(TimeSpan.FromSeconds(0.1));
				Assert.Equal(0, ai.GetAccelerator());
				Assert.Equal(0.25f, Math.Abs(ai.GetSteering()));
				match.Scene.Dispose();
			});
		}

		[Fact]
		public void AIFiresOnlyAfterHesitatingWithItsGunOnAnEnemy()
		{
			Gpu.Run(() =>
			{
				CombatPool.Ball.Ball green, blue;
				LocalGameState match = Duel(out green, out blue);
				BallControllerAI ai = (BallControllerAI)green.Controller;
				blue.Controller = new DummyController();
				Carry(blue, green.Transform.Translation + new Vector3(0, 0, -15));
				TimeSpan step = TimeSpan.FromSeconds(0.1);
				match.Scene.Update(step);
				Assert.Same(blue, green.AimTarget);
				for (int i = 0; i < 10; i++)
				{
					match.Scene.Update(step);
					Assert.False(ai.GetShooting());
				}
				for (int i = 0; i < 3; i++)
					match.Scene.Update(step);
				Assert.True(ai.GetShooting());

				// Off target, the count starts again.
				Carry(blue, green.Transform.Translation + new Vector3(20, 0, 8));
				match.Scene.Update(step);
				Assert.False(ai.GetShooting());
				match.Scene.Dispose();
			});
		}

		[Fact]
		public void AIWandersOnFromTriangleToTriangleRatherThanBackAndForth()
		{
			Gpu.Run(() =>
			{
				CombatPool.Ball.Ball green, blue;
				LocalGameState match = Duel(out green, out blue);
				// No enemy left to attack.
				blue.Client.Died();
				BallControllerAI ai = (BallControllerAI)green.Controller;
				var visited = new HashSet<DorriRio.Scene.NavmeshTriangle> { green.NavmeshTriangle };
				// A few triangles only: the pockets in the far corners stay out of reach. Going back
				// and forth would visit two.
				for (int i = 0; i < 5; i++)
				{
					DorriRio.Scene.NavmeshTriangle start = green.NavmeshTriangle;
					for (int j = 0; j < 400 && green.NavmeshTriangle == start; j++)
						green.Update(TimeSpan.FromSeconds(0.05));
					Assert.Equal(0.6f, ai.GetAccelerator());
					visited.Add(green.NavmeshTriangle);
				}
				Assert.True(visited.Count >= 4, visited.Count + " triangles");
				match.Scene.Dispose();
			});
		}
	}
}
