using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DorriRio.Presentation.Container.Transition
{
	/// <summary>
	/// Draws its child into Buffer, which a subclass then draws moved or tinted by Progress. When
	/// Progress reaches Duration the transition hands its place in the parent to its child, or to
	/// nothing when it is an exit.
	/// </summary>
	public abstract class BufferTransition : Container
	{
		protected readonly Container Child;
		/// <summary>
		/// A static transition draws its child into the buffer once and shows that picture to the
		/// end; otherwise the child is drawn again every frame.
		/// </summary>
		protected readonly bool StaticTransition;
		protected readonly bool Exit;
		/// <summary>
		/// Set to leave out the time of the first Update: a transition that starts with a slow
		/// load (a new scene) would otherwise lose most of its run to that one frame.
		/// </summary>
		protected bool IgnoreFrame;
		protected readonly TimeSpan Duration = TimeSpan.FromSeconds(0.5);
		protected TimeSpan Progress = TimeSpan.Zero;
		/// <summary>
		/// As large as the back buffer, with the child drawn at its own viewport, so drawing the
		/// buffer at the origin puts the child where it would be without the transition.
		/// </summary>
		protected RenderTarget2D Buffer;
		protected bool BufferDrawn;

		protected BufferTransition(Container child, bool ignoreFrame, bool staticTransition, bool exit)
		{
			Child = child;
			Child.ParentContainer = this;
			IgnoreFrame = ignoreFrame;
			StaticTransition = staticTransition;
			Exit = exit;
		}

		/// <summary>
		/// Expects the theme's SpriteBatch to be begun, and leaves it begun: the batch is ended
		/// around the drawing into the buffer, and the render targets that were set are set again.
		/// </summary>
		public override void Draw(Rectangle viewport)
		{
			SpriteBatch batch = Theme.Theme.Current.SpriteBatch;
			GraphicsDevice device = batch.GraphicsDevice;
			PresentationParameters parameters = device.PresentationParameters;
			if (Buffer == null || Buffer.Width != parameters.BackBufferWidth || Buffer.Height != parameters.BackBufferHeight)
			{
				if (Buffer != null) Buffer.Dispose();
				// Preserved, so that a transition nested inside this one does not clear this
				// buffer when it sets it back.
				Buffer = new RenderTarget2D(device, parameters.BackBufferWidth, parameters.BackBufferHeight, false,
					parameters.BackBufferFormat, parameters.DepthStencilFormat, 0, RenderTargetUsage.PreserveContents);
				BufferDrawn = false;
			}
			if (StaticTransition && BufferDrawn) return;
			RenderTargetBinding[] previous = device.GetRenderTargets();
			batch.End();
			device.SetRenderTarget(Buffer);
			device.Clear(Color.Transparent);
			batch.Begin();
			Child.Draw(viewport);
			batch.End();
			device.SetRenderTargets(previous);
			batch.Begin();
			BufferDrawn = true;
		}

		public override void Resized(Rectangle viewport)
		{
			Child.Resized(viewport);
			// A static picture of the old layout would be wrong now.
			BufferDrawn = false;
		}

		/// <summary>
		/// The hand-over comes last, since after it this transition is out of the tree.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			Child.Update(gameTime);
			if (IgnoreFrame) IgnoreFrame = false;
			else Progress += gameTime.ElapsedGameTime;
			if (Progress < Duration) return;
			Progress = Duration;
			if (Buffer != null) Buffer.Dispose();
			ParentContainer.ChildChanged(this, Exit ? null : Child);
		}
	}
}
