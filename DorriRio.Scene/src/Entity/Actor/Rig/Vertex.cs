/*
 * A rig vertex records its rig-local position, its world position from the rig's transform at
 * construction, and its material from the scene's manager. It also hooks an empty Update into the
 * scene's ToUpdate event. Dispose removes that handler; until then, the scene's event keeps a
 * delegate to the vertex.
 */
using System;
using Microsoft.Xna.Framework;

namespace DorriRio.Scene.Entity.Actor.Rig
{
    public class Vertex : IDisposable
    {
        public NavmeshTriangle NavmeshTriangle { get; protected set; }
        public Vector3 Location { get; protected set; }
        public Vector3 PreviousLocation { get; protected set; }
        public Vector3 LocalLocation { get; protected set; }
        public Vector3 Velocity { get; protected set; }

        public readonly CachedMaterial Material;
        public readonly Rig ParentRig;

        public virtual void Dispose()
        {
            ParentRig.ParentScene.ToUpdate -= Update;
        }

        protected void Update(TimeSpan time)
        {

        }

        public Vertex(DorriRio.Import.RigVertex basedOn, Rig parentRig)
        {
            ParentRig = parentRig;
            LocalLocation = basedOn.Location;
            this.Location = Vector3.Transform(basedOn.Location, ParentRig.Transform);
            // Starts equal to Location, so the vertex begins with no movement.
            this.PreviousLocation = this.Location;
            Material = ParentRig.ParentScene.MaterialManager.GetMaterial(basedOn.Material);
            ParentRig.ParentScene.ToUpdate += Update;
        }
    }
}
