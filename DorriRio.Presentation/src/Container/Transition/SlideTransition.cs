using Microsoft.Xna.Framework;

namespace DorriRio.Presentation.Container.Transition
{
	/// <summary>
	/// Slides the child along Direction, measured in viewports (1, 0 is one viewport width to the
	/// right): an entering child comes from there to its place, an exiting child goes from its
	/// place to there. The child is drawn live, so the buffer is never static.
	/// </summary>
	public class SlideTransition : BufferTransition
	{
		protected readonly Vector2 Direction;

		public SlideTransition(Vector2 direction, Container child, bool ignoreFrame, bool exit)
			: base(child, ignoreFrame, false, exit)
		{
			Direction = direction;
		}

		public override void Draw(Rectangle viewport)
		{
			base.Draw(viewport);
			float progress = (float)(Progress.TotalSeconds / Duration.TotalSeconds);
			float distance = Exit ? progress : 1 - progress;
			Vector2 offset = Direction * new Vector2(viewport.Width, viewport.Height) * distance;
			Theme.Theme.Current.SpriteBatch.Draw(Buffer, new Vector2((int)offset.X, (int)offset.Y), Color.White);
		}
	}
}
