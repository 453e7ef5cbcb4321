using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DorriRio.Presentation.Controller;
using DorriRio.Presentation.Container.Wrapper;
using ThemeBase = DorriRio.Presentation.Theme.Theme;

namespace DorriRio.Presentation.GameBase
{
	/// <summary>
	/// Shows Root over the whole window, with the theme's message above it, and routes the mouse
	/// to Root. A subclass sets Theme in its constructor and Root in LoadContent, after the base
	/// LoadContent has loaded the theme.
	/// </summary>
	public abstract class Game : GameBase
	{
		/// <summary>
		/// Setting it makes it the Current theme.
		/// </summary>
		public ThemeBase Theme
		{
			get { return ThemeBase.Current; }
			set { ThemeBase.Current = value; }
		}

		public RootContainer Root;

		/// <summary>
		/// True until the first LoadContent has run; LoadContent can run again when the device's
		/// content is lost, and a subclass builds its one-time things only on the first.
		/// </summary>
		public bool FirstRun { get; private set; } = true;

		protected Game()
		{
			IsMouseVisible = true;
			ControllerManager.GlobalController = new Controller.Controller(this);
		}

		/// <summary>
		/// Loads the theme's atlas, font and message underlay on every run, since the device that
		/// they belong to may be new.
		/// </summary>
		protected override void LoadContent()
		{
			Theme.Load(Content, GraphicsDevice);
			FirstRun = false;
			base.LoadContent();
		}

		protected override void Update(GameTime gameTime)
		{
			IController controller = ControllerManager.GlobalController;
			controller.Update(gameTime);
			// A press that closes the theme's message goes no further.
			if (controller.GetState() == ControllerState.ImmediateClick && Theme.DismissMessage()) controller.Drop();
			Root.Input(controller, GraphicsDevice.PresentationParameters.Bounds);
			Root.Update(gameTime);
			base.Update(gameTime);
		}

		/// <summary>
		/// Root is drawn inside one Begin and End of the theme's SpriteBatch; a container that
		/// needs the device to itself (a scene, a transition's buffer) ends the batch and begins
		/// it again with the default settings. Passing the window's size every frame is how Root
		/// learns that the window was resized.
		/// </summary>
		protected override void Draw(GameTime gameTime)
		{
			Rectangle window = GraphicsDevice.PresentationParameters.Bounds;
			GraphicsDevice.Clear(Color.Black);
			Theme.SpriteBatch.Begin();
			Root.Draw(window);
			Theme.DrawMessage(window);
			Theme.SpriteBatch.End();
			base.Draw(gameTime);
		}
	}
}
