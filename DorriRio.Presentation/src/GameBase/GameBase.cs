using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DorriRio.Presentation.GameBase
{
	/// <summary>
	/// The window and its graphics device.
	/// </summary>
	public abstract class GameBase : Microsoft.Xna.Framework.Game
	{
		public readonly GraphicsDeviceManager Manager;

		protected GameBase()
		{
			Manager = new GraphicsDeviceManager(this);
			// Transitions set a buffer as the render target in the middle of a frame. Setting the
			// back buffer again would clear it unless it keeps its contents, and what was drawn
			// under the transition would be lost.
			Manager.PreparingDeviceSettings += (sender, e) =>
				e.GraphicsDeviceInformation.PresentationParameters.RenderTargetUsage = RenderTargetUsage.PreserveContents;
			Content.RootDirectory = "Content";
		}
	}
}
