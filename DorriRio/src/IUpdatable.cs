using System;
using Microsoft.Xna.Framework;

namespace DorriRio
{
    /// <summary>
    /// Defines an interface for a component
    /// in the scene which is able to receive periodic updates
    /// </summary>
    public interface IUpdatable
    {
        /// <summary>
        /// Requests an update on this component,
        /// to trigger time-based behavior, per-frame.
        /// </summary>
        void Update(TimeSpan time);
    }
}
