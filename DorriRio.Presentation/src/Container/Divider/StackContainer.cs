/*
 * Draws two children over the same viewport, with B on top of A, and sends clicks only to B. A
 * pending resize flag for each child is applied at the next Draw.
 */
using Microsoft.Xna.Framework;

namespace DorriRio.Presentation.Container.Divider
{
	public class StackContainer : DividerContainer
	{
		public override void Draw(Rectangle viewport)
		{
			if (AResized) A.Resized(viewport);
			if (BResized) B.Resized(viewport);
			AResized = false;
			BResized = false;
			A.Draw(viewport);
			B.Draw(viewport);
		}

		public override void Resized(Rectangle viewport)
		{
			A.Resized(viewport);
			B.Resized(viewport);
			AResized = false;
			BResized = false;
		}

		/// <summary>
		/// When a change leaves one slot empty, the stack gives its remaining child to its own
		/// parent to take its place.
		/// </summary>
		public override void ChildChanged(Container child, Container to)
		{
			base.ChildChanged(child, to);
			if (A == null)
			{
				ParentContainer.ChildChanged(this, B);
				return;
			}
			if (B == null)
			{
				ParentContainer.ChildChanged(this, A);
				return;
			}
		}

		public override Container Click(Rectangle viewport, Microsoft.Xna.Framework.Point mouse)
		{
			return B.Click(viewport, mouse);
		}

		public StackContainer(Container a, Container b) : base(a, b) { }
	}
}
