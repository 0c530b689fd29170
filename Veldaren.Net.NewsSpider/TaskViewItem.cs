/*
 * Serializable record of one task as shown in lists: name, date text, description, source folder
 * and the MiningTask itself. Text fields start as empty strings, so unset values read back empty
 * rather than null. Serializing it also serializes the referenced MiningTask.
 */
using System;

namespace Veldaren.Net.NewsSpider
{
	/// <summary>
	/// Class for serializing task item information.
	/// </summary>
	[Serializable]
	internal sealed class TaskViewItem
	{
		private string taskName = string.Empty;
		private string taskDate = string.Empty;
		private string taskDescription=string.Empty;
		private MiningTask miningTask = null;
		private string srcFolder = string.Empty;
		internal string SrcFolder
		{
			get
			{
				return srcFolder;
			}
			set
			{
				srcFolder = value;
			}
		}
		internal MiningTask Task
		{
			get
			{
				return miningTask;
			}
			set
			{
				miningTask = value;
			}
		}
		internal string TaskName
		{
			get
			{
				return taskName;
			}
			set
			{
				taskName = value;
			}
		}
		internal string TaskDate
		{
			get
			{
				return taskDate;
			}
			set
			{
				taskDate=value;
			}
		}
		internal string Description
		{
			get
			{
				return taskDescription;
			}
			set
			{
				taskDescription = value;
			}
		}
	}
}
