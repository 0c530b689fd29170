/*
 * A serializable base for a saved group list: the server settings it came from, a date, and an
 * untyped ArrayList of group names. Subclasses can set date and groupsNames directly.
 */
using System;
using System.Collections;

namespace Veldaren.Net.NewsSpider
{
	[Serializable]
	internal abstract class GroupsList
	{
		private ServerSettings servSets = null;
		protected System.DateTime date;
		protected ArrayList groupsNames = new ArrayList();

		internal ServerSettings ServerSettings
		{
			get { return servSets; }
			set { servSets = value; }
		}

		internal System.DateTime Date
		{
			get { return date; }
			set { date = value; }
		}

		internal ArrayList GroupsNames
		{
			get { return groupsNames; }
			set { groupsNames = value; }
		}
	}
}
