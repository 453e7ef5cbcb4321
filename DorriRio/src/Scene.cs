/*
 * Holds a scene's navmesh, gravity, ambient light and every entity, and sorts entities into
 * update, draw and sprite lists by the interfaces they implement. Loading reads a master asset,
 * builds the navmesh model and merges each listed scene export, creating entities by class name.
 * Update advances updatables unless the game is paused, then refreshes the camera matrices. Draw
 * uses those matrices to render models first and sprites after them.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SceneMaster = DorriRio.Import.SceneMaster;
using Export = DorriRio.Import.Scene;
using EntityData = DorriRio.Import.Entity;

namespace DorriRio
{
    public class Scene
    {
        
        public readonly Navmesh Navmesh;

        public readonly Vector3 Gravity;

        public readonly Vector3 AmbientLight;
        public readonly Color Background;

        public List<IEntity> Entities = new List<IEntity>();
        public List<IUpdatable> Updatables = new List<IUpdatable>();
        public List<IDrawable> Drawables = new List<IDrawable>();
        public List<ISpriteDrawable> SpriteDrawables = new List<ISpriteDrawable>();

        public IViewpoint Camera;
        public CameraViewpoint CameraViewpoint;
        public Matrix View;
        public Matrix Projection;

        public Scene() { }

        /// <summary>
        /// Creates a scene from a content asset.
        /// </summary>
        /// <param name="load">The name of the asset to load.</param>
        public Scene(string load)
        {
            // Gravity and ambient light are set before any entity is merged, so entity setup can
            // read them.
            SceneMaster master = SharedSceneData.Content.Load<SceneMaster>(load);
            Navmesh = new Navmesh(SharedSceneData.Content.Load<Model>(master.Navmesh));
            Gravity = master.Gravity;
            AmbientLight = master.AmbientLight.ToVector3();
            // add all entities in scenes
            foreach (string str in master.Scenes)
                Merge(SharedSceneData.Content.Load<Export>(str));
        }

        public void Merge(Export merge)
        {
            foreach (EntityData entity in merge.Entities)
                SpawnEntity(entity);
        }

        /// <summary>
        /// Adds an entity to a scene.
        /// </summary>
        public IEntity SpawnEntity(EntityData entity)
        {
            // Class names are resolved the same way as in Entity.SpawnComponent, with the game's
            // lookup first and Type.GetType as the fallback.
            Type type = SharedSceneData.GetTypeFromGame(entity.ClassName);
            if (type == null)
                type = Type.GetType(entity.ClassName);
            System.Diagnostics.Debug.WriteLine(entity.ClassName);
            IEntity ent = Activator.CreateInstance(type) as IEntity;
            AddEntity(ent, entity);
            return ent;
        }

        /// <summary>
        /// Pause the scene.
        /// </summary>
        public void Pause()
        {
            // Only entities implementing IPausable are told about the pause; the rest keep their
            // state.
            foreach (IEntity entity in Entities)
                if (entity is IPausable)
                    (entity as IPausable).Paused();
        }

        /// <summary>
        /// Unpause the scene.
        /// </summary>
        public void Unpause()
        {
            foreach (IEntity entity in Entities)
                if (entity is IPausable)
                    (entity as IPausable).Unpaused();
        }

        /// <summary>
        /// Adds a fresh entity to the scene.
        /// </summary>
        /// <param name="entity">Entity to add.</param>
        /// <returns>Same entity just added.</returns>
        public IEntity AddEntity(IEntity entity, object data)
        {
            // Setup runs before the entity goes into any list, so it is fully initialized before
            // anything updates or draws it. An entity implementing several interfaces goes into
            // each matching list.
            entity.Setup(this, data);
            Entities.Add(entity);
            if (entity is IUpdatable)
                Updatables.Add(entity as IUpdatable);
            if (entity is IDrawable)
                Drawables.Add(entity as IDrawable);
            if (entity is ISpriteDrawable)
                SpriteDrawables.Add(entity as ISpriteDrawable);
            if (entity is INavmeshCachedFalloff)
                Navmesh.CacheFalloff(entity as INavmeshCachedFalloff);
            return entity;
        }

        public void Update(TimeSpan time)
        {
            // While paused, entities don't update, but the camera below is still refreshed.
            if (!SharedSceneData.Paused)
                foreach (IUpdatable entity in Updatables)
                    entity.Update(time);
            if (Camera != null)
                CameraViewpoint = Camera.Camera(time);
            // When no camera has produced a viewpoint, a default one is built once, placed at (0,
            // 10, 10) looking at the origin with the viewport's aspect ratio, and kept for later
            // frames.
            if (CameraViewpoint == null)
                CameraViewpoint = new CameraViewpoint(70.0f, (float)SharedSceneData.GraphicsDevice.Viewport.Width / (float)SharedSceneData.GraphicsDevice.Viewport.Height,
                    0.1f, 1024.0f, new Vector3(0.0f, 10.0f, 10.0f), Vector3.Zero, Vector3.Up);
            View = CameraViewpoint.View;
            Projection = CameraViewpoint.Projection;
        }

        public void Draw()
        {
            foreach (IDrawable drawable in Drawables)
                drawable.Draw();
            // Sprites are drawn after all models, so they appear over the 3D scene.
            foreach (ISpriteDrawable spriteDrawable in SpriteDrawables)
                spriteDrawable.DrawSprites();
        }
    }
}
