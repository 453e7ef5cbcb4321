/*
 * Supplies the game's values to the presentation library's theme: asset names for the UI atlas,
 * font and message underlay, white text, black button text, a grid spacing of 23, a global scale
 * of 0.9, and four bordered sprites cut from the atlas. Each border property builds a new
 * MenuSprite on every read, from a source rectangle and further numbers, and does not cache it.
 */
using Microsoft.Xna.Framework;

using DorriRio.Presentation;
using DorriRio.Presentation.Theme;

namespace CombatPool
{
	public class Theme : DorriRio.Presentation.Theme.Theme
	{
		protected override string Atlas
		{
			get
			{
				return "UI/Atlas";
			}
		}
		
		public override MenuSprite WindowBorder
		{
			get
			{
				return new MenuSprite (this, Color.White, new Rectangle ( 0, 0, 512, 512 ), 160, 352, 160, 352, 55, 55, 55, 55);
			}
		}
		
		public override MenuSprite ButtonBorder
		{
			get
			{
				// ButtonBorder and ActiveBorder use 240-pixel cells side by side on the same atlas
				// row, at x 512 and x 752.
				return new MenuSprite (this, Color.White, new Rectangle ( 512, 272, 240, 240 ), 630, 634, 390, 394, 25, 25, 25, 25);
			}
		}
		
		public override MenuSprite ActiveBorder
		{
			get
			{
				return new MenuSprite (this, Color.White, new Rectangle ( 752, 272, 240, 240 ), 870, 874, 390, 394, 25, 25, 25, 25);
			}
		}
		
		public override MenuSprite ItemBorder
		{
			get
			{
				return new MenuSprite (this, Color.White, new Rectangle ( 512, 0, 248, 248 ), 634, 634, 122, 134, 25, 25, 25, 25);
			}
		}
		
		public override Color ButtonTextColor
		{
			get
			{
				return Color.Black;
			}
		}
		
		public override Color TextColor
		{
			get
			{
				return Color.White;
			}
		}
		
		public override int GridSpacing
		{
			get
			{
				return 23;
			}
		}
		
		public override float GlobalScale
		{
			get
			{
				return 0.9f;
			}
		}
		
		protected override string FontFile
		{
			get
			{
				return "UI/Default";
			}
		}
		
		protected override string MessageUnderlayFile
		{
			get
			{
				return "UI/MessageUnderlay";
			}
		}
	}
}
