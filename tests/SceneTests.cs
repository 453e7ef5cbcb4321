extern alias OldEngine;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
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

			public override void Dispose()
			{
				Log.Add("dispose");
				base.Dispose();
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

		/// <summary>
		/// A physics actor that keeps the marker it was set up on.
		/// </summary>
		class Stone : ActorPhysics
		{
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
				Assert.Equal(new[] { "quit", "dispose", "stay", "ToUpdate", "stay", "ToUpdate" }, log);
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

				// Two on one spot stay where they are in plan, rather than at NaN; an actor on its
				// own marker collides from it.
				Puck c = Puck.At(scene, 10, 0);
				Puck.At(scene, 10, 0);
				Stone stone = scene.AddEntity(new Stone(), new Data.ActorPhysicsModel { Location = new Data.Marker { Location = new Vector3(30, 0, 1) } }) as Stone;
				scene.Update(TimeSpan.FromMilliseconds(1));
				Near(new Vector3(10, 0, 0), c.Position * new Vector3(1, 0, 1));
				Near(new Vector3(30, 1, 0), stone.CollisionCenter);
			});
		}

		[Fact]
		public void AContainerWithoutAViewpointDrawsWithADefaultCameraOfItsViewport()
		{
			Gpu.Run(() =>
			{
				DorriRio.Scene.Container container = new DorriRio.Scene.Container(Flat(), null);
				DorriRio.Presentation.Theme.Theme.Current.SpriteBatch.Begin();
				container.Draw(new Rectangle(0, 0, 400, 200));
				DorriRio.Presentation.Theme.Theme.Current.SpriteBatch.End();
				Assert.Equal(2, container.CameraViewpoint.AspectRatio);
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static void Abandon(Scene scene, List<string> log)
		{
			new Logger();
			((Entity)scene.AddEntity(new Logger { Log = log }, null)).Dispose();
		}

		/// <summary>
		/// Neither finalizer may reach a scene: the first entity never had one, the second has left
		/// its own already.
		/// </summary>
		[Fact]
		public void AnEntityNeverSetUpOrDisposedAlreadyIsCollectedWithoutAScene()
		{
			List<string> log = new List<string>();
			Gpu.Run(() => Abandon(Flat(), log));
			GC.Collect();
			GC.WaitForPendingFinalizers();
			Assert.Equal(new[] { "dispose" }, log);
		}

		/// <summary>
		/// One mesh whose two parts share one vertex and one index buffer: the first part is the
		/// triangle of the last three corners, from its own start index and vertex offset, the second
		/// that of the first three.
		/// </summary>
		static Model TwoParts(params Vector3[] corners)
		{
			GraphicsDevice device = Shared.Device;
			VertexBuffer vertices = new VertexBuffer(device, VertexPositionColor.VertexDeclaration, 6, BufferUsage.None);
			vertices.SetData(corners.Select(corner => new VertexPositionColor(corner, Color.White)).ToArray());
			IndexBuffer indices = new IndexBuffer(device, IndexElementSize.SixteenBits, 6, BufferUsage.None);
			indices.SetData(new short[] { 0, 1, 2, 0, 1, 2 });
			List<ModelMeshPart> parts = new List<ModelMeshPart>();
			for (int i = 1; i >= 0; i--)
				parts.Add(new ModelMeshPart { VertexBuffer = vertices, IndexBuffer = indices, StartIndex = 3 * i, VertexOffset = 3 * i, NumVertices = 3, PrimitiveCount = 1 });
			ModelBone bone = new ModelBone { Transform = Matrix.Identity };
			ModelMesh mesh = new ModelMesh(device, parts) { ParentBone = bone };
			return new Model(device, new List<ModelBone> { bone }, new List<ModelMesh> { mesh });
		}

		class Blocker : RayBlocker
		{
			public Blocker(Model model)
			{
				Model = model;
				Transform = Matrix.Identity;
				RebuildCache();
			}
		}

		[Fact]
		public void NavmeshesBlockersAndPickingReadEachPartFromItsOwnPlaceInSharedBuffers()
		{
			Gpu.Run(() =>
			{
				Vector3 down = -Vector3.UnitY, where;
				// Flat triangles at x 0..4 and x 20..24, the second in the first part.
				Model floor = TwoParts(Vector3.Zero, new Vector3(0, 0, -4), new Vector3(4, 0, 0), new Vector3(20, 0, 0), new Vector3(20, 0, -4), new Vector3(24, 0, 0));
				Assert.NotNull(new Navmesh(floor).FindNearestTriangle(new Vector3(21, 1, -1), out where));
				Assert.Null(new Navmesh(new Model(Shared.Device, new List<ModelBone>(), new List<ModelMesh>())).FindNearestTriangle(Vector3.Zero, out where));

				Blocker blocker = new Blocker(floor);
				Assert.Equal(0.5f, blocker.Raycast(new Vector3(21, -5, -1), new Vector3(21, 5, -1), down, 10 * down, 10).Along, 4);
				Assert.Equal(0.5f, blocker.Raycast(new Vector3(1, -5, -1), new Vector3(1, 5, -1), down, 10 * down, 10).Along, 4);
				// A ray that stops short of the floor is not blocked.
				Assert.Null(blocker.Raycast(new Vector3(1, 1, -1), new Vector3(1, 5, -1), down, 4 * down, 4));

				// In clip space, the first part's triangle covers the centre at depth 0.5.
				Model picked = TwoParts(new Vector3(0.5f, 0.5f, 0.2f), new Vector3(0.9f, 0.5f, 0.2f), new Vector3(0.5f, 0.9f, 0.2f), new Vector3(-0.5f, -0.5f, 0.5f), new Vector3(0.5f, -0.5f, 0.5f), new Vector3(0, 0.5f, 0.5f));
				float depth = 1;
				Assert.True(picked.Picked(Matrix.Identity, Vector2.Zero, Matrix.Identity, ref depth));
				Assert.Equal(0.5f, depth, 4);
			});
		}

		/// <summary>
		/// How many pixels of a 64 by 64 target a white billboard of the old engine covers at a depth
		/// in front of a camera whose near plane is at 1.
		/// </summary>
		static int Covered(OldEngine::DorriRio.BillboardSpriteBatch batch, Texture2D white, float depth)
		{
			Matrix projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver2, 1, 1, 1000);
			Color[] pixels = new Color[64 * 64];
			using (RenderTarget2D target = new RenderTarget2D(Shared.Device, 64, 64))
			{
				Shared.Device.SetRenderTarget(target);
				Shared.Device.Clear(Color.Black);
				batch.Begin();
				batch.DrawBillboard(projection, white, new Vector3(0, 0, -depth), Color.White, 8, 0, new Rectangle(0, 0, 4, 4));
				batch.End();
				Shared.Device.SetRenderTarget(null);
				target.GetData(pixels);
			}
			return pixels.Count(pixel => pixel.R > 128);
		}

		[Fact]
		public void TheOldEnginesBillboardsShrinkWithTheirDistance()
		{
			Gpu.Run(() =>
			{
				using (Texture2D white = new Texture2D(Shared.Device, 4, 4))
				{
					white.SetData(Enumerable.Repeat(Color.White, 16).ToArray());
					OldEngine::DorriRio.BillboardSpriteBatch batch = new OldEngine::DorriRio.BillboardSpriteBatch(Shared.Device, 1, white);
					// Twice as far is half as wide, a quarter of the area.
					Assert.InRange(Covered(batch, white, 2) / (float)Covered(batch, white, 4), 3.5f, 4.5f);
				}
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
