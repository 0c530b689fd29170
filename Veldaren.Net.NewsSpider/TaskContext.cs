using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using Veldaren.Net.Nntp;

namespace Veldaren.Net.NewsSpider
{
	#region Internal structures
	

	/// <summary>
	/// Utility class to crutch problems
	/// with successor
	/// </summary>
	internal sealed class SuccessorCrutch
	{
		///
		internal static bool IsSucceed
		{
			get{return succ;}
			set{succ = value;}
		}

		///
		private static bool succ = false;
	}

	/// <summary>
	/// Task context object provides management
	/// for a task, that's running now, or paused,
	/// or in queue
	/// </summary>
	[Serializable]
	internal sealed class TaskContext
	{
		///
		[Serializable]
		internal enum ContextState
		{
			Running		,
			Paused		,
			Stopped		,
			Queued		,
			Unknown		,
		}

		///
		internal TaskInfoForm Form{get{return taskInfo;} set{taskInfo = value;}}
		///
		internal void LoadInitialStat()
		{
			try
			{
				statWindow.State= State;
				statWindow.DoneOfGroups= 100*numGroupsDone/totalGroups;
				statWindow.TaskName= TaskItem.TaskName;
				statWindow.TotalGroups= totalGroups;
				statWindow.TotalGroupsDone= numGroupsDone;
				statWindow.TotalItemsDone= numFilesDone;
				statWindow.DecodingSpool= decodeItems.Count;
			}
			catch{}
		}
		///
		internal IRunTaskStat Statister
		{
			get{return statWindow;} set{statWindow= value;}
		}

		///
		internal LogNotes LogNotes
		{
			get{return logNotes;} set{logNotes= value;}

		}

		///
		internal void AddItemsDone(int numItems)
		{
			try
			{
				NumFilesDone+= numItems;
				SpidingManager.OnUiThread(listItem.ListView, delegate{ listItem.SubItems[ 4].Text= numFilesDone.ToString(); });
			}
			catch{}
		}

		///
		internal ListViewItem LVItem
		{
			get{return listItem;} set{logNotes= new LogNotes();  listItem= value;}
		}

		///
		[Serializable]
			internal struct GettedGroupEntry
		{
			internal GettedGroupEntry(string listName, GroupItem groupItem)
			{
				this.listName = listName;
				this.groupItem= groupItem;
			}

			public string listName;
			public GroupItem groupItem;
		}

		///
		[NonSerialized]
			private ListViewItem listItem = null;

		///
		[NonSerialized]
		internal TreeNode itemNode = null;
        
		///
		[NonSerialized]
		private LogNotes logNotes = new LogNotes();

		///
		[NonSerialized]
			internal ProgressBarEx progressBar = null;

		///
		[NonSerialized]
			private IRunTaskStat statWindow = null;

		///
		[NonSerialized]
			private TaskInfoForm taskInfo = null;

		/// <summary>
		/// Removes groupItem in list
		/// or decrements reference value,
		/// if groupItem was divided on some
		/// parts for parallelism
		/// </summary>
		/// <param name="listName">Name of list containing it</param>	
		/// <param name="groupItem">Group item to remove</param>	
		internal void RemoveName(string listName, GroupItem groupItem )
		{
			try
			{
				lock(syncPlans)
				{
					if(workedParts.Contains(groupItem.GroupName))
					{
						int counter = (int)workedParts[groupItem.GroupName];
						counter--;
						workedParts[groupItem.GroupName] = counter;
						if(counter <= 0)
						{
							NumGroupsDone += 1;
							SpidingManager.OnUiThread(listItem.ListView, delegate{ listItem.SubItems[ 2].Text= NumGroupsDone.ToString(); });
						}
					}
					double percentf = numGroupsDone*100.0/totalGroups;
					progressBar.Update((int)percentf);
			
							
					// check for repead restituting; the parts of a split group share their name and
					// numbers, so the entry of this very part is taken
					int i = 0;
					bool found = false;
					foreach(GettedGroupEntry ggent in gettedGroups)
					{
						if(ggent.listName.ToLower() == listName.ToLower()  &&  ggent.groupItem.GroupName ==  groupItem.GroupName  &&  ggent.groupItem == groupItem)
							if(ggent.groupItem.FirstKnown == groupItem.FirstKnown  ||
								ggent.groupItem.LastKnown == groupItem.LastKnown)
							{
								found = true;
								break;
							}
						i++;
					}
					if(found)
						gettedGroups.RemoveAt(i);
				}
			}
			catch{}
		}

