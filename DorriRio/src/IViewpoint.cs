using System;
using Microsoft.Xna.Framework;

namespace DorriRio
{
    /// <summary>
    /// Defines an interface for a class which serves as a view point
    /// for the scene, generating camera views for rendering at a given time
    /// </summary>
    public interface IViewpoint
    {
        /// <summary>
        /// Requests the view and projection matrix, which determines how the viewer's
        /// perspective is projected to the scene graph.
        /// </summary>
        /// <param name="time">Amount of time that has passed since the thing was last updated.</param>
        CameraViewpoint Camera(TimeSpan time);
    }
}
