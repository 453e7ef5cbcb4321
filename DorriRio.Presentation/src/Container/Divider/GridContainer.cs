using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace DorriRio.Presentation.Container.Divider
{
	/// <summary>
	/// A fixed grid of Columns by Rows, where each item covers a rectangle of whole cells.
	/// </summary>
	public class GridContainer : Container
	{
		public readonly int Columns;
		public readonly int Rows;
		public readonly List<GridItem> Items = new List<GridItem>();

		public GridContainer(int columns, int rows)
		{
			Columns = columns;
			Rows = rows;
		}

		public class GridItem
		{
			public readonly GridContainer ParentGrid;
			/// <summary>
			/// Column, row, width and height, counted in cells.
			/// </summary>
			public readonly Rectangle Cell;
			public readonly Container Child;

			/// <summary>
			/// Creating a GridItem adds it to the grid and reparents the child.
			/// </summary>
			public GridItem(GridContainer parentGrid, Rectangle cell, Container child)
			{
				ParentGrid = parentGrid;
				Cell = cell;
				Child = child;
				ParentGrid.Items.Add(this);
				Child.ParentContainer = ParentGrid;
			}

			/// <summary>
			/// As in DynamicGridContainer, the viewport grows by one spacing before it is split,
			/// so the outer cells meet the viewport's edges and neighbours sit one spacing apart.
			/// Both edges of the item are worked out from the grid lines, so items that share a
			/// line meet it exactly, whatever the rounding.
			/// </summary>
			public Rectangle GetViewport(Rectangle viewport)
			{
				var theme = Theme.Theme.Current;
				int spacing = (int)(theme.GridSpacing * theme.Scale);
				int width = viewport.Width + spacing;
				int height = viewport.Height + spacing;
				int left = width * Cell.Left / ParentGrid.Columns;
				int right = width * Cell.Right / ParentGrid.Columns;
				int top = height * Cell.Top / ParentGrid.Rows;
				int bottom = height * Cell.Bottom / ParentGrid.Rows;
				return new Rectangle(viewport.X + left, viewport.Y + top, right - left - spacing, bottom - top - spacing);
			}
		}

		public override void Draw(Rectangle viewport)
		{
			foreach (GridItem item in Items)
				item.Child.Draw(item.GetViewport(viewport));
		}

		public override void Resized(Rectangle viewport)
		{
			foreach (GridItem item in Items)
				item.Child.Resized(item.GetViewport(viewport));
		}

		public override void Update(GameTime gameTime)
		{
			foreach (GridItem item in Items)
				item.Child.Update(gameTime);
		}

		public override Container Click(Rectangle viewport, Point mouse)
		{
			foreach (GridItem item in Items)
			{
				Rectangle cell = item.GetViewport(viewport);
				if (cell.Contains(mouse)) return item.Child.Click(cell, mouse);
			}
			// The spacing between cells takes no press.
			return null;
		}
	}
}
