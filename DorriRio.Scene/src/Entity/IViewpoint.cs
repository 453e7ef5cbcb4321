using System;
using Microsoft.Xna.Framework.Graphics;

namespace DorriRio.Scene.Entity
{
	/// <summary>
	/// Something a view can look from; time is what has passed since the view last asked.
	/// </summary>
	public interface IViewpoint
	{
		CameraViewpoint GetCamera(Viewport viewport, TimeSpan time);
	}
}
