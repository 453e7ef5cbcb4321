using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;
using DorriRio.Scene;
using DorriRio.Scene.Entity;
using DorriRio.Scene.Entity.Actor;
using DorriRio.Scene.Entity.Marker;
using Data = DorriRio.Import;

namespace CombatPool.Tests
{
	/// <summary>
	/// The engine's scene on the built content, with the game's factory for the game's entries. The
	/// Main Menu arena is a flat 120 by 80 navmesh at height 0 whose two triangles meet on the
	/// diagonal z = -2x/3.
	/// </summary>
	[Collection("Graphics")]
	public class SceneTests
	{
		readonly GraphicsFixture Gpu;

		public SceneTests(GraphicsFixture gpu)
		{
			Gpu = gpu;
		}

		class Logger : Entity, IUpdatable
		{
			public List<string> Log;
			public bool Quits;

			public void Update(TimeSpan time)
			{
				Log.Add(Quits ? "quit" : "stay");
				if (Quits)
					Dispose();
			}
		}

		/// <summary>
		/// A physics actor with a sphere of radius 1 that follows it, standing at (x, 1, z).
		/// </summary>
		class Puck : ActorPhysics, IUpdatable
		{
			readonly DynamicMarkerSphere Sphere = new DynamicMarkerSphere(1);
			public Vector3 Position { get { return Transform.Translation; } }
			public Vector3 Push { set { Velocity = value; } }

			public static Puck At(Scene scene, float x, float z)
			{
				return scene.AddEntity(new Puck(), new Data.ActorPhysicsModel { Location = new Data.Marker { Location = new Vector3(x, -z, 1) } }) as Puck;
			}

			public override void Setup(Scene parentScene, object data)
			{
				base.Setup(parentScene, data);
				PreviousTransform = Transform;
				Collision = Sphere;
				Sphere.Location = Transform.Translation;
			}

			public void Update(TimeSpan time)
			{
				PreCollision(time);
				PostCollision(time);
				Sphere.Location = Transform.Translation;
			}

			public override void ApplyCollision()
			{
				base.ApplyCollision();
				Sphere.Location = Transform.Translation;
			}
		}

		static readonly TimeSpan Step = TimeSpan.FromSeconds(0.1);

		static Scene Flat()
		{
			return new Scene("Arenas/Main Menu/Master");
		}

		static void Near(Vector3 expected, Vector3 actual)
		{
			Assert.True((expected - actual).Length() < 1e-3f, "expected " + expected + ", got " + actual);
		}

		[Fact]
		public void LoadingSpawnsEveryEntryByItsClassNameAndRegistersTheScene()
		{
			Gpu.Run(() =>
			{
				Scene scene = new Scene("Arenas/Jack's Track/Master");
				List<Data.Entity> entries = Shared.Content.Load<Data.Scene>("Arenas/Jack's Track/Scene").Entities;
				// Game entries come from the game's factory, the rest are this engine's types by name; a
				// pocket adds its light and emitter.
				Assert.Equal(entries.Select(e => e.ClassName),
					scene.Entities.Where(e => !(e is Light || e is Emitter)).Select(e => e.GetType().FullName));
				Assert.Contains(scene.Entities, e => e is CombatPool.Pocket);
				Assert.Single(scene.Raycastables.OfType<RayBlocker>());
				Assert.Equal(new Color(0x80, 0x80, 0x80).ToVector3(), scene.AmbientLight);
				Assert.NotNull(scene.Navmesh.FindNearestTriangle(new Vector3(0, 5, 0), out _));

				Assert.Contains(Shared.Scenes, r => r.Target == scene);
				scene.Dispose();
				Assert.DoesNotContain(Shared.Scenes, r => r.Target == scene);
			});
		}

		[Fact]
		public void UpdateRunsUpdatablesThenToUpdateAndAnEntityMayRemoveItself()
		{
			Gpu.Run(() =>
			{
				Scene scene = Flat();
				List<string> log = new List<string>();
				IEntity quitter = scene.AddEntity(new Logger { Log = log, Quits = true }, null);
				scene.AddEntity(new Logger { Log = log }, null);
				scene.ToUpdate += time => log.Add("ToUpdate");
				scene.Update(Step);
				scene.Update(Step);
				Assert.Equal(new[] { "quit", "stay", "ToUpdate", "stay", "ToUpdate" }, log);
				Assert.DoesNotContain(quitter, scene.Entities);
			});
		}

		[Fact]
		public void CollisionPassPushesOverlappingActorsApartFromTheSamePositions()
		{
			Gpu.Run(() =>
			{
				Scene scene = Flat();
				Puck a = Puck.At(scene, -0.5f, 0), b = Puck.At(scene, 0.5f, 0);
				scene.Update(TimeSpan.FromMilliseconds(1));
				// Each moves half the overlap of 1; had b met a already moved, b would move less.
				Near(new Vector3(-1, 1, 0), a.Position);
				Near(new Vector3(1, 1, 0), b.Position);
			});
		}

		[Fact]
		public void AttractorPullsThePhysicsActorsWithinItsFalloff()
		{
			Gpu.Run(() =>
			{
				Scene scene = Flat();
				Puck near = Puck.At(scene, 2, 0), far = Puck.At(scene, 20, 0);
				scene.SpawnEntity(new Data.Attractor { Strength = -128, Falloff = new Data.MarkerSphere { Radius = 5 } });
				scene.Update(Step);
				Assert.InRange(near.Position.X, 0, 1.9f);
				Near(new Vector3(20, 1, 0), far.Position);
			});
		}

