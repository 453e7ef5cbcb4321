using Microsoft.Xna.Framework;

namespace DorriRio.Presentation.Container.Divider
{
	/// <summary>
	/// Two children, A and B, either of which may be null (an empty part of the screen). Split
	/// decides which part of the viewport each gets; by default both get all of it.
	/// </summary>
	public abstract class DividerContainer : Container
	{
		public Container A { get; protected set; }
		public Container B { get; protected set; }

		/// <summary>
		/// Set while a child still needs a Resized before its next draw: every child when the
		/// divider is made, and a child put in by ChildChanged.
		/// </summary>
		protected bool AResized = true;
		protected bool BResized = true;

		protected DividerContainer(Container a, Container b)
		{
			A = a;
			B = b;
			if (A != null) A.ParentContainer = this;
			if (B != null) B.ParentContainer = this;
		}

		protected virtual void Split(Rectangle viewport, out Rectangle a, out Rectangle b)
		{
			a = viewport;
			b = viewport;
		}

		public override void Draw(Rectangle viewport)
		{
			Rectangle a, b;
			Split(viewport, out a, out b);
			DrawPart(A, ref AResized, a);
			DrawPart(B, ref BResized, b);
		}

		static void DrawPart(Container part, ref bool resized, Rectangle viewport)
		{
			if (part == null) return;
			if (resized)
			{
				part.Resized(viewport);
				resized = false;
			}
			part.Draw(viewport);
		}

		public override void Resized(Rectangle viewport)
		{
			Rectangle a, b;
			Split(viewport, out a, out b);
			if (A != null) A.Resized(a);
			if (B != null) B.Resized(b);
			AResized = false;
			BResized = false;
		}

		/// <summary>
		/// A child's Update may hand its place to another container, so B is read only after A
		/// has updated.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			if (A != null) A.Update(gameTime);
			if (B != null) B.Update(gameTime);
		}

		/// <summary>
		/// B is drawn last, so where the parts overlap B is on top and takes the press.
		/// </summary>
		public override Container Click(Rectangle viewport, Point mouse)
		{
			Rectangle a, b;
			Split(viewport, out a, out b);
			if (B != null && b.Contains(mouse)) return B.Click(b, mouse);
			if (A != null && a.Contains(mouse)) return A.Click(a, mouse);
			return null;
		}

		public override void ChildChanged(Container child, Container to)
		{
			if (child == A)
			{
				A = to;
				AResized = true;
			}
			else if (child == B)
			{
				B = to;
				BResized = true;
			}
			else
			{
				base.ChildChanged(child, to);
				return;
			}
			if (to != null) to.ParentContainer = this;
		}
	}
}
