using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DorriRio.Presentation.Theme;
using DorriRio.Scene.Entity;
using System;

namespace DorriRio.Scene
{
	public class Container : Presentation.Container.Container
	{
		public readonly Scene Scene;
		public IViewpoint Viewpoint;

		public CameraViewpoint CameraViewpoint = new CameraViewpoint(70.0f, default(Viewport), 1f, 1024f, Vector3.Zero, Vector3.Forward, Vector3.Up);

		public Container(Scene scene, IViewpoint viewpoint)
		{
			this.Scene = scene;
			this.Viewpoint = viewpoint;
		}

		public override void Draw(Rectangle viewport)
		{
			// The 2D sprite batch is ended so the 3D scene can set its own render state, then
			// restarted for the remaining UI.
			Theme.Current.SpriteBatch.End();
			Viewport sceneViewport = new Viewport(viewport);
			// Without a viewpoint the last camera, initially the default one, is reused; the default
			// one has no viewport, and so no aspect ratio, until it takes the first one it is drawn in.
			if (Viewpoint != null) CameraViewpoint = Viewpoint.GetCamera(sceneViewport, TimeSpan.Zero);
			else if (CameraViewpoint.AspectRatio == 0) CameraViewpoint = new CameraViewpoint(CameraViewpoint.FOV, sceneViewport, CameraViewpoint.Near, CameraViewpoint.Far, CameraViewpoint.Camera, CameraViewpoint.Target, CameraViewpoint.Up);
			Scene.Draw(sceneViewport, CameraViewpoint);
			Theme.Current.SpriteBatch.Begin();
		}

		public override void Resized(Rectangle viewport)
		{
		}

		public override void Update(GameTime gameTime)
		{
		}

		public override Presentation.Container.Container Click(Rectangle viewport, Point mouse)
		{
			return null;
		}
	}
}