		///
		internal bool IsEmpty
		{
			get{return empty;} set{empty= value;}
		}

		///
		private void InvokeInsider()
		{
			try
			{
				progressBar= new ProgressBarEx(
					new ColumnHeader[]{listItem.ListView.Columns[0],
										listItem.ListView.Columns[1]},
					listItem, 55, listItem.ListView.Parent);
				progressBar.Update((int)((double)numGroupsDone/totalGroups*100.0));
				progressBar.Refresh();
			}
			catch{}
		}

		///
		private bool empty = false;
	
		///
		private int totalGroups = 0;

		///
		private int numFilesDone = 0;

		///
		private int numGroupsDone = 0;
	
		///
		private ContextState ctxState= ContextState.Queued;

		///
		private TaskViewItem innerTask = null;

		///
		private ArrayList groupsLists= new ArrayList();

		///
		private int numOfThreads = 0;

		private GroupsListViewItem gettedList = null;
		private ArrayList gettedGroups = new ArrayList();
		private ArrayList groupsQueue = new ArrayList();

		///
		private delegate void ThreadNormalizer();
		[NonSerialized]public SpeedStat speedStat = new SpeedStat();

		private volatile object syncPlans = "Syncronizer#Plan";
		private volatile object syncNums = "Syncronizer#Nums";
		
		/// 
		private Hashtable workedParts = new Hashtable();

		///
		internal ArrayList writtenMails = new ArrayList();

		[Serializable]
		internal enum WPSt{Succeed, Unknown, Empty, Exceed};
		
		/// <summary>
		/// Gets work plan for this context
		/// related with task.
		/// </summary>
		/// <param name="srvSets">Settings of server</param>
		/// <param name="groupItem">Initialized group item</param>
		/// <param name="listName">Name of groups list of group</param>
		/// <param name="nnl">Extracted handler of server for headers extraction</param>
		/// <returns>State of retrieving of working plan</returns>
		internal WPSt GetWorkingPlan(out ServerSettings srvSets, out GroupItem groupItem,
							out string listName, out NNTPlib nnl)
		{
			nnl = null;
			lock(SyncProgress)
				if(progressBar == null)
					listItem.ListView.Parent.Invoke(new ThreadNormalizer(InvokeInsider));
			
			lock(syncNums)
				if(numOfThreads > 5)
				{
					groupItem = null;
					listName = String.Empty;
					srvSets = null;
					System.Threading.Thread.Sleep(300);
				
					return WPSt.Unknown;
				}
					
			WPSt ret = WPSt.Unknown;
			lock(syncPlans)
			{
				groupItem = null;
				listName = String.Empty;
				srvSets = null;

				try
				{
					// Check is there grouos list extracted
					if(gettedList == null  ||  gettedList.GList.GroupsNames.Count <= 0)
					{
						// Get from queue groups list
						try
						{
							gettedList = (GroupsListViewItem)groupsLists[0];
							groupsLists.RemoveAt(0);
						}
						catch{}
					}

					// These conditionals must be here,
					// that is not tautology!..
					if(gettedList == null  ||  gettedList.GList.GroupsNames.Count <= 0)
						if(groupsQueue.Count <= 0)
						{
							// If no groups was extrected
							if(gettedGroups.Count <= 0)
							{
								progressBar.Close();
								return WPSt.Exceed;
							}
							empty = true;
							return WPSt.Empty;
						}


					// Extract new group
					if(groupsQueue.Count <= 0)
					{
						GroupItem gitem = (GroupItem)gettedList.GList.GroupsNames[0];
						// Get headers from server
						if(!	gitem.isSplitted)
						{
							nnl = updateGroup(gitem, gettedList.GList.ServerSettings);
							filterSubjects(gitem);
							if(TaskItem.Task is AttachMiningTask)
								filterPerformance(gitem);
						}

						// Split group on groups!!!!
						// For parallelism!!!
						if(gitem.items.Count > 10  &&  !gitem.isSplitted)
						{
							ArrayList sgroups = splitGroup(gitem);
							groupsQueue.AddRange(sgroups);
							workedParts[((GroupItem)gettedList.GList.GroupsNames[0]).GroupName] = sgroups.Count;
						}
						else
						{
							groupsQueue.Add(gitem);
							if(!	workedParts.ContainsKey(((GroupItem)gettedList.GList.GroupsNames[0]).GroupName))
								workedParts[((GroupItem)gettedList.GList.GroupsNames[0]).GroupName] = 0;
							int counter = (int)workedParts[((GroupItem)gettedList.GList.GroupsNames[0]).GroupName];
							counter += 1;
							workedParts[((GroupItem)gettedList.GList.GroupsNames[0]).GroupName] = counter;
						}
				
						// Remove it
						gettedList.GList.GroupsNames.RemoveAt(0);
					}

					groupItem = (GroupItem)groupsQueue[0];
					listName = gettedList.Name;
					groupsQueue.RemoveAt(0);
					gettedGroups.Add(new GettedGroupEntry(listName, groupItem));
					srvSets = gettedList.GList.ServerSettings;

					ret = WPSt.Succeed;
					empty = false;
				}
				catch(Exception)
				{
					ret = WPSt.Unknown;
				}
			}
			return ret;
		}

