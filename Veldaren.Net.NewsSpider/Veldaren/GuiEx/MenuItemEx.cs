/*
 * A menu item that paints itself through an IMenuItemDrawer chosen by MenuStyle, with an optional
 * bitmap icon and shortcut text. Measuring builds the shortcut text from the Shortcut keys and
 * sizes the item. Drawing then hands the background, the icon or check mark, and the separator or
 * text to the style object, in that order.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace Veldaren.GuiEx {
	public class MenuItemEx : MenuItem {
		public IconMenuStyle MenuStyle {
			get {
				return this.menustyle;
			}
			set {
				this.menustyle=value;
				// Office2000 and OfficeXP turn on owner drawing with a matching drawer; any other
				// value turns it off and drops the drawer.
				switch(value) {
					case IconMenuStyle.Office2000:
						this.style=new Office2000Style();
						OwnerDraw=true;
						break;
					case IconMenuStyle.OfficeXP:
						style=new OfficeXPStyle();
						OwnerDraw=true;
						break;
					default:
						style=null;
						OwnerDraw=false;
						break;
				}
			}
		}

		public string ShortcutText {
			get {
				return this.shortcuttext;
			}
			set {
				this.shortcuttext=value;
			}
		}

		public Bitmap Icon {
			get {
				return icon;
			}
			set {
				icon=value;
			}
		}

		private string shortcuttext="";
		private StringFormat stringformat=new StringFormat();
		private Bitmap icon=null;
		private IMenuItemDrawer style=null;
		private IconMenuStyle menustyle=IconMenuStyle.OfficeXP;

		public MenuItemEx() : base() {
		}

		public MenuItemEx(IconMenuStyle style, string name, EventHandler handler,
													Shortcut shortcut) : this(style, name, handler) {
			this.Shortcut=shortcut;
		}

		public MenuItemEx(IconMenuStyle style, string name, EventHandler handler) : base(name, handler) {
			MenuStyle=style;
		}


		protected override void OnMeasureItem(MeasureItemEventArgs e) {
			base.OnMeasureItem(e);
			if (this.Shortcut != 0) {
				string text="";
				int shortcut=(int) Shortcut;
				// The low byte holds the key code and the higher bits hold the modifiers; for
				// Ctrl+Shift+F5 the key is 116, which gives "Ctrl+Shift+F5". Other keys are
				// written as their code cast to a character, so Ctrl+S gives "Ctrl+S".
				int key=shortcut & 255;
				if ((shortcut & (int) Keys.Control) > 0)
					text+="Ctrl+";
				if ((shortcut & (int) Keys.Shift) > 0)
					text+="Shift+";
				if ((shortcut & (int) Keys.Alt) > 0)
					text+="Alt+";
				// see if this is a function key (size also indicates F1-F12)
				if (key>=(int) Keys.F1 && key<=(int) Keys.F12)
					text+="F"+(key-(int) Keys.F1+1);
				else
					text+=(char) key;
				
				// Overwrites any value set through ShortcutText whenever Shortcut is set.
				this.shortcuttext=text;
			}
			// Sizes are set only when menustyle is not the enum's zero value.
			if (this.menustyle != default(IconMenuStyle)) {
				if (this.Text=="-") {
					// separator: make this menu taller
					e.ItemHeight=8;
					e.ItemWidth=4;
				}
				else {
					// Text and shortcut are measured together; a submenu item whose text measures
					// 150 pixels gets a width of 200, and anything under 110 pixels is held at
					// 160.
					int mtextLength=(int) e.Graphics.MeasureString(Text+shortcuttext,
												 SystemInformation.MenuFont).Width;
					e.ItemHeight=SystemInformation.MenuHeight;
					//if it is not the main menu bar then make this
					//menu item wider
					if (this.Parent==this.Parent.GetMainMenu())
						e.ItemWidth=mtextLength-5;
					else 
						e.ItemWidth=Math.Max(160, mtextLength+50);
				}
			}
		}


		// what to do when this menu item is selected
		// need not be overridden unless you need it
		protected override void OnSelect(EventArgs e) {
			base.OnSelect(e);
		}

		// Draw the menu item. Since it is owner-drawn, we must do this.
		protected override void OnDrawItem(DrawItemEventArgs e) {
			base.OnDrawItem(e);
			Graphics g=e.Graphics;
			Rectangle bounds=e.Bounds;
			bool selected=(e.State & DrawItemState.Selected) > 0;
			bool toplevel=Parent == Parent.GetMainMenu();
			bool hasicon=Icon != null;
			// The background goes first so the icon, check mark and text paint over it; an icon
			// takes the place of the check mark.
			style.DrawBackground(g, bounds, e.State, toplevel, hasicon);
			if (hasicon)
				style.DrawIcon(g, Icon, bounds, selected, this.Enabled, this.Checked);
			else if (this.Checked)
				style.DrawCheckmark(g, bounds, selected);
			if (this.Text=="-")
				style.DrawSeparator(g, bounds);
			else
				style.DrawMenuText(g, bounds, Text, shortcuttext, this.Enabled, toplevel,
					e.State);
		}
	}
}
