/*
 * Draws a loaded model at the actor's fixed transform, without applying any lighting.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using ActorStaticModelData = DorriRio.Import.ActorStaticModel;

namespace DorriRio
{
    public class ActorStaticModel : ActorStatic
    {
        private Model Model;

        public override void Setup(Scene parentScene, object data)
        {
            ActorStaticModelData modelData = data as ActorStaticModelData;
            // The model asset name comes from the import data, which must be of the static model
            // type.
            Model = SharedSceneData.Content.Load<Model>(modelData.Model);
            base.Setup(parentScene, data);
        }

        public override void Draw()
        {
            Model.Draw(Transform, ParentScene.View, ParentScene.Projection);
            base.Draw();
        }

    }
}
