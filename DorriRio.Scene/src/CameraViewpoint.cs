/*
 * Builds a fixed camera snapshot. The constructor stores its inputs and derives the projection,
 * view and combined matrices and the unit direction vectors, so any camera change means creating a
 * new instance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace DorriRio.Scene
{
	public class CameraViewpoint
	{
		public readonly float FOV;
		public readonly float AspectRatio;
		public readonly float Scale;
		public readonly Viewport Viewport;
		public readonly float Near;
		public readonly float Far;
		public readonly Vector3 Camera;
		public readonly Vector3 Target;
		public readonly Vector3 Up;
		public readonly Matrix Projection;
		public readonly Matrix View;
		public readonly Matrix ViewProjection;
		public readonly Vector3 Down;
		public readonly Vector3 Forward;
		public readonly Vector3 Backward;
		public readonly Vector3 Right;
		public readonly Vector3 Left;
		
		public CameraViewpoint(float fOV, Viewport viewport, float near, float far, Vector3 camera, Vector3 target, Vector3 up)
		{
			Viewport = viewport;
			FOV = fOV;
			AspectRatio = viewport.AspectRatio;
			// Viewport height divided by the sine of the field of view, given in degrees. At 90
			// degrees the sine is 1, so Scale equals the height.
			Scale = viewport.Height / (float)Math.Sin(MathHelper.ToRadians(fOV));
			Near = near;
			Far = far;
			Camera = camera;
			Target = target;
			Up = up.SafeNormalize();
			Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(FOV), AspectRatio, Near, Far);
			View = Matrix.CreateLookAt(Camera, Target, Up);
			ViewProjection = View * Projection;
			Forward = (Target - Camera).SafeNormalize();
			// If Forward is parallel to Up, the cross product is zero and SafeNormalize yields
			// Vector3.Up.
			Right = Vector3.Cross(Forward, Up).SafeNormalize();
			Left = -Right;
			Down = -Up;
			Backward = -Forward;
		}
	}
}