		/// <summary>
		/// Makes new *NNTPlib*, connects to server,
		/// changes group and updates messages in group.
		/// </summary>
		/// <param name="gi">Group item, related with the group</param>
		/// <param name="ss">Server settings of group on server</param>
		/// <returns>Updated in objects *NNTPlib* lib</returns>
		private NNTPlib updateGroup( GroupItem gi, ServerSettings ss)
		{
			NNTPlib ret = new NNTPlib();
			try
			{
				if(ret.AddMessageStat == null)
					ret.AddMessageStat = new AddMessageStatProc(Form.MsgLogger.AddMessage);
				if(ret.UpdateMessageStat == null)
					ret.UpdateMessageStat = new UpdateMessageStatProc(Form.MsgLogger.UpdateStatistics);
				if(ret.UpdateBytesSending == null)
					ret.UpdateBytesSending = new UpdateMessageSendingProc(speedStat.AddBytes);
			}
			catch{}

			ConnectionDirect cd = new ConnectionDirect(ss.ServerName, ss.Port, 60000);
			AuthParams ap = null;
			if(ss.UserName != null)
				ap = new AuthParams(ss.UserName, ss.Password);
			
			if(!	ret.Connect(cd, ap))
				return null;

			GroupItem gitem =
				ret.ChangeGroup(gi.GroupName);
		
			// Just if no error!
			if(gitem != null)
			{
				gi.FirstKnown= gitem.FirstKnown;
				gi.LastKnown= gitem.LastKnown;
			}
			else
			{
				ret.Quit();
				return null;
			}

			Hashtable hash = new Hashtable();
					
			ret.Xovers(gi.FirstKnown +"-" + gi.LastKnown, hash);
			// Do needed work with hash
			SetSubjects(gi.GroupName, hash);

			if(!	ret.EP.IsOk(ret.EI.ErrorCode))
			{
				ret.Quit();
				ret = null;
			}

			return ret;
		}

		/// <summary>
		/// Splits given group *gi* on various parts of
		/// approximate eqivalence, to provides parallelism
		/// </summary>
		/// <param name="gi"></param>
		/// <returns></returns>
		private ArrayList splitGroup(GroupItem gi)
		{
			ArrayList ret = new ArrayList();
			// five parts yet!
			int numItems = (int)Math.Ceiling(gi.items.Count/5.0);
			int pos = 0;
			while(pos <= gi.items.Count)
			{
				ArrayList list = new ArrayList();
				int k;
				for(k=0; k<numItems; k++)
					if(gi.items.Count > (k + pos))
						list.Add(gi.items[k + pos]);
				pos += numItems;

				
				GroupItem ngitem =
					new GroupItem(gi.GroupName, 0, 1, gi.PostingEnabled);
				ngitem.items = list;
				ngitem.isSplitted = true;

				ret.Add(ngitem);
			}

			return ret;
		}

