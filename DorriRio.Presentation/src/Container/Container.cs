using Microsoft.Xna.Framework;

namespace DorriRio.Presentation.Container
{
	/// <summary>
	/// A part of the screen. The parent hands each child its viewport on every call, so a child
	/// keeps no position of its own, and a child that leaves asks its parent to put another
	/// container (or nothing) in its place through ChildChanged.
	/// </summary>
	public abstract class Container
	{
		public Container ParentContainer { get; set; }

		public abstract void Draw(Rectangle viewport);

		/// <summary>
		/// Called before the first draw in a viewport of a new size; layout that is costly to work
		/// out belongs here rather than in Draw.
		/// </summary>
		public virtual void Resized(Rectangle viewport)
		{
		}

		public virtual void Update(GameTime gameTime)
		{
		}

		/// <summary>
		/// Returns the container that took the press, or null when nothing did.
		/// </summary>
		public virtual Container Click(Rectangle viewport, Point mouse)
		{
			return null;
		}

		/// <summary>
		/// Puts <paramref name="to"/> in the place of <paramref name="child"/>. A container that
		/// does not hold that child has nothing to replace.
		/// </summary>
		public virtual void ChildChanged(Container child, Container to)
		{
		}
	}
}
