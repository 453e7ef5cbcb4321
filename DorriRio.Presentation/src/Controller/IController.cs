/*
 * Defines the controller states and two interfaces: IController, the input surface the game reads,
 * and IPointerController, the raw pointer source with position, button, screen size and zoom step
 * that MousePointer implements.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Point = Microsoft.Xna.Framework.Point;
using Microsoft.Xna.Framework;
using Rectangle = Microsoft.Xna.Framework.Rectangle;

namespace DorriRio.Presentation.Controller
{
	public enum ControllerState
	{
		Idle,
		ImmediateClick,
		OkButton,
		CancelButton,
		Trackball,
		Click,
		Flick
	}

	public interface IController
	{
		void Update(GameTime gameTime);
		ControllerState GetState();
		Point GetMouse();
		Vector2 GetNormalizedMouse(Viewport within);
		Vector2 GetTrackball();
		Vector2 GetFlick();
		void DrawIcon(ControllerState icon, Rectangle where);
		float GetZoomDelta();
		void Drop();
	}

	public interface IPointerController
	{
		void Update();
		int GetScreenWidth();
		int GetScreenHeight();
		Point GetPointerPosition();
		bool GetPointerClick();
		float GetZoomDelta();
	}
}