		///
		internal void RestituteName(string listName, GroupItem groupItem)
		{
			lock(syncPlans)
			{
				try
				{
					if(empty)
						empty = false;

					// Restituation of groups: the entry of this very part, as the parts of a split
					// group share their name
					int i = 0;
					bool found = false;
					foreach(GettedGroupEntry ggent in gettedGroups)
					{
						if(ggent.listName.ToLower() == listName.ToLower()  &&  
							ggent.groupItem.GroupName.ToLower() ==  groupItem.GroupName.ToLower()  &&  ggent.groupItem == groupItem)
						{
							found = true;
							break;
						}
						i++;
					}
					if(found)
					{
						gettedGroups.RemoveAt(i);
						// taking it again counts it again
						if(workedParts.Contains(groupItem.GroupName))
							workedParts[groupItem.GroupName] = (int)workedParts[groupItem.GroupName] - 1;
						if(gettedList != null)
							if(gettedList.Name.ToLower() == listName.ToLower())
								gettedList.GList.GroupsNames.Add(groupItem);
							else
							{
								bool containesCalled = false;
								foreach(GroupsListViewItem grps in groupsLists)
									if(grps.Name.ToLower() == listName.ToLower())
									{
										grps.GList.GroupsNames.Add(groupItem);
										containesCalled = true;
										break;
									}

								if(!	containesCalled)
									foreach(GroupsListViewItem grps in innerTask.Task.GroupsItems)
										if(grps.Name.ToLower() ==
												listName.ToLower())
										{
											GroupsListViewItem newGrps = new GroupsListViewItem();
											newGrps.Date = grps.Date;
											newGrps.Description = grps.Description;
											newGrps.Name = grps.Name;
											newGrps.GList = new ManualGroupsList();
											newGrps.GList.Date = grps.GList.Date;
											newGrps.GList.ServerSettings = grps.GList.ServerSettings;
											newGrps.GList.GroupsNames = new ArrayList();
											newGrps.GList.GroupsNames.Add(groupItem);
											groupsLists.Add(newGrps);
											break;
										}
							}
					}
				}
				catch{}
			}

			lock(syncNums)
			{
			}
		}

		///
		internal void RestituteAll()
		{
			try
			{
				while(gettedGroups.Count > 0)
				{
					try
					{
						GettedGroupEntry ggentry = (GettedGroupEntry)gettedGroups[0];
						RestituteName(ggentry.listName, ggentry.groupItem);
					}
					catch{}
				}
			}
			catch{}
		}

		///
		internal void GetFilters(out Filter[] subject, out Filter[] content,
									out Filter[] attachment)
		{
			subject = content = attachment = null;
			try
			{
				subject= innerTask.Task.SubjectFilter;
				content= innerTask.Task.ContentFilter;
				if(innerTask.Task is AttachMiningTask)
					attachment= ((AttachMiningTask)innerTask.Task).AttachFilter;
			}
			catch{}
		}

		///
		internal int NumThreads
		{
			get{return numOfThreads;}
			set
			{
				numOfThreads = value;
				try
				{
					SpidingManager.OnUiThread(listItem.ListView, delegate{ listItem.SubItems[ 5].Text= numOfThreads.ToString(); });
				}
				catch{}
			}
		}

		///
		internal ContextState State
		{
			get{return ctxState;} set{ctxState= value; statWindow.State= value;}
		}

		///
		internal TaskViewItem TaskItem
		{
			get{return innerTask;} set
			{
				innerTask= value;
				// Fill in stack of groups yet
				foreach(GroupsListViewItem groups in innerTask.Task.GroupsItems)
					groupsLists.Add(groups);
			}
		}

		///
		internal void UpdateGroupsLists(GroupsListViewItem groups)
		{
			for(int i=0; i<groupsLists.Count; i++)
				if(((GroupsListViewItem)groupsLists[i]).Name ==
					groups.Name)
					((GroupsListViewItem)groupsLists[i]).GList =
						(GroupsList)ReSerializator.DeSerialize(
						ReSerializator.Serialize(groups.GList));

			if(gettedList != null  &&  gettedList.Name == groups.Name)
				gettedList.GList =
					(GroupsList)ReSerializator.DeSerialize(
					ReSerializator.Serialize(groups.GList));
		}

