/*
 * Runs queued download tasks on a pool of worker threads and keeps the shared task list, its tree
 * and list rows, and its saved copy on disk. StartService starts a pooler thread, which redraws
 * task icons and speed figures and starts more workers whenever the number of pending tasks times
 * POOL is larger than the number of ToolsSet entries. Each worker claims one ToolsSet and keeps
 * picking a queued or running task whose servers no other running task is using. SpidingProcessor
 * then takes group work plans from the TaskContext, and ProcessGroup fetches each article and
 * saves its text, its mail addresses or its decoded attachments. AddTask and Load2Graphics append
 * a context, a tree node and a list row together, so SetTaskState and RemoveTask can reach all
 * three through one shared index. SaveData and LoadData write and read the task list as XML, and
 * StopService saves it after stopping every thread.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Xml;

using System.Threading;
using Veldaren.Net.Nntp;
using Veldaren.Net.Nntp.Helper;

using System.IO;
using System.Text.RegularExpressions;
using System.Text;


namespace Veldaren.Net.NewsSpider
{
    /// <summary>
    /// Everything here is static, and all state lives in the fields at the end of the class.
    /// SetGuiz must run before AddTask, Load2Graphics, SetTaskState or RemoveTask, because those
    /// methods write to rootNode and listRunningTasks.
    /// </summary>
    public sealed class SpidingManager
    {
        /// <summary>
        /// This limit is used in two ways: a task is only picked while fewer than five workers are
        /// on it, and SpidingProcessor stops a task once its failure streak reaches this value.
        /// </summary>
        private const int MAX_THREADS_PER_SERVER = 5;
        /// <summary>
        /// The path is relative, so it resolves against the process current directory, inside the
        /// folder that LoadData creates as "Data".
        /// </summary>
        private const string StorageFileName = "Data/rtasks.xlist";

        /// <summary>
        /// Looks up the context by case-insensitive name under syncTasks and hands its notes to
        /// LogBook. When timered is true the method is being polled, and it redraws only if the
        /// task differs from the last one shown or has gained notes since then. Example: "Alpha"
        /// was last shown with 12 notes; a timered call for "alpha" still at 12 notes draws
        /// nothing, while at 14 notes it redraws. The task and its note count are remembered after
        /// every call.
        /// </summary>
        internal static void ShowLogForaTaskNamed(string taskName, bool timered)
        {
            TaskContext trg = null;

            lock (syncTasks)
            {
                foreach (TaskContext tctx in taskCtxz)
                {
                    if (taskName.ToLower() == tctx.TaskItem.TaskName.ToLower())
                    {
                        trg = tctx;
                        break;
                    }
                }
            }

            if (timered)
            {
                string tn = string.Empty;
                // On the first call lastTaskCtx is still null, so reading its name throws; the
                // catch turns that into an empty name, and the null check below then forces a
                // redraw.
                try
                {
                    tn = lastTaskCtx.TaskItem.TaskName.ToLower();
                }
                catch
                {
                    tn = string.Empty;
                }

                if (lastTaskCtx == null)
                {
                    LogBook.ShowLog(trg.LogNotes);
                }
                else if (tn.ToLower() != taskName.ToLower())
                {
                    LogBook.ShowLog(trg.LogNotes);
                }
                else if (tn.ToLower() == taskName.ToLower() && lastNumNotes < trg.LogNotes.Notes.Count)
                {
                    LogBook.ShowLog(trg.LogNotes);
                }
            }
            else
            {
                LogBook.ShowLog(trg.LogNotes);
            }

            lastTaskCtx = trg;
            lastNumNotes = trg.LogNotes.Notes.Count;
        }

        /// <summary>
        /// Body of every worker thread. It first claims the first ToolsSet still in Activating
        /// state and switches it to On. It then loops until another thread sets that ToolsSet to
        /// Off, each round picking one eligible task and running SpidingProcessor for it.
        /// </summary>
        private static void SpidingWorker()
        {
            ToolsSet thisToolsSet = null;
            try
            {
                foreach (ToolsSet ts in toolsSets)
                {
                    if (ts.State == ToolsSet.ToolsSetState.Activating)
                    {
                        thisToolsSet = ts;
                        thisToolsSet.State = ToolsSet.ToolsSetState.On;
                        break;
                    }
                }
            }
            catch
            {
                thisToolsSet = null;
            }
            finally
            {
                // Sits in finally so the starter is always released, even when no Activating set
                // was found. RunNextThread holds syncTools while it waits on this event, so a
                // missing Set would block it there for good.
                toolsObtaininWaiter.Set();
            }

            if (thisToolsSet == null) return;

            // The thread is stored so that StopService can wait for it and abort it later.
            thisToolsSet.Thread = Thread.CurrentThread;

            while (thisToolsSet.State == ToolsSet.ToolsSetState.On)
            {
                try
                {
                    TaskContext currCtx = null;

                    // Under syncTasks, takes the first context in list order that is Queued or
                    // Running, is not IsEmpty, has fewer than MAX_THREADS_PER_SERVER workers, and
                    // shares no server with another running task.
                    lock (syncTasks)
                    {
                        if (taskCtxz.Count > 0)
                        {
                            foreach (TaskContext tctx in taskCtxz)
                            {
                                if ((tctx.State == TaskContext.ContextState.Queued ||
                                    tctx.State == TaskContext.ContextState.Running)
                                    )
                                {
                                    if (!tctx.IsEmpty && MAX_THREADS_PER_SERVER > tctx.NumThreads && !TaskHaveServerAlreadyScanning(tctx))
                                    {
                                        currCtx = tctx;
                                        currCtx.NumThreads += 1;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (currCtx != null)
                    {
                        // Moving the task to Running through SetTaskState also refreshes its group
                        // lists and makes its info form visible.
                        if (currCtx.State != TaskContext.ContextState.Running) SetTaskState(currCtx.TaskItem.TaskName, TaskContext.ContextState.Running);

                        // NumThreads counts the workers currently inside SpidingProcessor for this
                        // task. The selection above reads it to apply the per-task limit and
                        // counts the worker in the same lock, so workers that pick together each
                        // see the others; SpidingProcessor reads it to tell when the last worker
                        // has found no more work. Workers count one after another, or two can
                        // count as one and a task ends while a worker is still on it.

                        try
                        {
                            SpidingProcessor(thisToolsSet, currCtx);
                        }
                        catch
                        { }

                        lock (syncTasks) currCtx.NumThreads -= 1;

                        // Only the last worker leaving a task marks it Stopped, so other workers
                        // that are still busy on it keep it in the Running state. A worker switched
                        // Off (the service stops as the program closes) leaves the task as it is,
                        // to be saved and resumed at the next start.
                        if (currCtx.NumThreads == 0 && thisToolsSet.State == ToolsSet.ToolsSetState.On) 
                        {
                            SetTaskState(currCtx.TaskItem.TaskName, TaskContext.ContextState.Stopped);
                        }
                    }
                }
                catch (Exception)
                {
                    // Let's Thread be paranioc

                    continue;
                }
                finally
                {
                    // Runs after every round, including rounds that end through the catch's
                    // continue, so an idle or failing worker polls at most every 50 ms.
                    Thread.Sleep(50);
                }
            }
        }

        /// <summary>
        /// Returns true when any group item of the candidate task uses the same server name,
        /// compared case-insensitively, as any group item of another task that is Running. The
        /// candidate itself is excluded by name, so its own Running state never blocks extra
        /// workers on it. Example: the candidate has a group on "news.a" and running task B has one
        /// on "NEWS.A", so the result is true. Any exception, such as a missing group list, also
        /// gives true, and the task is then simply passed over this round. The caller already holds
        /// syncTasks.
        /// </summary>
        private static bool TaskHaveServerAlreadyScanning(TaskContext taskCtx)
        {
            bool ret = false;

            try
            {
                foreach (TaskContext tctx in taskCtxz)
                {
                    if (tctx.State == TaskContext.ContextState.Running &&
                        tctx.TaskItem.TaskName.ToLower() != taskCtx.TaskItem.TaskName.ToLower()
                        )
                    {
                        for (int i = 0; i < taskCtx.TaskItem.Task.GroupsItems.Length; i++)
                        {
                            GroupsListViewItem li = taskCtx.TaskItem.Task.GroupsItems[i];
                            
                            for (int j = 0; j < tctx.TaskItem.Task.GroupsItems.Length; j++)
                            {
                                GroupsListViewItem li2 = tctx.TaskItem.Task.GroupsItems[j];

                                if (li2.GList.ServerSettings.ServerName.ToLower() ==
                                    li.GList.ServerSettings.ServerName.ToLower()
                                    )
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Pulls work plans from the task one at a time until told to stop. Unknown plans and
        /// failed groups both raise streak. An Empty plan ends this worker, unless it is the task's
        /// only worker; in that case the task is finished and the plan is treated as Exceed.
        /// </summary>
        private static void SpidingProcessor(ToolsSet toolsSet, TaskContext taskCtx)
        {
            int streak = 0;

            while (true)
            {
                // Both exit checks run at the top of every pass, so StopService (which sets Off)
                // or a Stopped task ends this loop before the next plan is taken.
                if (toolsSet.State == ToolsSet.ToolsSetState.Off) return;

                if (taskCtx.State == TaskContext.ContextState.Unknown || taskCtx.State == TaskContext.ContextState.Stopped) return;

                ServerSettings serverSetting;
                Veldaren.Net.Nntp.GroupItem gl;
                string listName;
                NNTPlib nn = null;

                TaskContext.WPSt workingPlanState = taskCtx.GetWorkingPlan(out serverSetting, out gl, out listName, out nn);

                // The check comes after GetWorkingPlan, so the task is stopped on the pass that
                // follows the fifth failure. Example: five Unknown plans in a row raise streak
                // from 1 to 5; the sixth call to GetWorkingPlan then meets streak == 5, and the
                // task is set Stopped.
                if (streak == MAX_THREADS_PER_SERVER)
                {
                    SetTaskState(taskCtx.TaskItem.TaskName, TaskContext.ContextState.Stopped);
                    return;
                }

                // With no plan left and no other worker on the task, every group has been handed
                // out and finished, so the task is closed below.
                if (workingPlanState == TaskContext.WPSt.Empty && taskCtx.NumThreads == 1)
                {
                    workingPlanState = TaskContext.WPSt.Exceed;
                }

                switch (workingPlanState)
                {
                    case TaskContext.WPSt.Unknown:
                        {
                            // The continue skips the 50 ms pause at the end of the loop, so an
                            // Unknown plan is retried at once.
                            streak++;
                            continue;
                        }
                    case TaskContext.WPSt.Succeed:
                        {
                            // Storing the task, list and group on the ToolsSet lets ProcessGroup
                            // hand the group back or remove it by ListName and Group, and lets
                            // RemoveTask find this worker by TaskName.
                            toolsSet.TaskName = taskCtx.TaskItem.TaskName;
                            toolsSet.ListName = listName;
                            toolsSet.Group = gl;

                            bool isFailed = false;

                            // nn is the connection returned by GetWorkingPlan. When it is null,
                            // ProcessGroup opens and logs into its own connection.
                            ProcessGroup(
                                toolsSet,
                                taskCtx,
                                serverSetting,
                                out isFailed,
                                nn
                                );

                            if (isFailed) streak++;

                            break;
                        }
                    case TaskContext.WPSt.Exceed:
                        {
                            // Closing a finished task: the method waits until the task's decode
                            // queue is empty, then removes the task. For address-collecting tasks
                            // it also moves the file built up under DownloadDir\Temp to
                            // DownloadDir, under the same name taken from the task name.
                            while (taskCtx.decodeItems.Count > 0)
                            {
                                Thread.Sleep(100);
                            }

                            try
                            {
                                // RemoveTask sets the task Stopped, closes its form, drops its
                                // rows and calls Quit on every worker connection tied to the task,
                                // this one included; it runs on the thread that made the rows and
                                // the form. The try keeps the file move below from being skipped
                                // when the removal throws.
                                listRunningTasks.Invoke((MethodInvoker)delegate { RemoveTask(taskCtx.TaskItem.TaskName); });
                            }
                            catch
                            {
                            }


                            if (taskCtx.TaskItem.Task is UrlsMiningTask)
                            {
                                string fullPattToFileSource = SpidingManager.GetFileNameFromTaskName(
                                    taskCtx.TaskItem.TaskName,
                                    Path.Combine(taskCtx.TaskItem.Task.DownloadDir, "Temp")
                                    ) + ".txt";

                                string fullPattToFileDest = SpidingManager.GetFileNameFromTaskName(
                                    taskCtx.TaskItem.TaskName,
                                    taskCtx.TaskItem.Task.DownloadDir
                                    ) + ".txt";

                                // A file from an earlier run of a task with this name is
                                // replaced; a task that found no addresses has no file to move.
                                if (File.Exists(fullPattToFileSource))
                                {
                                    if (File.Exists(fullPattToFileDest)) File.Delete(fullPattToFileDest);
                                    File.Move(fullPattToFileSource, fullPattToFileDest);
                                }
                            }

                            return;
                        }
                    case TaskContext.WPSt.Empty:
                        {
                            return;
                        }
                }

                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Downloads one group for the task. The steps run in this order: open or reuse a
        /// connection, get the list of article numbers, then fetch, filter and store each article
        /// by task type. Every time a pause or stop is seen, the group goes back to the task
        /// through RestituteName so it can be picked up again. An empty group, a lost connection or
        /// a finished loop removes it through RemoveName instead. The finally always calls Quit on
        /// the connection used.
        /// </summary>
        private static void ProcessGroup
            (
            ToolsSet toolsSet,
            TaskContext taskCtx,
            ServerSettings servSets,
            out bool __failed,
			NNTPlib nnl
            )
        {
            __failed = false;
            
            NNTPlib nn = null;
            // The collector is rooted at the current directory joined with DownloadDir, and
            // gathers attachment parts for decodeItem within this group.
            UUECollector uueCol = new UUECollector(Path.Combine(System.Environment.CurrentDirectory, taskCtx.TaskItem.Task.DownloadDir));
            AdvMsgsUtility msgParser = new AdvMsgsUtility();

            ArticleItem body = new ArticleItem();
            try
            {

                // CanNextStep waits while the task is paused and returns false once the service or
                // the task is stopped. Each of its call sites in this method returns the group
                // before leaving.
                if (!CanNextStep(toolsSet, taskCtx))
                {
                    taskCtx.RestituteName(toolsSet.ListName, toolsSet.Group);
                    return;
                }

                nn = new NNTPlib();

                ConnectionDirect conn = new ConnectionDirect(
                    servSets.ServerName,
                    servSets.Port,
                    60000
                    );

                // Kept on the ToolsSet so that StopService and RemoveTask can call Quit on this
                // connection from other threads.
                toolsSet.NnntAgent = nn;

                AuthParams authParam = null;
                // Credentials are sent only when a user name is set; otherwise Connect gets a null
                // authParam.
                if (servSets.UserName != null) authParam = new AuthParams(servSets.UserName, servSets.Password);

				// A connection supplied by the work plan is used as it is: no Connect, no
				// ChangeGroup and no statistics callbacks are set up for it.
				if( nnl != null )
				{
					nn = nnl;
				}
				else
				{
					//statistics
					try
					{
						//add statistics
						if (nn.AddMessageStat == null)
							nn.AddMessageStat = new AddMessageStatProc(taskCtx.Form.MsgLogger.AddMessage);
						if (nn.UpdateMessageStat == null)
							nn.UpdateMessageStat = new UpdateMessageStatProc(taskCtx.Form.MsgLogger.UpdateStatistics);
						if (nn.UpdateBytesSending == null)
							nn.UpdateBytesSending = new UpdateMessageSendingProc(taskCtx.speedStat.AddBytes);
					}
					catch (Exception)
					{
						//we don't have to show statistics if something went wrogn while adding protec for connection
					}

					// When the connection fails, the server name and the library's error text go
					// to the task log and the method returns. The finally still calls Quit.
					if (! nn.Connect(conn, authParam))
					{
						taskCtx.LogNotes.AppendNote(new Note("Server: " + servSets.ServerName + " doesn't responding.", Color.Red));
						taskCtx.LogNotes.AppendNote(new Note(nn.EI.ErrorMessage, Color.Green));
						return;
					}
				}

                if (!CanNextStep(toolsSet, taskCtx))
                {
                    taskCtx.RestituteName(toolsSet.ListName, toolsSet.Group);
                    return;
                }

                System.DateTime dateRelease = System.DateTime.Now.AddYears(-3);


				// The group item's own number list is preferred. ChangeGroup runs only on a
				// connection opened here; it selects the group on the server and supplies the list
				// only when the item had none.
				ArrayList groupItems = toolsSet.Group.items;
				
				taskCtx.LogNotes.AppendNote(new Note("Before getting Msgids", Color.Red));

				if ( nnl == null )
				{
					GroupItem gi = nn.ChangeGroup(toolsSet.Group.GroupName);
					
					if (groupItems == null)
						groupItems = gi.items;
				}

				taskCtx.LogNotes.AppendNote(new Note("After getting Msgids", Color.Red));

				// A null list means the group is taken as empty. It is removed from the plan and
				// not tried again.
				if (groupItems == null)
				{
					taskCtx.LogNotes.AppendNote(new Note("There is an empty group " + toolsSet.Group.GroupName, Color.Green));
					taskCtx.LogNotes.AppendNote(new Note(nn.EI.ErrorMessage, Color.Green));
					taskCtx.RemoveName(toolsSet.ListName, toolsSet.Group);
					return;
				}

                ArrayList _items = groupItems;

                taskCtx.LogNotes.AppendNote(new Note("There are " + groupItems.Count + " messages in the group " + toolsSet.Group.GroupName, Color.Green));

                taskCtx.LogNotes.AppendNote(new Note("Before subject filtering", Color.Red));
                
                taskCtx.LogNotes.AppendNote(new Note("After subject filtering", Color.Red));

                if (!CanNextStep(toolsSet, taskCtx))
                {
                    taskCtx.RestituteName(toolsSet.ListName, toolsSet.Group);
                    return;
                }

                int quantity = 0;
                
                // The form gets the group's total first; UpdateGroupStat below then reports the
                // running count. Example: with 200 numbers, after the third article the form shows
                // 3 of 200. The count rises for every article, whether or not its fetch worked.
                taskCtx.Form.AddGroupStat(toolsSet.Group.GroupName, _items.Count);

                // The ArrayList must hold boxed ints. Any other element type makes the cast throw,
                // and the outer catch then handles it.
                foreach (int msgid in _items)
                {
                    if (!CanNextStep(toolsSet, taskCtx))
                    {
                        taskCtx.RestituteName(toolsSet.ListName, toolsSet.Group);
                        return;
                    }

                    ArrayList arMsg1 = null;
                    try
                    {
                        taskCtx.LogNotes.AppendNote(new Note("Before getting message", Color.Red));
                        try
                        {
                            // Attachment tasks fetch ARTICLE_HEAD and all other tasks fetch
                            // ARTICLE_BODY. In both cases the XoverParams stored for this number
                            // in the group's subject table is passed along, or an empty one with 0
                            // when none is stored.
                            if (taskCtx.TaskItem.Task is AttachMiningTask)
							{
								arMsg1 = nn.GetMessages(
									new ArticleParamsMSGNUM(
									toolsSet.Group.GroupName,
									new int[] { msgid },
									ArticleParts.ARTICLE_HEAD),
									(taskCtx.GetSubjects(toolsSet.Group.GroupName).ContainsKey(msgid)) ? (XoverParams)taskCtx.GetSubjects(toolsSet.Group.GroupName)[msgid] : new Veldaren.Net.Nntp.XoverParams(string.Empty, 0)
									);
							}
                            else
							{
								arMsg1 = nn.GetMessages(
									new ArticleParamsMSGNUM(
									toolsSet.Group.GroupName,
									new int[] { msgid },
									ArticleParts.ARTICLE_BODY),
									(taskCtx.GetSubjects(toolsSet.Group.GroupName).ContainsKey(msgid))? (XoverParams)taskCtx.GetSubjects(toolsSet.Group.GroupName)[msgid]: new Veldaren.Net.Nntp.XoverParams(string.Empty, 0)
									);
							}

							// Reached only when GetMessages returned without throwing; the empty
							// catch below skips this marking otherwise.
							taskCtx.Form.MsgLogger.SetMessageComplete(msgid.ToString(), MessageCompleted.Ok);
                        }
                        catch { }
                        taskCtx.LogNotes.AppendNote(new Note("After getting message", Color.Red));
                    }
                    catch
                    {
                        // Error code 999 is the marker checked below to give up on the whole group
                        // instead of skipping one article.
                        nn.EI = nn.EP.GetErrorInfo("999 Spider lost connection to the server");
                    }
                    taskCtx.Form.UpdateGroupStat(toolsSet.Group.GroupName, ++quantity);

                    // With no article returned, the method drops the group and returns when the
                    // last error code is 999; for any other code it skips just this article. A set
                    // switched Off lost its connection to StopService's Quit, so the group goes
                    // back to the task, to be saved and resumed at the next start.
                    if (arMsg1 == null || arMsg1.Count <= 0)
                    {
                        if (toolsSet.State == ToolsSet.ToolsSetState.Off)
                        {
                            taskCtx.RestituteName(toolsSet.ListName, toolsSet.Group);
                            return;
                        }

                        if (nn.EI.ErrorCode == 999)
                        {
                            taskCtx.LogNotes.AppendNote(new Note("Connection to the news server lost", Color.Red));
                            taskCtx.RemoveName(toolsSet.ListName, toolsSet.Group);
                            return;
                        }

                        continue;
                    }

                    try
                    {
                        // Only the first returned item is used, and its MsgNum is overwritten with
                        // the number that was requested.
                        body = (ArticleItem)arMsg1[0];
                        body.MsgNum = msgid;
                    }
                    catch
                    {
                        continue;
                    }

                    // When SrcFolder is set, every fetched article is also copied there before any
                    // filtering, as SrcFolder\GroupName\number, holding a subject line and then
                    // the content. Example: SrcFolder "raw", group "alt.test", number 1234 gives
                    // "raw\alt.test\1234". Write errors are ignored.
                    if (taskCtx.TaskItem.SrcFolder.Length > 0)
                    {
                        string tmpPattern = taskCtx.TaskItem.SrcFolder;
                        if (!Directory.Exists(tmpPattern))
                        {
                            Directory.CreateDirectory(tmpPattern);
                        }

                        tmpPattern = Path.Combine(tmpPattern, toolsSet.Group.GroupName);

                        if (!Directory.Exists(tmpPattern))
                        {
                            Directory.CreateDirectory(tmpPattern);
                        }

                        StreamWriter strw = null;
                        try
                        {
                            strw = new StreamWriter(
                                Path.Combine(tmpPattern, msgid.ToString()),
                                false,
                                System.Text.Encoding.Default
                                );
                            strw.WriteLine("Subject: " + body.Subject + "\r\n");
                            strw.Write(body.Content);
                        }
                        catch { }
                        finally
                        {
                            if (strw != null) strw.Close();
                        }
                    }

                    if (IsSatisfyToFilters(body.Content, taskCtx.TaskItem.Task.ContentFilter))
                    {
                        VerifyOrCreateDir(taskCtx.TaskItem.Task.DownloadDir);

                        // Content tasks write one text file per article, named from the subject
                        // after GetValidFileName, into DownloadDir. Because the writer does not
                        // append, a later article with the same subject replaces the earlier file.
                        if (taskCtx.TaskItem.Task is ContentMiningTask)
                        {
                            taskCtx.Form.FileLogger.AddFile(GetValidFileName(body.Subject + ".txt"),
                                body.Content.Length, body.Content.Length, 1, 0);
                    
                            AdvMsgsUtility ut2 = new AdvMsgsUtility();
                            SplittedMsg sm2 = null;
                            try
                            {
                                sm2 = ut2.SplitMessage(body);
                            }
                            catch
                            {
                                sm2 = null;
                            }

                            if (sm2 != null)
                            {
                                StreamWriter strw2 = null;
                                try
                                {
                                    strw2 = new StreamWriter(
                                        GetContentFileName(taskCtx.TaskItem.Task.DownloadDir, GetValidFileName(body.Subject)) + ".txt",
                                        false,
                                        System.Text.Encoding.Default
                                        );
                                    taskCtx.AddItemsDone(1);
                                    strw2.Write(sm2.MsgText);
                                    taskCtx.LogNotes.AppendNote(new Note("Article with ordinal number: " + msgid + " was saved from group: " + toolsSet.Group.GroupName, Color.DarkBlue));
                                }
                                catch { }
                                finally
                                {
                                    if (strw2 != null)
                                    {
                                        strw2.Close();
                                        strw2 = null;
                                    }
                                }
                            }

                            taskCtx.Form.FileLogger.SetFileComplete(GetValidFileName(body.Subject + ".txt"), MessageCompleted.Ok, false);
                        }
                        else if (taskCtx.TaskItem.Task is UrlsMiningTask)
                        {
                            taskCtx.Form.FileLogger.AddFile(taskCtx.TaskItem.TaskName + ".txt",
                                taskCtx.NumFilesDone, taskCtx.NumFilesDone, 1, 0);
                    
                            AdvMsgsUtility ut2 = new AdvMsgsUtility();
                            SplittedMsg sm2 = null;
                            try
                            {
                                sm2 = ut2.SplitMessage(body);
                            }
                            catch
                            {
                                sm2 = null;
                            }

                            if (sm2 != null)
                            {
                                string bdy = string.Empty;

                                // The text is split at blank lines: element 0 is the header block
                                // and the remaining pieces are joined back as the body. A header
                                // line is kept when it starts, case-insensitively, with one of the
                                // three names, such as "From: x".
                                string[] tmpStrHeader = Regex.Split(sm2.MsgText, "\r\n\r\n");
                                string[] headerParts = Regex.Split(tmpStrHeader[0], "\r\n");

                                foreach (string tmpst in headerParts)
                                {
                                    if (tmpst.ToLower().IndexOf("from") == 0 ||
                                        tmpst.ToLower().IndexOf("sender") == 0 ||
                                        tmpst.ToLower().IndexOf("reply-to") == 0
                                        )
                                    {
                                        bdy = bdy + tmpst + "\r\n";
                                    }
                                }
                                
                                for (int i = 1; i < tmpStrHeader.Length; i++)
                                {
                                    bdy = bdy + tmpStrHeader[i] + "\r\n";
                                }

                                UrlsExtractor urlsExtractor = new UrlsExtractor();
                                ArrayList retVal = null;
                                try
                                {
                                    retVal = urlsExtractor.FindEmails(bdy);
                                }
                                catch
                                { }

                                string tmpAll = string.Empty;
                                
                                // The task's workers share its list of addresses already taken.
                                lock (taskCtx.writtenMails)
                                foreach (string str in retVal)
                                {
                                    if (!taskCtx.writtenMails.Contains(str.ToLower()))
                                    {
                                        tmpAll = tmpAll + str + "\r\n";
                                        taskCtx.writtenMails.Add(str.ToLower());
                                    }
                                }

                                taskCtx.AddItemsDone(retVal.Count);
                                taskCtx.LogNotes.AppendNote(new Note("There are: " + retVal.Count + " e-mails was saved from article with ordinal number: " + msgid + " from group: " + toolsSet.Group.GroupName, Color.DarkBlue));

                                // syncUrlsSaving makes appends to the per-task file from different
                                // workers happen one after another.
                                lock (syncUrlsSaving)
                                {
                                    StreamWriter strwUrls = null;
                                    try
                                    {
                                        if (!Directory.Exists(Path.Combine(taskCtx.TaskItem.Task.DownloadDir, "Temp")))
                                        {
                                            Directory.CreateDirectory(Path.Combine(taskCtx.TaskItem.Task.DownloadDir, "Temp"));
                                        }

                                        string fullPatt = SpidingManager.GetFileNameFromTaskName(taskCtx.TaskItem.TaskName, Path.Combine(taskCtx.TaskItem.Task.DownloadDir, "Temp"));

                                        taskCtx.Form.AddMails(tmpAll, taskCtx.writtenMails.Count);

                                        // The form always receives the new addresses; they are
                                        // appended to the file only while
                                        // NewsSpiderControl.registration.CanSave is true.
                                        if (NewsSpiderControl.registration.CanSave)
                                        {
                                            strwUrls = new StreamWriter(
                                                fullPatt + ".txt",
                                                true,
                                                System.Text.Encoding.Default
                                                );
                                            strwUrls.Write(tmpAll);
                                        }
                                    }
                                    catch { }
                                    finally
                                    {
                                        if (strwUrls != null)
                                        {
                                            strwUrls.Close();
                                            strwUrls = null;
                                        }
                                    }
                                }
                            }

                            taskCtx.Form.FileLogger.SetFileComplete(taskCtx.TaskItem.TaskName + ".txt", MessageCompleted.Ok, false);
                        }
                        else if (taskCtx.TaskItem.Task is AttachMiningTask)
                        {
                            // Attachments are decoded right here on the worker, using the
                            // collector created for this group.
                            decodeItem(uueCol, body, msgParser, taskCtx);
                        }
                    }

                    // The article text is released before the next number is fetched.
                    body.Content = null;
                }
            }
            catch (Exception ex)
            {
                // Any unexpected exception hands the group back, logs the message and stack trace,
                // and shows a modal error dialog from this worker thread, which holds the worker
                // until the dialog is closed. Quit is called here and again by the finally.
                taskCtx.RestituteName(toolsSet.ListName, toolsSet.Group);
                taskCtx.LogNotes.AppendNote(new Note(ex.Message + "\n" + ex.StackTrace, Color.Red));
                ErrorHandlers.exceptionForm form = new ErrorHandlers.exceptionForm(ex);
                form.ShowDialog();
                try
                {
                    nn.Quit();
                }
                catch { }
                return;
            }
            finally
            {
                if (nn != null) nn.Quit();
            }

            // Reached only when the article loop ran to its end, so the finished group is removed
            // from the task's plan.
            taskCtx.RemoveName(toolsSet.ListName, toolsSet.Group);

			GC.Collect();
        }

        /// <summary>
        /// Joins the base directory and the task name with the path separator. Example: ("mails",
        /// "out") gives "out\mails"; callers add ".txt".
        /// </summary>
        private static string GetFileNameFromTaskName(string taskName, string baseDir)
        {
            string ret = null;
            
            try
            {
                ret = Path.Combine(baseDir, taskName);
            }
            catch
            {
                ret = Path.Combine(baseDir, Guid.NewGuid().ToString());
            }

            return ret;
        }

        /// <summary>
        /// A plain join with no cleaning of the name; callers pass a name already run through
        /// GetValidFileName.
        /// </summary>
        private static string GetContentFileName(string baseDir, string fileName)
        {
            return Path.Combine(baseDir, fileName);
        }

        /// <summary>
        /// Errors are ignored; a directory that could not be made shows up later as a failed write,
        /// which that writer's own catch also ignores.
        /// </summary>
        private static void VerifyOrCreateDir(string dirName)
        {
            try
            {
                if (!Directory.Exists(dirName))
                {
                    Directory.CreateDirectory(dirName);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// SaveData uses the names of these values as element names: "DocumentNode" for the root
        /// and "EntryNode" for each task.
        /// </summary>
        private enum XmlTokenSpcs : int
        { 
            DocumentNode = 0,
            EntryNode = 1
        }


        /// <summary>
        /// Under syncTasks, finds the task by case-insensitive name and copies its state to the
        /// statistics view. The form is put in Text mode for content and address tasks and Picture
        /// mode otherwise. For address tasks the collected file is previewed, and then the form is
        /// shown. Any error is shown in an error dialog.
        /// </summary>
        internal static void ShowTaskInfoByName(string taskName)
        {
            try
            {
                TaskContext trg;
                lock (syncTasks)
                {
                    trg = null;
                    foreach (TaskContext tctx in taskCtxz)
                    {
                        if (taskName.ToLower() == tctx.TaskItem.TaskName.ToLower())
                        {
                            trg = tctx;
                            break;
                        }
                    }

                    if (trg != null)
                    {
                        trg.Statister.State = trg.State;

                        MiningTask task = trg.TaskItem.Task;
                        if (task is ContentMiningTask || task is UrlsMiningTask) trg.Form.Mode = PreViewControl.ViewMode.Text;
                        else trg.Form.Mode = PreViewControl.ViewMode.Picture;

                        if (task is UrlsMiningTask)
                        {
                            string fullPath = string.Empty;

                            // Changes the process-wide current directory to the application folder
                            // so a relative DownloadDir resolves from there. This also affects
                            // every later relative path in the process.
                            Directory.SetCurrentDirectory(System.Windows.Forms.Application.StartupPath);
                            // The file that the task writes: DownloadDir "out" with task "mails"
                            // gives "out\mails.txt", made absolute for the form's preview.
                            fullPath = Path.GetFullPath(Path.Combine(task.DownloadDir, trg.TaskItem.TaskName + ".txt"));

                            trg.Form.ShowPreView(fullPath);
                        }

                        if (trg.Form.Visible) trg.Form.Show();
                        else trg.Form.Visible = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandlers.exceptionForm form = new ErrorHandlers.exceptionForm(ex);
                form.ShowDialog();
            }
        }

        /// <summary>
        /// Does the same preparation as ShowTaskInfoByName for a context already in hand, but
        /// leaves the form hidden. AddTask, LoadData and createform call it while building
        /// contexts.
        /// </summary>
        internal static void prepShowTaskInfo(TaskContext taskCtx)
        {
            try
            {
                TaskContext trg;
                lock (syncTasks)
                {
                    trg = taskCtx;
                    if (trg != null)
                    {
                        trg.Statister.State = trg.State;

                        MiningTask task = trg.TaskItem.Task;
                        if (task is ContentMiningTask || task is UrlsMiningTask) trg.Form.Mode = PreViewControl.ViewMode.Text;
                        else trg.Form.Mode = PreViewControl.ViewMode.Picture;

                        if (task is UrlsMiningTask)
                        {
                            string fullPath = string.Empty;

                            Directory.SetCurrentDirectory(System.Windows.Forms.Application.StartupPath);
                            fullPath = Path.GetFullPath(Path.Combine(task.DownloadDir, trg.TaskItem.TaskName + ".txt"));

                            trg.Form.ShowPreView(fullPath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandlers.exceptionForm form = new ErrorHandlers.exceptionForm(ex);
                form.ShowDialog();
            }
        }
   
        /// <summary>
        /// A null or empty filter array accepts every content. A filter with BinObj set has its
        /// ScreenName used as a case-insensitive regular expression; otherwise the ScreenName is
        /// used as a case-insensitive substring. Example: ScreenName "linux" matches "Linux kernel
        /// news". As with the subject filter, the first filter that matches decides by its Include,
        /// and content that no filter matches is left. An exception, such as a bad pattern or null
        /// content, gives false.
        /// </summary>
        private static bool IsSatisfyToFilters(string content, Filter[] filters)
        {
            if (filters == null || filters.Length <= 0) return true;

            bool __match = false;
            try
            {
                foreach (Filter filter in filters)
                {
                    if (filter.BinObj != null)
                    {
                        Regex cregex = new Regex(filter.ScreenName, RegexOptions.IgnoreCase);
                        if (cregex.IsMatch(content))
                        {
                            return filter.Include;
                        }
                    }
                    else
                    {
                        if (content.ToLower().IndexOf(filter.ScreenName.ToLower()) >= 0)
                        {
                            return filter.Include;
                        }
                    }
                }
            }
            catch
            {
                __match = false;
            }

            return __match;
        }

        /// <summary>
        /// Returns false at once when the worker's ToolsSet is Off. While the task is Paused it
        /// polls every 100 ms, and returns false when the set is switched Off meanwhile. A task
        /// that leaves the pause as Queued is switched to Running here.
        /// A Stopped or Unknown task ends the caller's work.
        /// </summary>
        private static bool CanNextStep(ToolsSet toolsSet, TaskContext taskCtx)
        {
            if (toolsSet.State == ToolsSet.ToolsSetState.Off)
            {
                return false;
            }

            bool wasInPause = false;

            while (taskCtx.State == TaskContext.ContextState.Paused)
            {
                wasInPause = true;
                Thread.Sleep(100);

                // StopService may switch the set Off while the task is paused.
                if (toolsSet.State == ToolsSet.ToolsSetState.Off) return false;
            }

            if (wasInPause && taskCtx.State == TaskContext.ContextState.Queued)
            {
                taskCtx.State = TaskContext.ContextState.Running;
            }

            if (taskCtx.State == TaskContext.ContextState.Unknown || taskCtx.State == TaskContext.ContextState.Stopped)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Under syncTools, adds a new ToolsSet in Activating state, starts a worker thread and
        /// waits for that worker to signal that it has claimed a set. Holding the lock through the
        /// wait stops a second call from adding another Activating set before this one is taken.
        /// Errors are ignored.
        /// </summary>
        private static void RunNextThread()
        {
            try
            {
                lock (syncTools)
                {
                    ToolsSet ts = new ToolsSet();
                    ts.State = ToolsSet.ToolsSetState.Activating;
                    toolsSets.Add(ts);

                    ThreadStart ths = new ThreadStart(SpidingManager.SpidingWorker);
                    Thread th = new Thread(ths);
                    th.Start();

                    toolsObtaininWaiter.WaitOne();
                }
            }
            catch
            { }
        }


        /// <summary>
        /// Never returns; pass after pass it first counts tasks that are Queued, Running or Paused
        /// and sets each task's icon in the tree and the list. It then starts more workers, and
        /// finally refreshes each task's average speed. Exceptions only restart the pass.
        /// </summary>
        private static void pooler()
        {
            TaskContext ctx = null;

            while (true)
            {
                try
                {
                    int pendingCount = 0;
                    // This uses the list's SyncRoot rather than syncTasks. RemoveTask takes
                    // SyncRoot as well, so a removal waits until the icon pass is done.
                    lock (taskCtxz.SyncRoot)
                    {
                        for (int i = 0; i < taskCtxz.Count; i++)
                        {
                            ctx = (TaskContext)taskCtxz[i];
                            if (ctx.State == TaskContext.ContextState.Queued ||
                                ctx.State == TaskContext.ContextState.Running ||
                                ctx.State == TaskContext.ContextState.Paused
                                ) pendingCount++;

                            IconsHolder.IconsIds id = IconsHolder.IconsIds.QueuedTask;
                            switch (ctx.State)
                            {
                                case TaskContext.ContextState.Paused:
                                    {
                                        id = IconsHolder.IconsIds.PausedTask;
                                        break;
                                    }
                                case TaskContext.ContextState.Queued:
                                    {
                                        id = IconsHolder.IconsIds.QueuedTask;
                                        break;
                                    }
                                case TaskContext.ContextState.Running:
                                    {
                                        id = IconsHolder.IconsIds.RunningTask;
                                        break;
                                    }
                                case TaskContext.ContextState.Stopped:
                                    {
                                        id = IconsHolder.IconsIds.StoppedTask;
                                        break;
                                    }
                            }

                            TaskContext iconCtx = ctx;
                            OnUiThread(listRunningTasks, delegate
                            {
                                iconCtx.itemNode.ImageIndex = (int)id;
                                iconCtx.itemNode.SelectedImageIndex = (int)id;

                                iconCtx.LVItem.ImageIndex = (int)id;
                            });

                            Thread.Sleep(10);
                        }
                    }

                    // Worked example: 2 pending tasks, POOL 5 and 7 existing sets give delta 3, so
                    // three new workers start. In this class sets are removed only by
                    // StopService's Clear, so the count includes sets already switched Off.
                    int delta = pendingCount * POOL - toolsSets.Count;

                    if (delta > 0)
                    {
                        for (int i = 0; i < delta; i++)
                        {
                            RunNextThread();
                        }
                    }

                    for (int i = 0; i < taskCtxz.Count; i++)
                    {
                        ctx = (TaskContext)taskCtxz[i];
                        try
                        {
                            if (ctx.State == TaskContext.ContextState.Running)
                            {
                                ctx.Statister.AverageSpeed = ctx.speedStat.GetAverage();
                                // Each running task adds a 2.7 s pause, so with three running
                                // tasks one pass lasts a little over eight seconds.
                                Thread.Sleep(2700);
                            }
                            else
                            {
                                ctx.Statister.AverageSpeed = 0;
                            }
                        }
                        catch
                        {}

                        Thread.Sleep(10);
                    }

                    Thread.Sleep(300);
                }
                catch (Exception)
                {
                    // continue running, let's be paranioc
                    continue;
                }
                finally
                {
                }
            }
        }
        /// <summary>
        /// Under syncState, does nothing when the service is already running. Otherwise it
        /// interrupts and aborts any earlier pooler thread, starts a new one and sets isSrvRunning.
        /// </summary>
        public static void StartService()
        {
            lock (syncState)
            {
                if (isSrvRunning) return;

                try
                {
                    if (poolKeeper != null)
                    {
                        poolKeeper.Interrupt();
                        poolKeeper.Abort();
                        poolKeeper = null;
                    }
                }
                catch
                { }

                poolKeeper = new Thread(new ThreadStart(pooler));
                poolKeeper.Start();

                isSrvRunning = true;
            }

			GC.Collect();
        }

        /// <summary>
        /// Under syncState, aborts the pooler. For each worker set it switches the set Off, calls
        /// Quit on its connection, then waits for its thread and aborts it; after that the set list
        /// is cleared. Finally it calls RestituteAll on every task context and clears the running
        /// flag. SaveData runs after the lock is released, so the saved list reflects the stopped
        /// state.
        /// </summary>
        public static void StopService()
        {
            lock (syncState)
            {
                try
                {
                    if (!isSrvRunning) return;

                    // Parallell pool keeper
                    // Abort alone wakes a sleeping thread; an Interrupt just before it makes
                    // Mono end the process (an assertion on the ThreadAbortException).
                    try
                    {
                        poolKeeper.Abort();
                    }
                    catch
                    { }

                    // Parallell threads stopping
                    lock (syncTools)
                    {
                        foreach (ToolsSet toolsSet in toolsSets)
                        {
                            // The set is switched Off before its connection is closed, so a worker
                            // that leaves a failed call finds its loop condition false.
                            toolsSet.State = ToolsSet.ToolsSetState.Off;

                            try
                            {
                                toolsSet.NnntAgent.Quit();
                            }
                            catch { }

                            // The worker leaves by itself and hands its group back; only one
                            // that has not left within a second is aborted.
                            try
                            {
                                toolsSet.Thread.Join(1000);
                                toolsSet.Thread.Abort();
                            }
                            catch { }
                        }

                        toolsSets.Clear();
                    }

                    // Staticts shutdowning
                    lock (syncTasks)
                    {
                        // RestituteAll runs for every context under syncTasks before SaveData
                        // writes the contexts out.
                        foreach (TaskContext tctx in taskCtxz) tctx.RestituteAll();
                    }

                    isSrvRunning = false;
                }
                catch
                { }
            }

            SaveData();

			GC.Collect();
        }

		private static void PoolKeeperHandler()
		{
            lock (syncState)
            {
                if (!isSrvRunning) return;

                try
                {
                    int numSets = toolsSets.Count;
                    int poolSize = POOL;

                    if (numSets < poolSize)
                    {
                        for (int i = 0; i < poolSize - numSets; i++) RunNextThread();
                    }
                    else
                    {
                        lock (syncTools)
                        {
                            numSets--;
                            poolSize--;
                            for (int i = numSets; i > poolSize; i--)
                            {
                                try
                                {
                                    ((ToolsSet)toolsSets[i]).State = ToolsSet.ToolsSetState.Off;
                                }
                                catch
                                { }
                            }
                        }
                    }
                }
                catch
                { }
                finally
                {
                    poolKeeper = null;
                }
            }
		}

        /// <summary>
        /// POOL is the number of workers per pending task in the pooler's formula. A new value
        /// takes effect on the pooler's next pass, and lowering it stops no thread that is already
        /// running.
        /// </summary>
        internal static int Pool
        {
            get
            {
                return POOL;
            }
            set
            {
                POOL = value;
            }
        }

        /// <summary>
        /// Replaces ?, :, /, \, *, ", &lt;, &gt; and | with underscores; other characters are left as
        /// they are. Example: "Re: pics/1?" becomes "Re_ pics_1_". A null name makes Replace throw,
        /// and a new GUID string is returned instead.
        /// </summary>
        internal static string GetValidFileName(string tmpName)
        {
            string retVal = tmpName;

            char[] punctuation = new Char[]{ '?', ':', '/', '\\', '*', '"', '<', '>', '|' };

            try
            {
                foreach (char c in punctuation)
                    retVal = retVal.Replace(c, '_');
            }
            catch
            {
                return Guid.NewGuid().ToString();
            }

            return retVal;
        }

        /// <summary>
        /// Under syncTasks, refuses a name already in the list (compared case-insensitively) and
        /// tells the user so in a message box. Otherwise it builds the context from a
        /// ReSerializator serialize/deserialize round trip of the item, then its tree node, list
        /// row and hidden info form, and appends it to taskCtxz last.
        /// </summary>
        internal static bool AddTask(TaskViewItem taskViewItem)
        {
            bool retVal = true;

            // refuse adding tasks with the same name
            lock (syncTasks)
            {
                foreach (TaskContext ctx in taskCtxz)
                {
                    if (ctx.TaskItem.TaskName.ToLower() == taskViewItem.TaskName.ToLower())
                    {
                        MessageBox.Show("This task currently processed by program", "Information");
                        return false;
                    }
                }

                // prepare context
                TaskContext taskCtx = new TaskContext();
                taskCtx.LogNotes.AppendNote(new Note("Task added!", Color.DarkGreen));
                taskCtx.TaskItem = (TaskViewItem)ReSerializator.DeSerialize(ReSerializator.Serialize(taskViewItem));
                taskCtx.CalculateStatistics();

                // create tree item
                TreeNode tn = new TreeNode();
                tn.Text = taskCtx.TaskItem.TaskName;
                tn.SelectedImageIndex = (int)IconsHolder.IconsIds.QueuedTask;
                tn.ImageIndex = (int)IconsHolder.IconsIds.QueuedTask;
                rootNode.Nodes.Add(tn);
                rootNode.Expand();
                taskCtx.itemNode = tn;

                // create list view item
                ListViewItem li = new ListViewItem();
                li.Text = taskCtx.TaskItem.TaskName;
                // Percent column: NumGroupsDone * 100 / TotalGroups computed as double. Example: 3
                // of 12 gives "25"; with 0 of 0 the double division gives NaN.
                li.SubItems.Add(((double)(taskCtx.NumGroupsDone * 100) / (double)taskCtx.TotalGroups).ToString());
                li.SubItems.Add(taskCtx.NumGroupsDone.ToString());
                li.SubItems.Add(taskCtx.TotalGroups.ToString());
                li.SubItems.Add(taskCtx.NumFilesDone.ToString());
                li.SubItems.Add(taskCtx.NumThreads.ToString());
                li.ImageIndex = (int)IconsHolder.IconsIds.QueuedTask;
                taskCtx.LVItem = li;

                //create form
                taskCtx.Form = new TaskInfoForm(taskCtx.TaskItem.Task.DownloadDir);
                // Calling Show between two Visible = false assignments makes the window handle get
                // created while the form stays hidden.
                taskCtx.Form.Visible = false;
                taskCtx.Form.Show();
                taskCtx.Form.Visible = false;

                taskCtx.Statister = taskCtx.Form.Statister;
                taskCtx.LoadInitialStat();

                listRunningTasks.Items.Add(li);

                prepShowTaskInfo(taskCtx);

                // The context, its tree node and its list row are each appended at the end of
                // their collection, so all three share one index, which SetTaskState and
                // RemoveTask rely on.
                taskCtxz.Add(taskCtx);
            }

            return retVal;
        }

        private static void RunNextThreadAt(int idx)
        {
            try
            {
                lock (syncTools)
                {
                    ((ToolsSet)toolsSets[idx]).State = ToolsSet.ToolsSetState.Activating;

                    ThreadStart ths = new ThreadStart(SpidingManager.SpidingWorker);
                    Thread th = new Thread(ths);
                    th.Start();

                    toolsObtaininWaiter.WaitOne();
                }
            }
            catch
            { }
        }
        
        /// <summary>
        /// Under syncTasks, finds the task by case-insensitive name and closes its progress bar and
        /// form, ignoring errors. It sets the task Stopped so its workers' CanNextStep returns
        /// false, then removes the context, list row and tree node at the same position.
        /// Afterwards, under syncState, it calls Quit on the connection of every worker set whose
        /// TaskName matches.
        /// </summary>
        internal static void RemoveTask(string taskName)
        {
            int pos;
            bool found;
            TaskContext element;

            lock (syncTasks)
            {
                pos = 0;
                found = false;
                element = null;

                foreach (TaskContext ctx in taskCtxz)
                {
                    if (ctx.TaskItem.TaskName.ToLower() == taskName.ToLower())
                    {
                        element = ctx;
                        try
                        {
                            ctx.progressBar.Close();
                        }
                        catch
                        { }
                        found = true;

                        ctx.State = TaskContext.ContextState.Stopped;
                        try
                        {
                            ctx.Form.Close();
                        }
                        catch { }
                        break;
                    }
                    pos++;
                }

                lock (taskCtxz.SyncRoot)
                {
                    if (found)
                    {
                        taskCtxz.Remove(element);
                        listRunningTasks.Items.RemoveAt(pos);
                        rootNode.Nodes.RemoveAt(pos);
                    }
                }
            }

            lock (syncState)
            {
                int _i = 0;

                foreach (ToolsSet ts in toolsSets)
                {
                    if (ts.TaskName.ToLower() == taskName.ToLower())
                    {
                        try
                        {
                            ts.NnntAgent.Quit();
                        }
                        catch
                        { }
                    }
                    _i++;
                }
            }
        }

        /// <summary>
        /// For content and attachment tasks, returns DownloadDir combined with the application
        /// folder, or null when that directory is missing. For other tasks it returns the collected
        /// .txt file in DownloadDir, named after the task, or null when the file is missing.
        /// Example: DownloadDir "out" and task "mails" give the application folder plus
        /// "out\mails.txt". Any error gives null.
        /// </summary>
        internal static string GetTaskOutputDir(string taskName)
        {
            try
            {
                foreach (TaskContext ctx in taskCtxz)
                {
                    if (ctx.TaskItem.TaskName.ToLower() == taskName.ToLower())
                    {
                        string retVal = null;
						if (ctx.TaskItem.Task is ContentMiningTask || ctx.TaskItem.Task is AttachMiningTask)
						{
							retVal = Path.Combine(System.Windows.Forms.Application.StartupPath, ctx.TaskItem.Task.DownloadDir);

							if (!Directory.Exists(retVal)) return null;

							return retVal;
						}
						retVal = Path.Combine(System.Windows.Forms.Application.StartupPath, ctx.TaskItem.Task.DownloadDir);

						retVal = Path.Combine(retVal, ctx.TaskItem.TaskName + ".txt");
						if (! File.Exists(retVal)) return null;

						return retVal;
					}
                }
            }
            catch
            {
                return null;
            }

            return null;
        }

        /// <summary>
        /// Returns Unknown when no task has this name or when the lookup throws.
        /// </summary>
        internal static TaskContext.ContextState GetTaskState(string taskName)
        {
            TaskContext.ContextState trg = TaskContext.ContextState.Unknown;

            try
            {
                lock (syncTasks)
                {
                    foreach (TaskContext tctx in taskCtxz)
                    {
                        if (tctx.TaskItem.TaskName.ToLower() == taskName.ToLower())
                        {
                            return tctx.State;
                        }
                    }
                }
            }
            catch
            { }

            return trg;
        }

        /// <summary>
        /// Under syncTasks, sets the new state on the named task, writes a note to its log and
        /// updates its icon. idx runs in step with i, so row idx in the tree and the list belongs
        /// to the context at that position. All errors are ignored.
        /// </summary>
        internal static void SetTaskState(string taskName, TaskContext.ContextState ctxState)
        {
            try
            {
                lock (syncTasks)
                {
                    int idx = 0;
                    for (int i = 0; i < taskCtxz.Count; i++)
                    {
                        TaskContext tctx = (TaskContext)taskCtxz[i];
                        if (tctx.TaskItem.TaskName.ToLower() == taskName.ToLower())
                        {
                            tctx.State = ctxState;

                            IconsHolder.IconsIds id = IconsHolder.IconsIds.QueuedTask;
                            switch (ctxState)
                            {
                                case TaskContext.ContextState.Paused:
                                    {
                                        id = IconsHolder.IconsIds.PausedTask;
                                        tctx.LogNotes.AppendNote(new Note("Task forced to be paused...", Color.DarkBlue));
                                        break;
                                    }
                                case TaskContext.ContextState.Queued:
                                    {
                                        id = IconsHolder.IconsIds.QueuedTask;
                                        tctx.LogNotes.AppendNote(new Note("Task is waiting processing...", Color.DarkBlue));
                                        break;
                                    }
                                case TaskContext.ContextState.Running:
                                    {

                                        // Before running, each group item's GList is replaced by
                                        // the one from GroupsListsView.groupViewItems with the
                                        // same Name, so the task works with the current server
                                        // settings; UpdateGroupsLists then refreshes the context
                                        // from it.
                                        try
                                        {
                                            for (int j = 0; j < tctx.TaskItem.Task.GroupsItems.Length; j++)
                                            {
                                                foreach (GroupsListViewItem gi in GroupsListsView.groupViewItems)
                                                {
                                                    if (tctx.TaskItem.Task.GroupsItems[j].Name == gi.Name)
                                                    {
                                                        tctx.TaskItem.Task.GroupsItems[j].GList = gi.GList;
                                                        tctx.UpdateGroupsLists(gi);
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        catch
                                        { }

                                        id = IconsHolder.IconsIds.RunningTask;
                                        tctx.LogNotes.AppendNote(new Note("Task is processing...", Color.DarkBlue));
                                        // A worker thread gets here from the pooler: the form is shown on the
                                        // thread that made it, as Mono's X11 driver hangs on a cross-thread Show.
                                        tctx.Form.BeginInvoke(new MethodInvoker(tctx.Form.Show));
                                        break;
                                    }
                                case TaskContext.ContextState.Stopped:
                                    {
                                        id = IconsHolder.IconsIds.StoppedTask;
                                        tctx.LogNotes.AppendNote(new Note("Task forced to be stopped...", Color.DarkBlue));
                                        break;
                                    }
                            }

                            TreeNode node = rootNode.Nodes[idx];
                            ListViewItem row = listRunningTasks.Items[idx];
                            OnUiThread(listRunningTasks, delegate
                            {
                                node.ImageIndex = (int)id;
                                node.SelectedImageIndex = (int)id;

                                row.ImageIndex = (int)id;
                            });
                        }
                        idx++;
                    }
                }
            }
            catch (Exception)
            {}
        }
        /// <summary>
        /// Makes sure the Data folder exists and, when the storage file is missing, first writes
        /// one with SaveData. It then reads the whole file and passes each child element's text to
        /// TaskContext.ResolveObject. Each context it gets back receives a fresh speed counter and
        /// a hidden info form, and is added to taskCtxz. An entry that fails is skipped; a
        /// file-level error is ignored and keeps the tasks loaded before it. Tree and list rows are
        /// made later by Load2Graphics.
        /// </summary>
        public static void LoadData()
        {
            NNTPlib nntp = new NNTPlib();
            StreamReader srd = null;

            if (!Directory.Exists("Data"))
            {
                Directory.CreateDirectory("Data");
            }

            if (!File.Exists(StorageFileName))
            {
                SaveData();
            }

            try
            {
                srd = new StreamReader(StorageFileName, Encoding.Default);
                string content = srd.ReadToEnd();

                XmlDocument xmldoc = new XmlDocument();
                xmldoc.LoadXml(content);
                XmlElement docElem = xmldoc.DocumentElement;

                lock(syncTasks)
                {
                    foreach ( XmlElement ce in docElem.ChildNodes )
                    {
                        TaskContext tc = TaskContext.ResolveObject(ce.InnerText);
                        if ( tc != null )
                        {
                            try
                            {
                                tc.speedStat = new SpeedStat();

                                tc.Form = null;

                                tc.Form = new TaskInfoForm(tc.TaskItem.Task.DownloadDir);
                                tc.Form.Visible = false;
                                tc.Form.Show();
                                tc.Form.Visible = false;

                                tc.Statister = tc.Form.Statister;
                                tc.LoadInitialStat();

                                prepShowTaskInfo(tc);

                                taskCtxz.Add(tc);
                            }
                            catch (Exception)
                            {
                                continue;
                            }
                        }
                    }
                }

            }
            catch (Exception)
            {
            }
            finally
            {
                if (srd != null)
                {
                    srd.Close();
                    srd = null;
                }
            }
        }

        /// <summary>
        /// Builds a fresh hidden info form for every context and prepares its view, the same way
        /// LoadData does for each loaded entry.
        /// </summary>
        public static void createform()
        {
            foreach (TaskContext tc in taskCtxz)
            {
                tc.Form = new TaskInfoForm(tc.TaskItem.Task.DownloadDir);
                tc.Form.Visible = false;
                tc.Form.Show();
                tc.Form.Visible = false;

                tc.Statister = tc.Form.Statister;
                tc.LoadInitialStat();

                prepShowTaskInfo(tc);
            }
        }

        /// <summary>
        /// Writes a root element with one child per task, whose text is that task's
        /// GetPersistentData string, indented by four spaces. The file is written with
        /// Encoding.Default, the same encoding LoadData reads it with. Any error is ignored, and
        /// the writer is always closed.
        /// </summary>
        public static void SaveData()
        {
            XmlTextWriter xtw = null;

            try
            {
                xtw = new XmlTextWriter(StorageFileName, Encoding.Default);

                XmlDocument doc = new XmlDocument();
                XmlElement docElem = doc.CreateElement(XmlTokenSpcs.DocumentNode.ToString());
                doc.AppendChild(docElem);

                lock (syncTasks)
                {
                    foreach (TaskContext tt in taskCtxz)
                    {
                        string str = TaskContext.GetPersistentData(tt);
                        XmlElement elem = doc.CreateElement(XmlTokenSpcs.EntryNode.ToString());
                        elem.InnerText = str;
                        docElem.AppendChild(elem);
                    }
                }

                xtw.Formatting = Formatting.Indented;
                xtw.Indentation = 4;
                doc.WriteTo(xtw);
                xtw.Flush();

            }
            catch
            {
            }
            finally
            {
                if (xtw != null)
                {
                    xtw.Close();
                    xtw = null;
                }
            }
        }

        /// <summary>
        /// Stores the tree root and list view that all node and row updates in this class write to.
        /// </summary>
        internal static void SetGuiz(TreeNode rootNode, ListView listView)
        {
            listRunningTasks = listView;
            SpidingManager.rootNode = rootNode;
        }

        /// <summary>
        /// Changes a window of the engine (the task rows and nodes, a task's row cells, its
        /// monitor) on the thread that made owner: at once on that thread, handed over to it
        /// from the pooler and the workers.
        /// </summary>
        internal static void OnUiThread(Control owner, MethodInvoker change)
        {
            if (owner.InvokeRequired) owner.BeginInvoke(change);
            else change();
        }

        /// <summary>
        /// Builds the tree node and list row for every context already loaded, in list order, with
        /// the icon matching its saved state. A context that throws gets no rows.
        /// </summary>
        public static void Load2Graphics()
        {
            foreach (TaskContext tc in taskCtxz)
            {
                try
                {
                    IconsHolder.IconsIds id = IconsHolder.IconsIds.QueuedTask;
                    switch (tc.State)
                    {
                        case TaskContext.ContextState.Paused:
                            {
                                id = IconsHolder.IconsIds.PausedTask;
                                break;
                            }
                        case TaskContext.ContextState.Queued:
                            {
                                id = IconsHolder.IconsIds.QueuedTask;
                                break;
                            }
                        case TaskContext.ContextState.Running:
                            {
                                id = IconsHolder.IconsIds.RunningTask;
                                break;
                            }
                        case TaskContext.ContextState.Stopped:
                            {
                                id = IconsHolder.IconsIds.StoppedTask;
                                break;
                            }
                    }

                    // create tree item
                    TreeNode tn = new TreeNode();
                    tn.Text = tc.TaskItem.TaskName;
                    tn.ImageIndex = (int)id;
                    tn.SelectedImageIndex = (int)id;
                    rootNode.Nodes.Add(tn);
                    tc.itemNode = tn;

                    // create list view item
                    ListViewItem li = new ListViewItem();
                    li.Text = tc.TaskItem.TaskName;
                    li.SubItems.Add(((double)(tc.NumGroupsDone * 100) / (double)tc.TotalGroups).ToString());
                    li.SubItems.Add(tc.NumGroupsDone.ToString());
                    li.SubItems.Add(tc.TotalGroups.ToString());
                    li.SubItems.Add(tc.NumFilesDone.ToString());
                    li.SubItems.Add(tc.NumThreads.ToString());
                    li.ImageIndex = (int)id;
                    tc.LVItem = li;
                    listRunningTasks.Items.Add(li);
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// Returns the index of the first character where the two strings differ, or -1 when either
        /// string is empty or fString ends before any difference is found. Example: ("abcd",
        /// "abxd") gives 2, ("ab", "abc") gives -1 and ("abc", "ab") gives 2.
        /// </summary>
        internal static int Compare(string fString, string sString)
        {
            if (fString.Length == 0 || sString.Length == 0) return -1;

            for (int i = 0; i < fString.Length; i++)
            {
                if (sString.Length > i && fString[i] == sString[i])
                { }
                else
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Pulls a file name out of an article subject. When the subject holds at least two quote
        /// marks, the last quoted token that has a dot before an extension is used; otherwise the
        /// last token with a dot and no space, quote or "&gt;" is used. Quotes are then removed and
        /// any directory part is dropped. Example: 'Pics "beach.jpg" (1/3)' gives "beach.jpg". No
        /// match gives an empty string.
        /// </summary>
        internal static string GetFileName(string subj)
        {
            string fileName = string.Empty;

            Match mth = null;
            // if subject contains file name in quotes
            if ((subj.IndexOf("\"") >= 0) && (subj.LastIndexOf("\"") >= 0) && (subj.IndexOf("\"") != subj.LastIndexOf("\"")))
            {
                MatchCollection mthx = new Regex("\"[^\"]+\\.[^\"()=\\.]+\"").Matches(subj);
                if (mthx.Count > 0) mth = mthx[mthx.Count - 1];
            }
            else
            {
                MatchCollection mthx = new Regex("[^ \"\\>]+\\.[^ \"()=\\.]+").Matches(subj);
                if (mthx.Count > 0) mth = mthx[mthx.Count - 1];
            }

            if ((mth != null) && (mth.Value.Length > 0))
            {
                fileName = mth.Value.Trim().Replace("\"", "");
            }

            try
            {
                // Path.GetFileName throws on invalid path characters; the empty catch then keeps
                // the name found by the regular expression.
                fileName = Path.GetFileName(fileName);
            }
            catch
            {
            }

            return fileName;
        }

        private static void decoder()
        {
            DecodeItem dcdItem = null;

            AdvMsgsUtility msgParser = new AdvMsgsUtility();
            UUECollector uueCol = null;
            string tmpCurDur = string.Empty;

            TaskContext currentTc = null;

            while (isSrvRunning)
            {
                try
                {
                    Thread.Sleep(10);

                    ToolsSet tls;
                    ArticleItem body;

                    bool found = false;

                    foreach (TaskContext tc in taskCtxz)
                    {
                        lock (tc.decodeItems.SyncRoot)
                        {
                            if (tc.decodeItems.Count > 0)
                            {
                                dcdItem = (DecodeItem)tc.decodeItems.Dequeue();
                                currentTc = tc;
                                found = true;
                                break;
                            }
                        }
                    }

                    if (!found)
                    {
                        continue;
                    }

                    currentTc.UpdateSpoolStat();

                    tls = dcdItem.Tools;
                    body = dcdItem.Body;

                    if (uueCol == null || tmpCurDur != Path.Combine(System.Environment.CurrentDirectory, currentTc.TaskItem.Task.DownloadDir))
                    {
                        uueCol = new UUECollector(Path.Combine(System.Environment.CurrentDirectory, currentTc.TaskItem.Task.DownloadDir));
                        tmpCurDur = Path.Combine(System.Environment.CurrentDirectory, currentTc.TaskItem.Task.DownloadDir);
                    }

                    decodeItem(uueCol, body, msgParser, currentTc);
                }
                catch (Exception)
                {
                    //let's continue decoding
                    continue;
                }
                finally
                {

                }
            }
        }

        /// <summary>
        /// Returns false when the lower-cased extension contains "exe", "pif", "com", "scr" or
        /// "bat" anywhere. Example: "a.EXE" gives false and "b.txt" gives true; a name with no
        /// extension gives true. Callers apply it only when the task's SafeOnly is set.
        /// </summary>
        private static bool isSafe(string filename)
        {
            string ext = Path.GetExtension(filename).ToLower();
            if (ext.IndexOf("exe") >= 0 ||
                ext.IndexOf("pif") >= 0 ||
                ext.IndexOf("com") >= 0 ||
                ext.IndexOf("scr") >= 0 ||
                ext.IndexOf("bat") >= 0
                ) return false;

            return true;
        }

        /// <summary>
        /// Splits the article into attachment items and adds their count to the task's done total.
        /// Each item whose file name passes the task's AttachFilter is handled in one of two ways.
        /// A single-part item (inlined, or encoded without section data and with total size 0) is
        /// decoded and written straight to its file. A multi-part item is numbered from the
        /// subject, stored in the collector and then joined if possible. An exception in one item
        /// only skips that item.
        /// </summary>
        private static void decodeItem(UUECollector uueCol, ArticleItem body, AdvMsgsUtility msgParser, TaskContext taskCtx)
        {
            SplittedMsg splMsg = null;
            try
            {
                splMsg = msgParser.SplitMessage(body);
            }
            catch
            {
                splMsg = null;
            }

            if (splMsg != null)
            {
                taskCtx.AddItemsDone(splMsg.AI.Length);
                AttachItem itm = null;
                string tmppstr = string.Empty;
                for (int i = 0; i < splMsg.AI.Length; i++)
                {
                    itm = splMsg.AI[i];
                    itm.DebugSourceArticle = body.Subject + "\r\n\r\n" + body.Content;
                    try
                    {
                        if (itm != null)
                            if (IsSatisfyToFilters(itm.FileName, ((AttachMiningTask)taskCtx.TaskItem.Task).AttachFilter))
                            {
                                // Items with no section count and no total size are treated as
                                // whole files and handled in this branch.
                                if (itm.AT == Veldaren.Net.Nntp.Helper.AttachTypes.BINARY_INLINED ||
                                   (itm.AT == Veldaren.Net.Nntp.Helper.AttachTypes.BINARY_ENCODED &&
                                    itm.Sections_Count <= 0 && itm.total_size == 0)
                                   )
                                {
                                    // A file name found in the subject replaces the attachment's
                                    // own name, and only the file part of the result is kept.
                                    string subjFileName = GetFileName(body.Subject).Trim();

                                    if (subjFileName.Length > 0)
                                        itm.FileName = subjFileName;

                                    try
                                    {
                                        itm.FileName = Path.GetFileName(itm.FileName);
                                    }
                                    catch
                                    {
                                        continue;
                                    }

                                    if (itm.FileName.Trim() == string.Empty)
                                    {
                                        continue;
                                    }

                                    string content = msgParser.DecodeMessage(itm);

                                    string fileName = itm.FileName;

                                    if (taskCtx.TaskItem.Task.SafeOnly && !isSafe(itm.FileName))
                                    {
                                        continue;
                                    }

                                    // syncForAttachWritting makes attachment writes from different
                                    // threads happen one after another. OpenOrCreate with a Seek
                                    // to itm.offset writes into any existing file at that offset
                                    // without truncating it first.
                                    lock (syncForAttachWritting)
                                    {
                                        FileStream fs = null;
                                        try
                                        {
                                            taskCtx.Form.FileLogger.AddFile(fileName,
                                                content.Length, itm.size, itm.Sections_Count, 0);

                                            fs = new FileStream(
                                                Path.Combine(System.Environment.CurrentDirectory,
                                                taskCtx.TaskItem.Task.DownloadDir,
                                                fileName), FileMode.OpenOrCreate);

                                            fs.Seek(itm.offset, SeekOrigin.Begin);

                                            byte[] arr = Encoding.Default.GetBytes(content);

                                            fs.Write(arr, 0, arr.Length);

                                            taskCtx.Form.FileLogger.SetFileComplete(fileName, MessageCompleted.Ok, taskCtx.Form.cShowLast.Checked);
                                        }
                                        catch { }
                                        finally
                                        {
                                            if (fs != null)
                                            {
                                                fs.Close();
                                                fs = null;
                                            }

                                        }
                                    }
                                }
                                else
                                {
                                    string subjFileName = GetFileName(body.Subject);
                                    // Section numbers missing from the item are read from the
                                    // first "(a?b)" group in the subject, with any single
                                    // character between the numbers. Example: "file.rar (3/10)"
                                    // gives section 3 of 10. A subject without such a group is
                                    // taken as part 1 of 1.
                                    if (itm.Section == 0 || itm.Sections_Count == 0)
                                    {
                                        string str = body.Subject;
                                        Match rm1 = new Regex(@"\(\s*(?<a>\d+)\s*.\s*(?<b>\d+)\s*\)").Match(str);
                                        if (rm1.Success)
                                        {
                                            try
                                            {
                                                itm.Section = int.Parse(rm1.Groups["a"].Value.Trim());
                                                itm.Sections_Count = int.Parse(rm1.Groups["b"].Value.Trim());
                                            }
                                            catch
                                            { }
                                        }
                                        else
                                        {
                                            itm.Section = 1;
                                            itm.Sections_Count = 1;
                                        }
                                    }

                                    itm.FileName = itm.FileName.Trim();

                                    // The subject-derived name wins for multi-part items and for
                                    // items with no name, so every part of a set is stored under
                                    // one name.
                                    if (subjFileName.Length > 0)
                                        if (itm.Sections_Count > 1 || itm.FileName == string.Empty)
                                            itm.FileName = subjFileName;

                                    try
                                    {
                                        itm.FileName = Path.GetFileName(itm.FileName);
                                    }
                                    catch { }

                                    // Section 0 means the numbers could not be read, and such an
                                    // item is skipped along with any item left without a name.
                                    if (itm.Section == 0 || itm.FileName == string.Empty)
                                    {
                                        continue;
                                    }
                                    
                                    if (taskCtx.TaskItem.Task.SafeOnly && !isSafe(itm.FileName))
                                    {
                                        continue;
                                    }

                                    // tmppstr holds the last name stored during this call, so
                                    // later items in the same article with the same name are
                                    // skipped.
                                    if (tmppstr == itm.FileName)
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        tmppstr = itm.FileName;
                                    }

                                    int itmsz = 0;

                                    int decodedOffset = 0;
                                    int numParts = itm.Sections_Count;

                                    // AddToStorage returns the size it stored and sets
                                    // decodedOffset; both go to the file logger together with the
                                    // total size and part count.
                                    itmsz = uueCol.AddToStorage(itm, ref decodedOffset);

                                    taskCtx.Form.FileLogger.AddFile(itm.FileName, itmsz, itm.total_size, numParts, decodedOffset);

                                    bool isOk = false;
                                    // JoinParts is called with false when the part count is known
                                    // and with true when it is 0. The file is marked complete only
                                    // when the join reports success.
                                    if (itm.Sections_Count > 0)
                                    {
                                        isOk = uueCol.JoinParts(false, itm.FileName);
                                    }
                                    else
                                    {
                                        isOk = uueCol.JoinParts(true, itm.FileName);
                                    }

                                    if (isOk)
                                    {
                                        taskCtx.Form.FileLogger.SetFileComplete(itm.FileName, MessageCompleted.Ok, taskCtx.Form.cShowLast.Checked);
                                    }
                                }
                            }
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    itm = null;
                }
            }

            splMsg = null;
        }

        

        private static volatile AutoResetEvent thrQtyNormalizer = new AutoResetEvent(true);

        /// <summary>
        /// Set by SetGuiz; rows here keep the same order as taskCtxz.
        /// </summary>
        private static ListView listRunningTasks = null;

        /// <summary>
        /// Set by SetGuiz; its child nodes keep the same order as taskCtxz.
        /// </summary>
        private static TreeNode rootNode = null;


        private static volatile object syncPerServer = "Syncronizer#ThrPerServer";
        /// <summary>
        /// syncState guards starting and stopping the service, syncTools guards adding worker sets,
        /// and syncTasks guards the task list and its rows.
        /// </summary>
        private static volatile object syncState = "Syncronizer#State";
        private static volatile object syncTools = "Syncronizer#Tools";
        private static volatile object syncTasks = "Syncronizer#Tasks";
        private static volatile object syncContentFile = "Syncronizer#ContentFiles";
        
        /// <summary>
        /// Used by ProcessGroup around appends to a task's address file.
        /// </summary>
        private static volatile object syncUrlsSaving = "Syncronizer#UrlsSaving";
        /// <summary>
        /// Used by decodeItem around writes of single-part attachments.
        /// </summary>
        private static volatile object syncForAttachWritting = "Syncronizer#AttachWritting";
        private static volatile object syncFormCreating = new object();

        /// <summary>
        /// Read by pooler and PoolKeeperHandler and set through Pool.
        /// </summary>
        private static volatile int POOL = 5;

        /// <summary>
        /// Set by StartService and cleared by StopService, both under syncState.
        /// </summary>
        private static volatile bool isSrvRunning = false;

        /// <summary>
        /// One entry per worker thread ever started since the last StopService, each holding its
        /// state, thread, connection and current task and group.
        /// </summary>
        private static volatile ArrayList toolsSets = new ArrayList();
        /// <summary>
        /// The running task contexts, in the same order as their tree nodes and list rows.
        /// </summary>
        private static volatile ArrayList taskCtxz = new ArrayList();

        /// <summary>
        /// The pooler thread; StartService replaces it and StopService aborts it.
        /// </summary>
        private static volatile Thread poolKeeper = null;

        /// <summary>
        /// Starts unsignalled and resets itself after releasing one waiter, so each Set from
        /// SpidingWorker releases exactly one waiting starter.
        /// </summary>
        private static volatile AutoResetEvent toolsObtaininWaiter = new AutoResetEvent(false);

        /// <summary>
        /// The task and note count last shown by ShowLogForaTaskNamed, compared on timered calls to
        /// decide whether to redraw.
        /// </summary>
        private static TaskContext lastTaskCtx = null;
        private static int lastNumNotes = 0;
    }
}
