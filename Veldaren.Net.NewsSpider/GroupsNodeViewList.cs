/*
 * The second, empty view of the Groups pane. GroupsMControl docks it beside the groups-lists panel
 * and toggles its Visible flag; nothing else is asked of it.
 */
using System;
using System.Windows.Forms;

namespace Veldaren.Net.NewsSpider
{
	/// <summary>
	/// Summary description for GroupsNodeViewList.
	/// </summary>
	internal sealed class GroupsNodeViewList : System.Windows.Forms.UserControl
	{
		public GroupsNodeViewList()
		{
			this.Name = "GroupsNodeViewList";
		}
	}
}
