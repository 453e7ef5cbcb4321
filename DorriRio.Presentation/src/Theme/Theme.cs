using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using DorriRio.Presentation.Container.Text;

namespace DorriRio.Presentation.Theme
{
	/// <summary>
	/// The look of the interface: the atlas that the frames come from, the font, the colors and
	/// the sizes. A game makes one subclass and sets it as Current (GameBase.Game.Theme does), and
	/// every container draws with Current.
	/// </summary>
	public abstract class Theme
	{
		public static Theme Current { get; set; }

		/// <summary>
		/// Asset names, loaded through the game's Content.
		/// </summary>
		protected abstract string Atlas { get; }
		protected abstract string FontFile { get; }
		protected abstract string MessageUnderlayFile { get; }

		public abstract MenuSprite WindowBorder { get; }
		public abstract MenuSprite ButtonBorder { get; }
		public abstract MenuSprite ActiveBorder { get; }
		public abstract MenuSprite ItemBorder { get; }

		public virtual Color ButtonTextColor
		{
			get { return Color.Black; }
		}

		public virtual Color TextColor
		{
			get { return Color.White; }
		}

		/// <summary>
		/// The space between grid cells, in atlas pixels.
		/// </summary>
		public virtual int GridSpacing
		{
			get { return 0; }
		}

		public virtual float GlobalScale
		{
			get { return 1; }
		}

		/// <summary>
		/// The factor from atlas pixels to screen pixels. It is GlobalScale alone: every size that
		/// the theme and its callers give (outlines, margins, spacing, a toolbar's height) is in
		/// atlas pixels, and one fixed factor keeps the layout independent of the window, so it
		/// can be worked out without a device. A theme that wants to follow the window can do so
		/// in its GlobalScale.
		/// </summary>
		public float Scale
		{
			get { return GlobalScale; }
		}

		/// <summary>
		/// These stay null until Load.
		/// </summary>
		public SpriteBatch SpriteBatch { get; private set; }
		public Texture2D Texture { get; private set; }
		public SpriteFont Font { get; private set; }
		protected Texture2D MessageUnderlay;

		protected string Message;
		protected bool MessageUntilClicked;

		/// <summary>
		/// Shows <paramref name="message"/> over the game; null takes it away. With
		/// <paramref name="untilClicked"/> the next press closes it (and goes no further);
		/// otherwise it stays until the next SetMessage. It needs no content, so it may be called
		/// before Load.
		/// </summary>
		public void SetMessage(string message, bool untilClicked)
		{
			Message = message;
			MessageUntilClicked = untilClicked;
		}

		/// <summary>
		/// Closes a message that waits for a press; true when there was one.
		/// </summary>
		internal bool DismissMessage()
		{
			if (Message == null || !MessageUntilClicked) return false;
			Message = null;
			return true;
		}

		internal void Load(ContentManager content, GraphicsDevice device)
		{
			SpriteBatch = new SpriteBatch(device);
			Texture = content.Load<Texture2D>(Atlas);
			Font = content.Load<SpriteFont>(FontFile);
			MessageUnderlay = content.Load<Texture2D>(MessageUnderlayFile);
		}

		/// <summary>
		/// The underlay over the whole viewport and the message centred on it. Expects the
		/// SpriteBatch to be begun.
		/// </summary>
		internal void DrawMessage(Rectangle viewport)
		{
			if (Message == null) return;
			SpriteBatch.Draw(MessageUnderlay, viewport, Color.White);
			TextContainer.DrawText(Message, TextColor, viewport, TextContainer.HorizontalAlign.Center, TextContainer.VerticalAlign.Center);
		}
	}
}
