/*
 * Arranges child containers in a grid whose column count makes each cell as close to square as
 * possible. A GridItem adds itself to its grid's Items when it is built, and its index in that
 * list fixes its cell. Resized sets Columns and Rows, and GetViewport divides by both, so Resized
 * must run on a non-empty grid before Draw or Click.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace DorriRio.Presentation.Container.Divider
{
	public class DynamicGridContainer : Container
	{
		private int rowCount;
		public int Rows
		{
			get { return rowCount; }
			protected set { rowCount = value; }
		}
		private int columnCount;
		public int Columns
		{
			get { return columnCount; }
			protected set { columnCount = value; }
		}

		/// <summary>
		/// Ceiling division: 5 items in 2 columns gives 5/2 = 2, and since 2*2 is not 5 the result
		/// is 3 rows.
		/// </summary>
		public int GetRows(int columns) {
			int rows = Items.Count / columns;
			if (rows * columns != Items.Count) rows++;
			return rows;
		}

		public override void Resized(Rectangle viewport)
		{
			if (Items.Count <= 0) return;
			Columns = 1;
			Rows = GetRows(1);
			// Each candidate's cell width divided by its height is folded to at most 1, so wide
			// and tall cells are compared alike and 1 means square.
			float closest = viewport.Width / (float)(viewport.Height / Rows);
			if (closest > 1) closest = 1 / closest;
			// For 5 items in 800x400: 1 column scores 0.1, 2 about 0.33, 3 about 0.75, 4 (two rows
			// of 200x200 cells) 1, and 5 scores 0.4, so 4 columns and 2 rows win; the strict >
			// keeps fewer columns on a tie.
			for (int cols = 2; cols <= Items.Count; cols++)
			{
				float ratio = (float)(viewport.Width / cols) / (viewport.Height / GetRows(cols));
				if (ratio > 1) ratio = 1 / ratio;
				if (ratio > closest)
				{
					Columns = cols;
					Rows = GetRows(cols);
					closest = ratio;
				}
			}
		}

		public class GridItem
		{
			public readonly DynamicGridContainer ParentGrid;
			public Container Child;
			public bool Resize = true;

			public class InvalidGridItemException : Exception
			{
				public InvalidGridItemException() { }
				public InvalidGridItemException(string message) : base(message) { }
				public InvalidGridItemException(string message, Exception inner) : base(message, inner) { }
			}

			public GridItem(DynamicGridContainer parentGrid, Container child)
			{
				ParentGrid = parentGrid;
				ParentGrid.Items.Add(this);
				Child = child;
				Child.ParentContainer = ParentGrid;
			}

			/// <summary>
			/// Widens the area by one spacing, slices it by index, then shrinks each cell by the
			/// spacing, so the outer cells sit flush with the viewport and neighbours are one
			/// spacing apart: width 100, 2 columns and spacing times scale of 10 give cells at
			/// 0..45 and 55..100.
			/// </summary>
			public Rectangle GetViewport(Rectangle viewport)
			{
				var theme = Theme.Theme.Current;
				viewport.X -= (int)(theme.GridSpacing / 2 * theme.Scale);
				viewport.Y -= (int)(theme.GridSpacing / 2 * theme.Scale);
				viewport.Width += (int)(theme.GridSpacing * theme.Scale);
				viewport.Height += (int)(theme.GridSpacing * theme.Scale);
				viewport.X += viewport.Width * (ParentGrid.Items.IndexOf(this) % ParentGrid.Columns) / ParentGrid.Columns
							+ (int)(theme.GridSpacing / 2 * theme.Scale);
				viewport.Y += viewport.Height * (ParentGrid.Items.IndexOf(this) / ParentGrid.Columns) / ParentGrid.Rows
							+ (int)(theme.GridSpacing / 2 * theme.Scale);
				viewport.Width = viewport.Width / ParentGrid.Columns - (int)(theme.GridSpacing * theme.Scale);
				viewport.Height = viewport.Height / ParentGrid.Rows - (int)(theme.GridSpacing * theme.Scale);
				return viewport;
			}
		}
		
		public readonly List<GridItem> Items = new List<GridItem>();

		public override void Update(GameTime gameTime)
		{
			foreach (GridItem item in Items)
			{
				item.Child.Update(gameTime);
			}
		}

		public override void Draw(Rectangle viewport)
		{
			foreach (GridItem item in Items)
			{
				// A new item gets Resized with its cell once, on its first Draw.
				if (item.Resize)
				{
					item.Child.Resized(item.GetViewport(viewport));
					item.Resize = false;
				}
				item.Child.Draw(item.GetViewport(viewport));
			}
		}

		public override Container Click(Rectangle viewport, Microsoft.Xna.Framework.Point mouse)
		{
			Container result = null;
			foreach (var item in Items)
			{
				// Every item that contains the point is asked, and a later non-null answer
				// overrides an earlier one.
				if (item.GetViewport(viewport).Contains(mouse))
				{
					Container clicked = item.Child.Click(item.GetViewport(viewport), mouse);
					if (clicked != null) result = clicked;
				}
			}
			return result;
		}

		public override void ChildChanged(Container child, Container to)
		{
			foreach (GridItem item in Items)
			{
				if (item.Child == child)
				{
					if (to == null) Items.Remove(item);
					else
					{
						item.Child = to;
						to.ParentContainer = this;
					}
					// Returning at once also stops the foreach from continuing over a list that
					// Remove has just changed.
					return;
				}
			}
			base.ChildChanged(child, to);
		}
	}
}
