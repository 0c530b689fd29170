/*
 * Holds the image list that all panes share. NewsSpiderControl puts its own list here before any
 * pane builds a tree node, a list row or a menu, and everything else reads it by image index.
 */
using System;
using System.Windows.Forms;

namespace Veldaren.Net.NewsSpider
{
	internal sealed class IconsHolder
	{
		/// <summary>
		/// Indices in Icons of the pictures of a running task's states; the Run, Pause and Stop
		/// menu items of the Running tasks pane show the same pictures.
		/// </summary>
		internal enum IconsIds
		{
			QueuedTask	= 16,
			PausedTask	= 14,
			RunningTask	= 13,
			StoppedTask	= 15
		}

		internal static ImageList Icons = null;

		private IconsHolder()
		{
		}
	}
}
