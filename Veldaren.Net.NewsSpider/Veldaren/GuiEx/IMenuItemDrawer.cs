/*
 * Contract for painting the separate parts of an owner-drawn menu item: checkmark, icon,
 * separator, background, and text with its shortcut. Each call receives the Graphics and the
 * rectangle to draw into. IconMenuStyle names the three looks a menu can take.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Veldaren.GuiEx
{
	/// <summary>
	/// Defines drawing methods for the different paintable parts of a menu item.	
	/// </summary>
	public interface IMenuItemDrawer
	{
		void DrawCheckmark(Graphics g, Rectangle bounds, bool selected);
		/// <summary>
		/// Item flags are passed so one icon can be drawn differently for selected, disabled or
		/// checked items.
		/// </summary>
		void DrawIcon(Graphics g, Image icon, Rectangle bounds, bool selected,bool enabled,bool ischecked);
		void DrawSeparator(Graphics g, Rectangle bounds);
		void DrawBackground(Graphics g, Rectangle bounds, DrawItemState state, bool toplevel, bool hasicon);
		void DrawMenuText(Graphics g, Rectangle bounds, string text, string shortcut, bool enabled, bool toplevel, DrawItemState state);
	
	}

	/// <summary>
	/// Specifies the overall look of iconmenus accross platforms:
	/// Standard is the modern new standard introduced with Windows XP, Office XP, etc. Everything else is available in 
	/// different flavors: IconMenuStyle_Office2000 is for Microsoft Office 2000 look, same goes for IconMenuStyle_OfficeXP. 
	/// 
	/// </summary>
	public enum IconMenuStyle
	{
		Standard,
		Office2000,
		OfficeXP
	}
}
