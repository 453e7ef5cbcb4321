using Microsoft.Xna.Framework;

namespace DorriRio
{
    /// <summary>
    /// An entity, which represents a "game object"
    /// or object existing in the game world for a given
    /// Scene
    /// </summary>
    public interface IEntity
    {
        /// <summary>
        /// Performs setup on an entity, 
        /// readying it for the game
        /// </summary>
        void Setup(Scene parent, object data);

        /// <summary>
        /// Informs the Entity that the scene
        /// is ready, to allow initialization that depends
        /// on cross-referencing other entities
        /// </summary>
        void Started();

        /// <summary>
        /// Returns the scene passed to Setup.
        /// </summary>
        Scene GetParentScene();
    }
}
