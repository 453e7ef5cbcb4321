using Microsoft.Xna.Framework;

namespace DorriRio
{
    /// <summary>
    /// An Entity which has sprite-based drawing 
    /// functionality
    /// </summary>
    public interface ISpriteDrawable
    {
        /// <summary>
        /// Draws anything which should be
        /// drawn with the SpriteBatch
        /// </summary>
        void DrawSprites();
    }
}
