using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DorriRio.Scene.Entity;
using DorriRio.Scene.Entity.Actor;
using DorriRio.Scene.Entity.Actor.Rig;
using DorriRio.Scene.Entity.Marker;

namespace DorriRio.Scene
{
	/// <summary>
	/// One loaded level: its navmesh, ambient light and every spawned entity, with a list per
	/// capability filled once when the entity is added.
	/// </summary>
	public class Scene : IDisposable
	{
		public readonly Navmesh Navmesh;
		public readonly Vector3 AmbientLight;
		public readonly MaterialManager MaterialManager = new MaterialManager();

		public readonly List<IEntity> Entities = new List<IEntity>();
		public readonly List<IUpdatable> Updatables = new List<IUpdatable>();
		public readonly List<IActor> Actors = new List<IActor>();
		public readonly List<IShadowCaster> ShadowCasters = new List<IShadowCaster>();
		public readonly List<ActorPhysics> Collidables = new List<ActorPhysics>();
		public readonly List<IRaycastable> Raycastables = new List<IRaycastable>();

		public readonly List<Audio.Handle> AudioHandles = new List<Audio.Handle>();
		public readonly List<Audio.Viewpoint> AudioViewpoints = new List<Audio.Viewpoint>();
		/// <summary>
		/// Set by Audio.Manager while it walks the scene's handles, so several viewpoints reset and
		/// apply them once.
		/// </summary>
		public bool AudioCompleted;

		/// <summary>
		/// The camera of the view being drawn; actors draw and place their billboards with it.
		/// </summary>
		public CameraViewpoint Viewpoint;
		public bool Paused;

		/// <summary>
		/// Raised after the updatables on every update, for parts that are not entities (rig
		/// vertices).
		/// </summary>
		public event Action<TimeSpan> ToUpdate;

		protected bool Loaded;

		/// <summary>
		/// The master asset names the navmesh model, the ambient light and the scene files whose
		/// entities are merged in order. The scene joins Shared's updates only once it is whole.
		/// </summary>
		public Scene(string asset)
		{
			Import.SceneMaster master = Shared.Content.Load<Import.SceneMaster>(asset);
			Navmesh = new Navmesh(Shared.Content.Load<Model>(master.Navmesh));
			AmbientLight = master.AmbientLight.ToVector3();
			foreach (string scene in master.Scenes)
				foreach (Import.Entity entity in Shared.Content.Load<Import.Scene>(scene).Entities)
					SpawnEntity(entity);

			Loaded = true;
			foreach (IEntity entity in Entities.ToArray())
				entity.Started();
			Shared.Scenes.Add(new WeakReference(this));
		}

		/// <summary>
		/// The game's factory is asked first; a class name it does not know is resolved as a type
		/// of this engine.
		/// </summary>
		public IEntity SpawnEntity(Import.Entity entity)
		{
			IEntity spawned = Shared.GetObjectFromGame(entity.ClassName) as IEntity;
			if (spawned == null)
				spawned = Activator.CreateInstance(Type.GetType(entity.ClassName)) as IEntity;
			return AddEntity(spawned, entity);
		}

		/// <summary>
		/// Setup runs before the entity joins any list, so it can read the scene while nobody else
		/// meets it half made.
		/// </summary>
		public IEntity AddEntity(IEntity entity, object data)
		{
			entity.Setup(this, data);
			Entities.Add(entity);
			if (entity is IUpdatable)
				Updatables.Add(entity as IUpdatable);
			if (entity is IActor)
				Actors.Add(entity as IActor);
			if (entity is IShadowCaster)
				ShadowCasters.Add(entity as IShadowCaster);
			if (entity is ActorPhysics)
				Collidables.Add(entity as ActorPhysics);
			if (entity is IRaycastable)
				Raycastables.Add(entity as IRaycastable);
			if (entity is INavmeshCachedFalloff)
				Navmesh.CacheFalloff(entity as INavmeshCachedFalloff);
			if (Loaded)
				entity.Started();
			return entity;
		}

		/// <summary>
		/// Entity.Dispose calls this, and so does its finalizer, on the finalizer thread at any time.
		/// Once the entity is out of the lists its finalizer has nothing left to remove, so it is
		/// suppressed: a finalizer then only runs for an entity whose scene is unreachable too, and
		/// never touches a scene that is being updated.
		/// </summary>
		public void RemoveEntity(IEntity entity)
		{
			GC.SuppressFinalize(entity);
			Entities.Remove(entity);
			Updatables.Remove(entity as IUpdatable);
			Actors.Remove(entity as IActor);
			ShadowCasters.Remove(entity as IShadowCaster);
			Collidables.Remove(entity as ActorPhysics);
			Raycastables.Remove(entity as IRaycastable);
			if (entity is INavmeshCachedFalloff)
				Navmesh.UncacheFalloff(entity as INavmeshCachedFalloff);
		}

		/// <summary>
		/// The updatables run from a copy, because an entity may remove itself (a dead ball) or
		/// spawn others while it updates. Collision is one pass over all physics actors: every
		/// ProcessCollision reads the same positions before any ApplyCollision moves one.
		/// </summary>
		public void Update(TimeSpan time)
		{
			foreach (IUpdatable updatable in Updatables.ToArray())
				updatable.Update(time);
			if (ToUpdate != null)
				ToUpdate(time);

			foreach (ActorPhysics actor in Collidables)
				actor.ProcessCollision();
			foreach (ActorPhysics actor in Collidables)
				actor.ApplyCollision();
		}

		/// <summary>
		/// Draws the actors, then the shadows over them, then particles and sprites, which read
		/// depth without writing it. The device's viewport is put back for the UI drawn after.
		/// </summary>
		public void Draw(Viewport viewport, CameraViewpoint camera)
		{
			GraphicsDevice device = Shared.Device;
			Viewport previous = device.Viewport;
			Viewpoint = camera;
			device.Viewport = viewport;
			device.BlendState = BlendState.Opaque;
			device.DepthStencilState = DepthStencilState.Default;
			device.RasterizerState = RasterizerState.CullCounterClockwise;
			device.SamplerStates[0] = SamplerState.LinearWrap;
			foreach (IActor actor in Actors)
				actor.Draw();

			Shared.ShadowEffect.View = camera.View;
			Shared.ShadowEffect.Projection = camera.Projection;
			Shared.ShadowEffect.CurrentTechnique.Passes[0].Apply();
			device.BlendState = Shared.ShadowBlend;
			device.DepthStencilState = DepthStencilState.DepthRead;
			foreach (IShadowCaster caster in ShadowCasters)
				caster.DrawShadows();

			Shared.BillboardSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.DepthRead, RasterizerState.CullNone);
			Shared.BillboardSpriteBatch.DrawParticles(camera);
			foreach (IShadowCaster caster in ShadowCasters)
				caster.DrawSprites();
			Shared.BillboardSpriteBatch.End();

			device.Viewport = previous;
		}

		public void Reload()
		{
			foreach (IEntity entity in Entities)
				entity.Reload();
		}

		/// <summary>
		/// Takes the scene out of Shared's updates; its entities stay for whoever still draws it.
		/// </summary>
		public void Dispose()
		{
			Shared.Scenes.RemoveAll(reference => reference.Target == this);
		}
	}
}
