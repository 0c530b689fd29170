/*
 * A serializable base holding the settings of a mining task: subject and content filters, chosen
 * groups, download folder, performance level and a safe-only flag. The filter and group arrays
 * start null until assigned. The class has no behaviour, and subclasses add their own filters.
 */
using System;
using Veldaren.Net.Nntp;

namespace Veldaren.Net.NewsSpider
{
	[Serializable]
	internal abstract class MiningTask
	{
		private Filter [] subjectFilters = null;
		private Filter [] contentFilters = null;

		private GroupsListViewItem [] groupsItems = null;

		/// <summary>
		/// This is a relative path, so it resolves against the process's current directory.
		/// </summary>
		private string downloadDir = "Downloads\\";
		private int performance = 3;

		private bool safeOnly = true;

		internal int Performance
		{
			get { return performance; }
			set { performance = value; }
		}

		internal string DownloadDir
		{
			get { return downloadDir; }
			set { downloadDir = value; }
		}

		internal GroupsListViewItem [] GroupsItems 
		{ 
			get { return groupsItems; }
			set { groupsItems = value; }
		}

		internal Filter [] SubjectFilter
		{
			get { return subjectFilters; }
			set { subjectFilters = value; }
		}
		
		internal Filter [] ContentFilter
		{
			get { return contentFilters; }
			set { contentFilters = value; }
		}

		internal bool SafeOnly
		{
			get { return safeOnly; }
			set { safeOnly = value; }
		}

	}
}
