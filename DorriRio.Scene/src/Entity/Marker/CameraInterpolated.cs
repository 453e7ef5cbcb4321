/*
 * Camera entity that follows a named scene camera with exponential damping. Setup converts the
 * named camera's marker matrix to CameraData and starts Current there, so there is no initial
 * glide. Each Update moves Current toward Target, and GetCamera builds a viewpoint from Current
 * for any viewport. SetTarget switches to another camera, and later updates glide to it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace DorriRio.Scene.Entity.Marker
{
	public class CameraInterpolated : Entity, IUpdatable, IViewpoint
	{
		protected CameraData Current;
		protected CameraData Target;
		public void SetTarget(string name)
		{
			Target = (CameraData)Camera.GetByName(ParentScene, name);
		}
		/// <summary>
		/// Fraction of the gap to Target left after one second: with 0.6, one second leaves 60% and
		/// two leave 36%, the same however the time is split into updates.
		/// </summary>
		protected float Damping = 0.6f;

		public virtual void Update(TimeSpan time)
		{
			Current = CameraData.Damp(Target, Current, Damping, time);
		}

		public struct CameraData
		{
			public float Near;
			public float Far;
			public Vector3 Eye;
			public Vector3 Target;
			public Vector3 Up;
			public float FOV;

			public static CameraData Damp(CameraData target, CameraData current, float damping, TimeSpan elapsed)
			{
				// Returns current at interpolator 1, so a zero elapsed time leaves current
				// unchanged.
				return Lerp(target, current, (float)Math.Pow(damping, elapsed.TotalSeconds));
			}

			public static CameraData Lerp(CameraData start, CameraData end, float interpolator)
			{
				return new CameraData(
					MathHelper.Lerp(start.FOV, end.FOV, interpolator),
					MathHelper.Lerp(start.Near, end.Near, interpolator),
					MathHelper.Lerp(start.Far, end.Far, interpolator),
					Vector3.Lerp(start.Eye, end.Eye, interpolator),
					Vector3.Lerp(start.Target, end.Target, interpolator),
					Vector3.Lerp(start.Up, end.Up, interpolator)
				);
			}

			public CameraData(float fov, float near, float far, Vector3 eye, Vector3 target, Vector3 up)
			{
				this.FOV = fov;
				this.Near = near;
				this.Far = far;
				this.Eye = eye;
				this.Target = target;
				this.Up = up;
			}

			public static explicit operator CameraData(Camera input)
			{
				Matrix matrix = input.Data.Marker.GetMatrix();
				// The camera looks from the marker's origin along its local down axis, with its
				// forward axis as up.
				return new CameraData(input.Data.FOV, input.Data.Near, input.Data.Far, matrix.Translation, matrix.Translation + matrix.Down, matrix.Forward);
			}
		}

		public CameraViewpoint GetCamera(Viewport viewport, TimeSpan time)
		{
			return new CameraViewpoint(Current.FOV, viewport, Current.Near, Current.Far, Current.Eye, Current.Target, Current.Up);
		}

		public override void Setup(Scene parentScene, object data)
		{
			base.Setup(parentScene, data);
			SetTarget(data as string);
			Current = Target;
		}
	}
}