		[Fact]
		public void WalkingTheNavmeshCrossesIntoNeighboursAndReflectsOffItsBorder()
		{
			Gpu.Run(() =>
			{
				Scene scene = Flat();
				Puck crossing = Puck.At(scene, 0, 5), bouncing = Puck.At(scene, 0, -35);
				NavmeshTriangle start = crossing.NavmeshTriangle;
				Vector3 where;
				crossing.Push = new Vector3(0, 0, -100);
				bouncing.Push = new Vector3(0, 0, -100);
				scene.Update(Step);
				Assert.NotEqual(start, crossing.NavmeshTriangle);
				Assert.Equal(scene.Navmesh.FindNearestTriangle(crossing.Position, out where), crossing.NavmeshTriangle);
				Near(Vector3.Up, crossing.NavmeshTriangle.Normal);
				// The step would end at about -43, past the border at -40, which has no neighbour.
				float border = bouncing.Position.Z;
				Assert.InRange(border, -40, -35);
				scene.Update(Step);
				Assert.InRange(bouncing.Position.Z, border + 1, -30);
			});
		}

		[Fact]
		public void EmitterEmitsItsParticleAtItsMarkerEveryInterval()
		{
			Gpu.Run(() =>
			{
				Scene scene = Flat();
				BillboardSpriteBatch.PooledParticle[] pool = Shared.BillboardSpriteBatch.Pool;
				Shared.BillboardSpriteBatch.UpdateParticles(TimeSpan.FromHours(1));
				scene.SpawnEntity(new Data.Emitter { Interval = TimeSpan.FromSeconds(1), Particle = "Arenas/Assets/PocketSmoke", Marker = new Data.Marker { Location = new Vector3(3, 4, 0) } });
				for (int i = 0; i < 12; i++)
				{
					scene.Update(TimeSpan.FromSeconds(0.25));
					Assert.Equal((i + 1) / 4, pool.Count(p => p.Life >= 0));
				}
				Assert.All(pool.Where(p => p.Life >= 0), p => Near(new Vector3(3, 0, -4), p.LocationStart));
			});
		}

		[Fact]
		public void FullBillboardPoolRefusesParticlesUntilOneDies()
		{
			Gpu.Run(() =>
			{
				BillboardSpriteBatch batch = new BillboardSpriteBatch(Shared.Device, 2, Shared.Atlas);
				Data.Particle flash = Shared.Content.Load<Data.Particle>("Ball/MuzzleFlash");
				batch.SpawnParticle(flash, Vector3.Zero);
				batch.SpawnParticle(flash, Vector3.Zero);
				Assert.Throws<BillboardSpriteBatch.ParticlePoolFullException>(() => batch.SpawnParticle(flash, Vector3.Zero));
				batch.UpdateParticles(TimeSpan.FromSeconds(0.1));
				batch.SpawnParticle(flash, Vector3.Zero);
			});
		}

		[Fact]
		public void MarkerFalloffsFadeToTheirRimAndRaycastsHitTheNearSurface()
		{
			DynamicMarkerSphere sphere = new DynamicMarkerSphere(2);
			Assert.Equal(0.75f, sphere.GetFalloff(new Vector3(1, 0, 0)), 4);
			Assert.Equal(0.5f, sphere.GetFalloffLinear(new Vector3(0, 1, 0)), 4);
			Assert.Equal(0f, sphere.GetFalloff(new Vector3(0, 0, 3)));
			DynamicMarkerEllipsoid ellipsoid = new DynamicMarkerEllipsoid(4, 1, 1, 1, 1, 1);
			ellipsoid.SetTransform = Matrix.Identity;
			Assert.Equal(0.75f, ellipsoid.GetFalloff(new Vector3(2, 0, 0)), 4);
			Assert.Equal(0f, ellipsoid.GetFalloff(new Vector3(-2, 0, 0)));

			// Radius 2 at x = 5 on a ray from the origin to x = 10: a dead-centre hit is on the near
			// surface, 3 along; a ray passing wide misses.
			sphere.Location = new Vector3(5, 0, 0);
			RaycastResult hit = sphere.Raycast(new Vector3(10, 0, 0), Vector3.Zero, Vector3.UnitX, new Vector3(10, 0, 0), 10);
			Assert.Equal(0.3f, hit.Along, 4);
			Near(new Vector3(3, 0, 0), hit.HitPoint);
			Near(-Vector3.UnitX, hit.Normal);
			Assert.Null(sphere.Raycast(new Vector3(10, 3, 0), new Vector3(0, 3, 0), Vector3.UnitX, new Vector3(10, 0, 0), 10));
			// The ellipsoid reaches 1 back towards the start and 4 away from it.
			ellipsoid.SetTransform = Matrix.CreateTranslation(5, 0, 0);
			Assert.Equal(0.4f, ellipsoid.Raycast(new Vector3(10, 0, 0), Vector3.Zero, Vector3.UnitX, new Vector3(10, 0, 0), 10).Along, 4);
		}
	}
}