		///
		internal static string GetPersistentData(TaskContext taskCtx)
		{
			string ret = String.Empty;
			try
			{
				ret = ReSerializator.Serialize(taskCtx);
			}
			catch
			{
				ret = String.Empty;
			}

			return ret;
		}
	
		///
		internal static TaskContext ResolveObject(string b64str)
		{
			TaskContext ret = null;
			try
			{
				ret =
					(TaskContext)ReSerializator.DeSerialize(b64str);

				// Close ALL connections!
				while(ret.gettedGroups.Count > 0)
				{
					TaskContext.GettedGroupEntry vgitem = 
						(TaskContext.GettedGroupEntry)ret.gettedGroups[0];
					ret.RestituteName(vgitem.listName, vgitem.groupItem);
				}
				ret.numOfThreads = 0;
			}
			catch(Exception)
			{
				ret = null;
			}

			return ret;
		}

		///
		internal void CalculateStatistics()
		{
			try
			{
				// for all groups lists get 
				foreach(GroupsListViewItem grps in innerTask.Task.GroupsItems)
					totalGroups += grps.GList.GroupsNames.Count;
				
			}
			catch{}
		}

		///
		internal int TotalGroups
		{
			get{return totalGroups;} set{totalGroups= value; statWindow.TotalGroups= value;}
		}

		///
		private object SyncProgress = "Syncronizer#ProgressBar";

		///
		internal void UpdateSpoolStat()
		{
			statWindow.DecodingSpool= decodeItems.Count;
		}

		///
		internal int NumFilesDone {get{return numFilesDone;}
			set{numFilesDone= value; statWindow.TotalItemsDone= value;}}

		///
		internal int NumGroupsDone {get{return numGroupsDone;}
			set{numGroupsDone= value; statWindow.TotalGroupsDone= value; statWindow.DoneOfGroups= 100*numGroupsDone/totalGroups;}}

		///
		internal Hashtable GetSubjects(string GroupName)
		{
			lock(Subjects.SyncRoot)
				try
				{
					if(Subjects.ContainsKey(GroupName))
						return (Hashtable)Subjects[GroupName];
					throw new Exception();
				}
				catch{return new Hashtable();}
		}

		///
		internal void SetSubjects(string GroupName, Hashtable Subjs)
		{
			lock(Subjects.SyncRoot)
			{
				try
				{
					Hashtable SubCopy;
					if(Subjects.ContainsKey(GroupName))
						SubCopy = (Hashtable)Subjects[GroupName];
					else
						SubCopy = new Hashtable();

					foreach(int k in Subjs.Keys)
						SubCopy[k]= Subjs[k];
					Subjects[GroupName]= SubCopy;
				}
				catch(Exception e)
				{
					MessageBox.Show(e.Message + " " + e.StackTrace);
				}
			}
		}

		///
		private Hashtable Subjects = new Hashtable();

		internal Queue decodeItems= new Queue();

		#region fine by green
		/// <summary>
		/// This is filter of subjects,
		/// that filters subjects and
		/// falls out subject names
		/// no equals for filter.
		/// </summary>
		/// <param name="gi">Group item to filter</param>
		private void filterSubjects( GroupItem gi)
		{
			#region fine by blue
			#if true
			ArrayList msgs = new ArrayList();
			ArrayList ret = new ArrayList();

			int i;
			for(i=gi.FirstKnown; i<=gi.LastKnown; i++)
				msgs.Add(i);


			// Low level search in subjects
			if(innerTask.Task.SubjectFilter != null  &&
				innerTask.Task.SubjectFilter.Length > 0)
			{
				foreach(int intt in msgs)
				{
					System.Threading.Thread.Sleep(3);

					if(!	GetSubjects(gi.GroupName).ContainsKey(intt))
						continue;
					string subj =
						((XoverParams)GetSubjects(gi.GroupName)[intt]).Subject;
					foreach(Filter flt in innerTask.Task.SubjectFilter)
					{
						if(flt.BinObj != null)
						{
							Regex regExp = new Regex(flt.ScreenName,
								RegexOptions.IgnoreCase);
							if(regExp.IsMatch(subj))
								if(flt.Include)
								{
									ret.Add(intt);
									break;
								}
								else
									break;
						}
						else
							if(subj.ToLower().IndexOf(flt.ScreenName.ToLower()) >= 0)
								if(flt.Include)
								{
									ret.Add(intt);
									break;
								}
								else
									break;
					}
				}
			}
			else
				ret = msgs;

			gi.items = ret;
		
			#endif
			#endregion fine by blue
		}

