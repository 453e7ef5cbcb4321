/*
 * Loads a model from its content filename and draws it through the physics actor base. Each Update
 * recomputes lighting and then shadows from the current navmesh triangle. Draw pushes those
 * channels into the model's effects before drawing with the scene viewpoint's view and projection.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DorriRio.Scene.Entity.Actor
{
    public class ActorPhysicsModel : ActorPhysics, IUpdatable
    {
        protected Model Model;
        protected string ModelFilename;

        public override void Setup(Scene parentScene, object data)
        {
            var actor = data as DorriRio.Import.ActorPhysicsModel;
            ModelFilename = actor.Model;

            // ModelFilename must be set before Reload loads it.
            Reload();

            base.Setup(parentScene, data);
        }

        public override void Reload()
        {
            Model = Shared.Content.Load<Model>(ModelFilename);

            base.Reload();
        }

        public virtual void Update(TimeSpan time)
        {
            RecalculateLighting(this.NavmeshTriangle);
            RecalculateShadows(this.NavmeshTriangle);
        }

        public override void Draw()
        {
            ApplyLighting(Model);
            Model.Draw(Transform, ParentScene.Viewpoint.View, ParentScene.Viewpoint.Projection);
            
            base.Draw();
        }
    }
}
