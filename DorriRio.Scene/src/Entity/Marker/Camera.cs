/*
 * A camera marker entity keeps its import data and turns it into a CameraViewpoint on request.
 * GetByName scans the scene's entities in order and returns the first Camera with the given name,
 * throwing InvalidOperationException when none matches.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace DorriRio.Scene.Entity.Marker
{
    public class Camera : Entity, IViewpoint
    {
        public DorriRio.Import.Camera Data;

        public override void Setup(Scene parentScene, object data)
        {
            this.Data = data as DorriRio.Import.Camera;
            base.Setup(parentScene, data);
        }

        public CameraViewpoint GetCamera(Viewport viewport, TimeSpan time)
        {
            var m = Data.Marker.GetMatrix();
            // The eye sits at the marker's translation and looks one unit along the matrix's Down
            // axis, with world up.
            return new CameraViewpoint(Data.FOV, viewport, Data.Near, Data.Far, m.Translation, m.Translation + m.Down, Vector3.Up);
        }

        public static Camera GetByName(Scene parentScene, string name)
        {
            foreach (var e in parentScene.Entities)
                if (e is Camera)
                    if ((e as Camera).Data.Name == name)
                        return e as Camera;

            throw new InvalidOperationException("Could not find a Camera with the name " + name + ".");
        }
    }
}
