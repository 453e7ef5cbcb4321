/*
 * Loads a model for a physics-driven actor, refreshes its lighting from its current navmesh
 * triangle on each update, and draws the model with that lighting.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using ActorPhysicsModelData = DorriRio.Import.ActorPhysicsModel;

namespace DorriRio
{
    public class ActorPhysicsModel : ActorPhysics, IUpdatable
    {

        protected Model Model;

        public override void Setup(Scene parentScene, object data)
        {
            ActorPhysicsModelData modelData = data as ActorPhysicsModelData;
            // The model is loaded before base.Setup, so it is already available while the actor is
            // placed on the navmesh.
            Model = SharedSceneData.Content.Load<Model>(modelData.Model);
            base.Setup(parentScene, data);
        }

        public virtual void Update(TimeSpan time)
        {
            RecalculateLighting(NavmeshTriangle);
        }

        public override void Draw()
        {
            ApplyLighting(Model);
            Model.Draw(Transform, ParentScene.View, ParentScene.Projection);
            base.Draw();
        }

    }
}
