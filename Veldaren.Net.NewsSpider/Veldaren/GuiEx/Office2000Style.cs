/*
 * Paints owner-drawn menu items in a raised-and-sunken 3D look using ControlPaint and system
 * colors. The caller draws the background first, then an icon or check mark, then either a
 * separator or the text with its shortcut. Each method paints only its own part into the item's
 * bounds, so the order of calls decides what ends up on top.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Text;

namespace Veldaren.GuiEx
{
	public class Office2000Style : IMenuItemDrawer
	{
		/// <summary>
		/// Left offset of submenu text, leaving room for the icon or check mark column.
		/// </summary>
		private static int TEXTSTART=30;

		public Office2000Style()
		{
		}


		public void DrawCheckmark(Graphics g, System.Drawing.Rectangle bounds, bool selected) {
			ControlPaint.DrawMenuGlyph(g, new Rectangle(bounds.X+2, bounds.Y+2, 14, 14),
				MenuGlyph.Checkmark);
		}


		public void DrawIcon(Graphics g, Image icon, System.Drawing.Rectangle bounds,
							bool selected, bool enabled, bool ischecked) {
			if (enabled)
				g.DrawImage(icon, bounds.Left+2, bounds.Top+2);
			else
				ControlPaint.DrawImageDisabled(g, icon, bounds.Left+2, bounds.Top+2,
												SystemColors.Control);
			// A selected icon gets a raised frame three pixels larger than the image, which is
			// drawn at a two-pixel inset.
			if (selected)
				ControlPaint.DrawBorder3D(g, bounds.Left, bounds.Top,
							icon.Width+3, icon.Height+3, Border3DStyle.RaisedInner);
		}

	   
		public void DrawSeparator(Graphics g, System.Drawing.Rectangle bounds) {
			ControlPaint.DrawBorder3D(g, bounds.X, bounds.Y+2, bounds.Width, 3,
					Border3DStyle.Etched, Border3DSide.Top);
		}


		public void DrawBackground(Graphics g, System.Drawing.Rectangle bounds,
						 DrawItemState state, bool toplevel, bool hasicon) {
			bool selected=(state & DrawItemState.Selected) > 0;
			// Top-level items show a sunken frame when selected and a raised one when only
			// hot-lit; every other state gets a plain menu fill.
			if (selected || (state & DrawItemState.HotLight) > 0) {
				if (toplevel) {
					g.FillRectangle(SystemBrushes.Menu, bounds);
					ControlPaint.DrawBorder3D(g, bounds.Left, bounds.Top,
											bounds.Width, bounds.Height,
											 selected ? Border3DStyle.SunkenOuter :
													Border3DStyle.RaisedInner, Border3DSide.All);
				}
				else {
					// The icon column stays menu-colored and the highlight starts after it: with a
					// 16-pixel small icon size the highlight moves 21 pixels right and becomes 21
					// pixels narrower.
					if (hasicon) {
						g.FillRectangle(SystemBrushes.Menu,
							new Rectangle(bounds.X, bounds.Y, bounds.X +
							SystemInformation.SmallIconSize.Width+5,
							bounds.Height));
						bounds.X+=SystemInformation.SmallIconSize.Width+5;
						bounds.Width-=SystemInformation.SmallIconSize.Width+5;
					}
					g.FillRectangle(SystemBrushes.Highlight, bounds);
				}
			}
			else
				g.FillRectangle(SystemBrushes.Menu, bounds);
		}

		public void DrawMenuText(Graphics g, System.Drawing.Rectangle bounds, string text,
							 string shortcut, bool enabled, bool toplevel,
							 DrawItemState state) {
			bool selected=(state & DrawItemState.Selected) > 0;
			StringFormat format=new StringFormat();
			format.HotkeyPrefix=(state & DrawItemState.NoAccelerator) > 0 ?
						HotkeyPrefix.Hide : HotkeyPrefix.Show;

			int textlength=(int) g.MeasureString(text, SystemInformation.MenuFont).Width;
			// Top-level text is centered, so a 60-pixel item with 40-pixel text starts 10 pixels
			// in; submenu text starts at TEXTSTART.
			int x=toplevel ? bounds.Left+(bounds.Width-textlength)/2 : bounds.Left+TEXTSTART;
			int y=bounds.Top+2;
			Color textcolor;
			if (enabled) {
				textcolor=(selected && !toplevel) ? Color.White : SystemColors.MenuText;
				SolidBrush brush=new SolidBrush(textcolor);
				g.DrawString(text, SystemInformation.MenuFont, brush,
									x, y, format);
				// Shortcut text always sits in a fixed column 130 pixels from the item's left
				// edge.
				g.DrawString(shortcut, SystemInformation.MenuFont, brush,
									bounds.Left+130, bounds.Top+2, format);
				brush.Dispose();
			}
			else {
				// Disabled, unselected text gets a light copy one pixel down and right beneath the
				// gray text, which gives it an etched look.
				if (!selected) {
					g.DrawString(text, SystemInformation.MenuFont, SystemBrushes.ControlLightLight,
											x+1, y+1, format);
					g.DrawString(shortcut, SystemInformation.MenuFont,
											SystemBrushes.ControlLightLight,
											bounds.Left+130+1, bounds.Top+2+1, format);
				}
				g.DrawString(text, SystemInformation.MenuFont,
										SystemBrushes.GrayText,
										x, y, format);
				g.DrawString(shortcut, SystemInformation.MenuFont,
										SystemBrushes.GrayText,
										bounds.Left+130, bounds.Top+2, format);
			}
			format.Dispose();
		}
	}
}
