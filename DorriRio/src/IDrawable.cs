using Microsoft.Xna.Framework;

namespace DorriRio
{
    /// <summary>
    /// Defines an interface for a component 
    /// which is able to draw geometry managed
    /// by a Scene
    /// </summary>
    public interface IDrawable
    {
        /// <summary>
        /// Performs drawing of the geometry
        /// managed by this component, typically
        /// stored as a Model
        /// </summary>
        void Draw();
    }
}
