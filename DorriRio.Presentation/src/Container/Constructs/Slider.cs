using System;
using Microsoft.Xna.Framework;

namespace DorriRio.Presentation.Container.Constructs
{
	/// <summary>
	/// A value from 0 to 1, set by pressing or dragging along the slider. The knob is a square as
	/// high as the slider, and its centre runs from half a knob in from the left end (0) to half a
	/// knob in from the right end (1), so the knob never leaves the slider.
	/// </summary>
	public class Slider : Container, IDraggableContainer
	{
		public float Value { get; private set; }

		/// <summary>
		/// Raised whenever the pointer sets Value.
		/// </summary>
		public event EventHandler ValueChanged;

		/// <summary>
		/// The viewport of the press, and the pointer's x since then, which drags move.
		/// </summary>
		protected Rectangle Area;
		protected float PointerX;

		public Slider(float value)
		{
			Value = value;
		}

		public override void Draw(Rectangle viewport)
		{
			var theme = Theme.Theme.Current;
			theme.ItemBorder.Draw(viewport);
			int knob = viewport.Height;
			theme.ActiveBorder.Draw(new Rectangle(viewport.X + (int)(Value * (viewport.Width - knob)), viewport.Y, knob, knob));
		}

		public override Container Click(Rectangle viewport, Point mouse)
		{
			Area = viewport;
			PointerX = mouse.X;
			SetFromPointer();
			return this;
		}

		public void DragUpdate(Vector2 drag)
		{
			PointerX += drag.X;
			SetFromPointer();
		}

		public void DragFinished()
		{
		}

		protected void SetFromPointer()
		{
			float half = Area.Height / 2f;
			Value = MathHelper.Clamp((PointerX - Area.X - half) / (Area.Width - 2 * half), 0, 1);
			if (ValueChanged != null) ValueChanged(this, EventArgs.Empty);
		}
	}
}
