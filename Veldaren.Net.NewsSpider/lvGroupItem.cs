/*
 * One entry of an advListView: a group and whether it is subscribed. A struct, so the lists hold
 * copies: a changed entry must be written back into its list.
 */
using System;
using Veldaren.Net.Nntp;

namespace Veldaren.Net.NewsSpider
{
	internal struct lvGroupItem
	{
		internal lvGroupItem(GroupItem gi, bool _checked)
		{
			this.gi = gi;
			this._checked = _checked;
		}

		public GroupItem gi;
		public bool _checked;
	}
}
