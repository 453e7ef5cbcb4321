/*
 * Each Viewpoint keeps a fader and registers itself weakly with the static Manager and strongly
 * with its scene's AudioViewpoints. Manager.Update drops collected entries. It then makes four
 * passes over the live viewpoints: clear each scene's AudioCompleted flag, reset a scene's handles
 * once, have every viewpoint calculate its scene's handles, and apply each scene's handles once.
 * The flag keeps a scene shared by several viewpoints from being reset or applied twice.
 */
using System;
using System.Collections.Generic;

namespace DorriRio.Scene.Audio
{
    public class Viewpoint
    {
        public readonly Scene Into;
        public CameraViewpoint From = new CameraViewpoint(70.0f, new Microsoft.Xna.Framework.Graphics.Viewport(), 1.0f, 1024.0f,
            Microsoft.Xna.Framework.Vector3.Zero, Microsoft.Xna.Framework.Vector3.Forward, Microsoft.Xna.Framework.Vector3.Up);
        public float Fader = 0.0f;

        public readonly TimeSpan FadeTime = TimeSpan.FromSeconds(.3f);
        protected TimeSpan FadeProgress = TimeSpan.Zero;
        public bool FadeOut = false;

        public Viewpoint(Scene into)
        {
            Into = into;
            Manager.Viewpoints.Add(new WeakReference(this));
            Into.AudioViewpoints.Add(this);
        }

        public void Update(TimeSpan elapsed)
        {
            if (FadeOut)
            {
                FadeProgress -= elapsed;
                if (FadeProgress < TimeSpan.Zero)
                    FadeProgress = TimeSpan.Zero;
            }
            else
            {
                FadeProgress += elapsed;
                if (FadeProgress > FadeTime)
                    FadeProgress = FadeTime;
            }

            // FadeProgress stays clamped to [0, FadeTime], so Fader runs from 0 to 0.6; for
            // example, 0.15 s into a fade-in gives 0.15 / 0.3 * 0.6 = 0.3.
            Fader = (float)(FadeProgress.TotalSeconds / FadeTime.TotalSeconds) * 0.6f; // this is the global volume setting.
        }
    }

    public static class Manager
    {
        public static List<WeakReference> Viewpoints = new List<WeakReference>();

        public static void Update(TimeSpan elapsed)
        {
            // first collect viewpoints
            var liveViewpoints = new List<Viewpoint>();
            // The index only advances when an entry is kept, because RemoveAt shifts the next
            // entry into slot i.
            for (int i = 0; i < Viewpoints.Count; )
            {
                var target = Viewpoints[i].Target;
                if (target != null)
                {
                    liveViewpoints.Add(target as Viewpoint);
                    i++;
                }
                else
                    Viewpoints.RemoveAt(i);
            }

            // reset completion
            foreach (var viewpoint in liveViewpoints)
            {
                var scene = viewpoint.Into;
                scene.AudioCompleted = false;
            }

            // reset handles
            foreach (var viewpoint in liveViewpoints)
            {
                var scene = viewpoint.Into;
                // The first viewpoint to reach a scene resets its handles and sets the flag, so
                // later viewpoints into the same scene skip it.
                if (!scene.AudioCompleted)
                {
                    foreach (var handle in scene.AudioHandles)
                    {
                        handle.Reset();
                    }
                    scene.AudioCompleted = true;
                }
            }

            // calculate handles
            foreach (var viewpoint in liveViewpoints)
            {
                var scene = viewpoint.Into;
                foreach(var handle in scene.AudioHandles)
                {
                    // This runs for every viewpoint, so a scene seen by two viewpoints gets two
                    // Calculate calls per handle between its single Reset and Apply.
                    handle.Calculate(viewpoint);
                }
            }

            // apply handles
            foreach (var viewpoint in liveViewpoints)
            {
                var scene = viewpoint.Into;
                if (scene.AudioCompleted)
                {
                    foreach (var handle in scene.AudioHandles)
                    {
                        handle.Apply();
                    }

                    scene.AudioCompleted = false;
                }
            }
        }
    }
}