		///
		private void filterPerformance(GroupItem gi)
		{
			// That's postfiltering!...
			switch(innerTask.Task.Performance)
			{
				case 1:
					// Balance way of mining content:
					// Cut out non-full messages,
					// what means: message num is valid!...
					gi.items= parseSubjs(gi.GroupName, gi.items, 1);
					break;
				case 2:
					// Guideline way of mining content:
					// Carefully deal with options to stand out of luster
					gi.items= parseSubjs(gi.GroupName, gi.items, 2);
					break;
			}
		}
		#endregion fine by green

		/// <summary>
		/// That's postprocessing!
		/// </summary>
		/// <param name="perf"></param>
		private ArrayList parseSubjs(string grName, ArrayList defMsgs, int perf)
		{
			ArrayList nmsg = new ArrayList();
			Hashtable hFiles = new Hashtable();

			Hashtable Subjects = GetSubjects(grName);

			int i;
			for(i=0; i<defMsgs.Count; i++)
			{
				int msgk = (int)defMsgs[i];
				if(!	Subjects.ContainsKey(msgk))
					continue;

				// Get sobject and filename in it,
				// Also, divide it on batches of files
				// to provide fair extraction
				string msg = ((XoverParams)Subjects[msgk]).Subject;
				string fnam = SpidingManager.GetFileName(msg);
				if(fnam == null  ||  fnam.Length == 0)
				{
					// Add mesages, what don't have
					// separated file name batches
					// in message sybject!
					if(perf == 2)
						nmsg.Add(msgk);

					continue;
				}

				// Check message subject format!
				// Maybe it hasn't enough parameters.
				Match mt;
				mt = new Regex(@"\(\s*(?<a>\d+)\s*.\s*(?<b>\d+)\s*\)").Match(msg);
				if(!	mt.Success)
				{
					nmsg.Add(msgk);
					continue;
				}

				if(hFiles.Contains(fnam))
					((ArrayList)hFiles[fnam]).Add(msgk);
				else
					hFiles[fnam] = new ArrayList(new int[]{msgk});
			}

			ArrayList unions, totals;
			int c, cc;
			foreach(string key in hFiles.Keys)
			{
				// File name is key of this hash

				// Union ints and longints
				unions = (ArrayList)hFiles[key];

				totals = new ArrayList();
				c = -1;
				foreach(int gitem in unions)
				{
					// Extract subject fields and union

					string msg = ((XoverParams)Subjects[gitem]).Subject;
					Match mt;
					MatchCollection mtes;

					// Check message subject format!
					// Maybe it hasn't enough parameters.
					// String matches order is important!
					mtes = new Regex(@"[\(]\s*(?<a>\d+)\s*.\s*(?<b>\d+)\s*[\)]").Matches(msg);
					mt = null;
					if(mtes.Count > 0)
						mt = mtes[mtes.Count - 1];
					if(mt == null  ||  !	mt.Success)
					{
						mtes = new Regex(@"[\[]\s*(?<a>\d+)\s*.\s*(?<b>\d+)\s*[\]]").Matches(msg);
						if(mtes.Count > 0)
							mt = mtes[mtes.Count - 1];
						else
						{
							continue;
						}
					}

					try
					{
						c = int.Parse(mt.Groups["b"].Value.Trim());
						totals.Add(int.Parse(mt.Groups["a"].Value.Trim()));
					}
					catch{}
				}

				// unions - union of numbers
				// totals - union of numbers, and we must check
				// for duplicate numbers. If not, then approve.

				// let's do found-out the duplicates
				if(totals.Count <= 0  ||  c <= 0  ||  totals.Count < c)
					continue;

				bool found = true;
				for(cc=1; cc<=c; cc++)
				{
					if(!	totals.Contains(cc))
					{
						found = false;
						break;
					}
				}

				if(found)
					nmsg.AddRange((ArrayList)hFiles[key]);
			}
			
			return nmsg;
		}
	}
	#endregion
}
