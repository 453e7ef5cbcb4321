/*
 * Mouse-driven controller: it passes a MousePointer built from the game to the PointerController
 * base, and DrawIcon always throws NotImplementedException.
 */
using System;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Point = Microsoft.Xna.Framework.Point;
using Microsoft.Xna.Framework;
using Rectangle = Microsoft.Xna.Framework.Rectangle;

namespace DorriRio.Presentation.Controller
{
	public class Controller : PointerController, IController
	{

		public void DrawIcon(ControllerState icon, Rectangle where) { 
					throw new NotImplementedException("Drawing icons for Windows is not yet supported.");
		}

		public Controller(GameBase.GameBase game) : base(new MousePointer(game))
		{
		}
	}
}
