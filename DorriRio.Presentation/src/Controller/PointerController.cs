using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DorriRio.Presentation.Controller
{
	/// <summary>
	/// Turns a pointer's position and button into controller states: ImmediateClick on the update
	/// that a press starts, Trackball while it is held, and on release Click if the pointer was
	/// still or Flick if it was moving; Idle otherwise.
	/// </summary>
	public abstract class PointerController
	{
		protected readonly IPointerController Pointer;
		protected ControllerState State = ControllerState.Idle;
		protected Point Position;
		/// <summary>
		/// The pointer's movement since the previous update.
		/// </summary>
		protected Point Movement;
		/// <summary>
		/// Set by Drop: the rest of the current press is ignored.
		/// </summary>
		protected bool Dropped;

		protected PointerController(IPointerController pointer)
		{
			Pointer = pointer;
		}

		public void Update(GameTime gameTime)
		{
			Pointer.Update();
			Point position = Pointer.GetPointerPosition();
			Movement = position - Position;
			Position = position;
			bool down = Pointer.GetPointerClick();
			if (!down) Dropped = false;
			bool held = State == ControllerState.ImmediateClick || State == ControllerState.Trackball;
			if (Dropped) State = ControllerState.Idle;
			else if (down) State = held ? ControllerState.Trackball : ControllerState.ImmediateClick;
			else if (held) State = Movement == Point.Zero ? ControllerState.Click : ControllerState.Flick;
			else State = ControllerState.Idle;
		}

		public ControllerState GetState()
		{
			return State;
		}

		public Point GetMouse()
		{
			return Position;
		}

		/// <summary>
		/// The pointer's position in <paramref name="within"/>, from 0 at its left or top edge to 1
		/// at its right or bottom edge.
		/// </summary>
		public Vector2 GetNormalizedMouse(Viewport within)
		{
			return new Vector2((Position.X - within.X) / (float)within.Width, (Position.Y - within.Y) / (float)within.Height);
		}

		/// <summary>
		/// The movement of a held press since the previous update.
		/// </summary>
		public Vector2 GetTrackball()
		{
			return State == ControllerState.Trackball ? Movement.ToVector2() : Vector2.Zero;
		}

		/// <summary>
		/// The movement of the last update of a press that was let go while moving.
		/// </summary>
		public Vector2 GetFlick()
		{
			return State == ControllerState.Flick ? Movement.ToVector2() : Vector2.Zero;
		}

		public float GetZoomDelta()
		{
			return Pointer.GetZoomDelta();
		}

		/// <summary>
		/// Lets go of the current press: the controller stays Idle until the pointer is released.
		/// </summary>
		public void Drop()
		{
			Dropped = true;
			State = ControllerState.Idle;
		}
	}
}
