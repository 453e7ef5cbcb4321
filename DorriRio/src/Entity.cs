/*
 * Base scene object that stores its owning scene and can create components by class name, passing
 * each one itself and its import data.
 */
using System;

using Microsoft.Xna.Framework;

using Component = DorriRio.Import.Component;

namespace DorriRio
{
    public class Entity : IEntity
    {

        protected Scene ParentScene;

        public virtual void Setup(Scene parentScene, object data)
        {
            ParentScene = parentScene;
        }

        public virtual void Started()
        {
        }

        public Scene GetParentScene()
        {
            return ParentScene;
        }

        /// <summary>
        /// Spawns a single component.
        /// </summary>
        public virtual IComponent SpawnComponent(Component component)
        {
            // The game's own type lookup comes first, and Type.GetType is the fallback. A name
            // neither one resolves leaves type null and makes CreateInstance throw.
            Type type = SharedSceneData.GetTypeFromGame(component.ClassName);
            if (type == null)
                type = Type.GetType(component.ClassName);
            IComponent comp = Activator.CreateInstance(type) as IComponent;
            comp.Setup(this, component);
            return comp;
        }

    }
}
