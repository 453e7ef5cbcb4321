using Microsoft.Xna.Framework;

namespace DorriRio
{
    public interface IFalloff
    {
        Vector3 GetCenter();

        /// <summary>
        /// Gets the "Falloff" factor along the
        /// given position, to be used
        /// to attenuate a light or other
        /// interaction
        /// </summary>
        float GetFalloff(Vector3 position);

        /// <summary>
        /// Gets the linear falloff
        /// </summary>
        float GetFalloffLinear(Vector3 position);

        float GetRadius(Vector3 position);

        /// <summary>
        /// The squared form allows distance checks to skip the square root.
        /// </summary>
        float GetRadiusSquared(Vector3 position);

        /// <summary>
        /// Reports whether the position lies within the falloff region.
        /// </summary>
        bool GetInside(Vector3 position);

        Vector3 GetNormal(Vector3 position);
    }

    public interface INavmeshCachedFalloff
    {
        /// <summary>
        /// Lets a light hand out its falloff region without exposing the rest of the entity.
        /// </summary>
        IFalloff GetFalloff();
    }
}
