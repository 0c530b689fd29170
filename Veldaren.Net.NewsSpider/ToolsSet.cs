/*
 * Mutable bundle tying an NNTPlib connection to the Thread that uses it, together with the task
 * name, list name, GroupItem it is assigned and a three-value state. It holds no logic, so any
 * rule about when these values are set or read lives with the code that creates and shares it.
 */
using System.Threading;
using System.Text.RegularExpressions;
using Veldaren.Net.Nntp;


namespace Veldaren.Net.NewsSpider
{
	internal sealed class ToolsSet
	{
		internal enum ToolsSetState
		{
			Activating,
			On,
			Off
		}
		private NNTPlib sock = null;
		private Thread thr = null; 
		/// <summary>
		/// Starts Off; it changes only through the State setter.
		/// </summary>
		private ToolsSetState state = ToolsSetState.Off;
		private string taskName = string.Empty;
		private string listName = string.Empty;
		private GroupItem groupItem = null;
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
		internal string ListName 
		{
			get
			{
				return listName;
			}
			set
			{
				listName = value;
			}
		}
		internal GroupItem Group 
		{
			get
			{
				return groupItem;
			}
			set
			{
				groupItem = value;
			}
		}
		internal ToolsSetState State
		{
			get
			{
				return state;
			}
			set
			{
				state = value;
			}
		}
		internal NNTPlib NnntAgent
		{
			get
			{
				return sock;
			}
			set
			{
				sock = value;
			}
		} 
		internal Thread Thread
		{
			get
			{
				return thr;
			}
			set
			{
				thr = value;
			}
		}


	}
}
