/*
 * Holds one process-wide IController in a static field, which stays null until some code assigns
 * it.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Point = Microsoft.Xna.Framework.Point;
using Microsoft.Xna.Framework;
using Rectangle = Microsoft.Xna.Framework.Rectangle;

namespace DorriRio.Presentation.Controller
{
	public static class ControllerManager
	{
		public static IController GlobalController;
	}
}
