using Microsoft.Xna.Framework;
using DorriRio.Presentation.Controller;

namespace DorriRio.Presentation.Container.Wrapper
{
	/// <summary>
	/// The top of the tree: the parent that a window hands its place to, and the one that turns
	/// the pointer into presses and drags.
	/// </summary>
	public class RootContainer : Container
	{
		public Container Child { get; protected set; }
		protected bool ChildResized;
		/// <summary>
		/// The viewport of the last Resized; Draw compares against it to see the window change.
		/// </summary>
		protected Rectangle Viewport = Rectangle.Empty;
		/// <summary>
		/// What the current press landed on, if it takes drags.
		/// </summary>
		protected IDraggableContainer Dragged;

		public RootContainer(Container child)
		{
			Child = child;
			Child.ParentContainer = this;
		}

		/// <summary>
		/// A new child, or a window of another size, is laid out again before it is drawn.
		/// </summary>
		public override void Draw(Rectangle viewport)
		{
			if (ChildResized || viewport != Viewport) Resized(viewport);
			Child.Draw(viewport);
		}

		public override void Resized(Rectangle viewport)
		{
			Viewport = viewport;
			ChildResized = false;
			Child.Resized(viewport);
		}

		public override void Update(GameTime gameTime)
		{
			Child.Update(gameTime);
		}

		public override Container Click(Rectangle viewport, Point mouse)
		{
			return Child.Click(viewport, mouse);
		}

		public override void ChildChanged(Container child, Container to)
		{
			if (child != Child)
			{
				base.ChildChanged(child, to);
				return;
			}
			Child = to;
			Child.ParentContainer = this;
			ChildResized = true;
		}

		/// <summary>
		/// Clicks once at the start of a press, sends the pointer's movement while it is held to
		/// what that click returned if it takes drags, and tells it when the press ends.
		/// </summary>
		public void Input(IController controller, Rectangle viewport)
		{
			switch (controller.GetState())
			{
				case ControllerState.ImmediateClick:
					Dragged = Click(viewport, controller.GetMouse()) as IDraggableContainer;
					break;
				case ControllerState.Trackball:
					Vector2 drag = controller.GetTrackball();
					if (Dragged != null && drag != Vector2.Zero) Dragged.DragUpdate(drag);
					break;
				default:
					if (Dragged != null) Dragged.DragFinished();
					Dragged = null;
					break;
			}
		}
	}
}
