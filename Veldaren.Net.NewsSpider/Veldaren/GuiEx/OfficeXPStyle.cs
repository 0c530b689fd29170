/*
 * Paints owner-drawn menu items in a flat look: a light icon column down the left edge, a thin
 * separator line, and a pale highlight with a dark frame under the selected item. The caller draws
 * the background first, then an icon or check mark, then either a separator or the text with its
 * shortcut.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Text;

namespace Veldaren.GuiEx
{
	public class OfficeXPStyle : IMenuItemDrawer
	{
		/// <summary>
		/// Left offset of submenu text, leaving room for the icon column.
		/// </summary>
		private static int TEXTSTART=30;
		/// <summary>
		/// Width of the icon column.
		/// </summary>
		private static int ICONCOLUMN=24;

		private static Color selectedFill=Color.FromArgb(182, 189, 210);
		private static Color selectedFrame=Color.FromArgb(10, 36, 106);
		private static Color iconColumn=Color.FromArgb(219, 216, 209);

		public OfficeXPStyle()
		{
		}


		public void DrawCheckmark(Graphics g, System.Drawing.Rectangle bounds, bool selected) {
			ControlPaint.DrawMenuGlyph(g, new Rectangle(bounds.X+4, bounds.Y+2, 14, 14),
				MenuGlyph.Checkmark);
		}


		public void DrawIcon(Graphics g, Image icon, System.Drawing.Rectangle bounds,
							bool selected, bool enabled, bool ischecked) {
			if (enabled)
				g.DrawImage(icon, bounds.Left+4, bounds.Top+2);
			else
				ControlPaint.DrawImageDisabled(g, icon, bounds.Left+4, bounds.Top+2,
												iconColumn);
		}


		public void DrawSeparator(Graphics g, System.Drawing.Rectangle bounds) {
			int y=bounds.Y+bounds.Height/2;
			g.DrawLine(SystemPens.ControlDark, bounds.X+TEXTSTART, y, bounds.Right, y);
		}


		public void DrawBackground(Graphics g, System.Drawing.Rectangle bounds,
						 DrawItemState state, bool toplevel, bool hasicon) {
			bool selected=(state & DrawItemState.Selected) > 0;
			g.FillRectangle(SystemBrushes.Menu, bounds);
			// Submenu items keep the icon column whether or not they carry an icon.
			if (!toplevel)
				using (SolidBrush brush=new SolidBrush(iconColumn))
					g.FillRectangle(brush, bounds.X, bounds.Y, ICONCOLUMN, bounds.Height);
			if (selected || (state & DrawItemState.HotLight) > 0) {
				Rectangle r=new Rectangle(bounds.X, bounds.Y, bounds.Width-1, bounds.Height-1);
				using (SolidBrush brush=new SolidBrush(selectedFill))
					g.FillRectangle(brush, r);
				using (Pen pen=new Pen(selectedFrame))
					g.DrawRectangle(pen, r);
			}
		}

		public void DrawMenuText(Graphics g, System.Drawing.Rectangle bounds, string text,
							 string shortcut, bool enabled, bool toplevel,
							 DrawItemState state) {
			StringFormat format=new StringFormat();
			format.HotkeyPrefix=(state & DrawItemState.NoAccelerator) > 0 ?
						HotkeyPrefix.Hide : HotkeyPrefix.Show;

			int textlength=(int) g.MeasureString(text, SystemInformation.MenuFont).Width;
			int x=toplevel ? bounds.Left+(bounds.Width-textlength)/2 : bounds.Left+TEXTSTART;
			int y=bounds.Top+2;
			Brush brush=enabled ? SystemBrushes.MenuText : SystemBrushes.GrayText;
			g.DrawString(text, SystemInformation.MenuFont, brush, x, y, format);
			g.DrawString(shortcut, SystemInformation.MenuFont, brush, bounds.Left+130, y, format);
		}
	}
}
