/*
 * Polls the mouse once per Update and keeps the position, the left-button state and a zoom factor
 * from the scroll wheel until the next Update.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Point = Microsoft.Xna.Framework.Point;

namespace DorriRio.Presentation.Controller
{
	public class MousePointer : IPointerController
	{
		protected GameBase.GameBase Game;
		protected Point MousePosition = new Point();
		protected bool Clicked = false;
		protected float ZoomDelta = 1;
		protected int ScrollWheelPrevious;

		public MousePointer(GameBase.GameBase game)
		{
			Game = game;
			// Starting from the current wheel value keeps the first Update from reading earlier
			// scrolling as a zoom.
			ScrollWheelPrevious = Mouse.GetState().ScrollWheelValue;
		}

		public void Update() {
			MouseState mouse = Mouse.GetState();
			// Presses are ignored while the game window is inactive.
			if (Game.IsActive && mouse.LeftButton == ButtonState.Pressed) Clicked = true;
			else Clicked = false;
			MousePosition = new Point(mouse.X, mouse.Y);
			int previous = ScrollWheelPrevious;
			ScrollWheelPrevious = mouse.ScrollWheelValue;
			// Zoom is a per-poll factor: wheel up gives 1.25, wheel down 0.8 and no change 1.
			ZoomDelta = 1;
			if (mouse.ScrollWheelValue > previous) ZoomDelta = 1.25F;
			if (mouse.ScrollWheelValue < previous) ZoomDelta = 1/1.25F;
		}

		public Point GetPointerPosition()
		{
			return MousePosition;
		}

		public bool GetPointerClick()
		{
			return Clicked;
		}

		public int GetScreenWidth()
		{
			return Game.Manager.GraphicsDevice.Viewport.Width;
		}

		public int GetScreenHeight()
		{
			return Game.Manager.GraphicsDevice.Viewport.Height;
		}

		public float GetZoomDelta()
		{
			return ZoomDelta;
		}
	}
}
