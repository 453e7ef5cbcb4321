using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using DorriRio.Presentation.Container.Text;

namespace DorriRio.Presentation.Container.Constructs
{
	/// <summary>
	/// One of a list of options, each a label and a description. A press moves to the next
	/// option, from the last back to the first.
	/// </summary>
	public class Selector : Container
	{
		protected readonly List<List<string>> Options;
		private int selected;

		public event EventHandler SelectionChanged;

		/// <summary>
		/// Setting it raises SelectionChanged, so a caller sets the first value before it attaches
		/// its handler.
		/// </summary>
		public int Selected
		{
			get { return selected; }
			set
			{
				selected = value;
				if (SelectionChanged != null) SelectionChanged(this, EventArgs.Empty);
			}
		}

		public Selector(List<List<string>> options)
		{
			Options = options;
		}

		/// <summary>
		/// The label on the left and the description on the right, inside the theme's item frame.
		/// </summary>
		public override void Draw(Rectangle viewport)
		{
			var theme = Theme.Theme.Current;
			var border = theme.ItemBorder;
			border.Draw(viewport);
			Rectangle inside = border.Inside(viewport);
			TextContainer.DrawText(Options[Selected][0], theme.ButtonTextColor, inside,
				TextContainer.HorizontalAlign.Left, TextContainer.VerticalAlign.Center);
			TextContainer.DrawText(Options[Selected][1], theme.ButtonTextColor, inside,
				TextContainer.HorizontalAlign.Right, TextContainer.VerticalAlign.Center);
		}

		public override Container Click(Rectangle viewport, Point mouse)
		{
			Selected = (Selected + 1) % Options.Count;
			return this;
		}
	}
}
