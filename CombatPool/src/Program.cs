using System;

namespace CombatPool
{
	public static class Program
	{
		/// <summary>
		/// The start: creates the game and runs it until its window closes or Quit is pressed.
		/// </summary>
		[STAThread]
		public static void Main ()
		{
			using (Game game = new Game ())
				game.Run ();
		}
	}
}
