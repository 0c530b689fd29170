/*
 * Implements IRunTaskStat's write-only properties by writing each value straight into a
 * TaskInfoForm's caption, status bar panels and progress bars, on the window's thread. Callers
 * holding only the interface can therefore update the statistics window from any thread, and each
 * property owns one fixed status bar panel index.
 */
using System;

namespace Veldaren.Net.NewsSpider
{
	internal sealed class TaskStat : IRunTaskStat
	{
		TaskInfoForm tif = null;
		internal TaskStat(TaskInfoForm tif)
		{
			this.tif = tif;
		}
		int IRunTaskStat.DoneOfGroups
		{
			set
			{
				SpidingManager.OnUiThread(tif, delegate
				{
					// A value outside pDone's range makes ProgressBar.Value throw; the empty catch
					// drops that error, after the panel text has already changed.
					try
					{
						tif.statusBar1.Panels[2].Text = "Done(%): "+value.ToString();
						tif.pDone.Value = value;
					}
					catch{}
				});
			}
		}
		TaskContext.ContextState IRunTaskStat.State
		{
			set
			{
				SpidingManager.OnUiThread(tif, delegate
				{
					tif.Text = "Statistics   "+"("+value.ToString()+")";
				});
			}
		}
		int IRunTaskStat.DecodingSpool
		{
			set
			{
				SpidingManager.OnUiThread(tif, delegate
				{
					// Raising Maximum first keeps Value within range: a spool of 50 on a bar whose
					// Maximum is 40 sets Maximum to 51 and then Value to 50.
					if(value > tif.pSpool.Maximum) tif.pSpool.Maximum=value+1;
					tif.pSpool.Value = value;
				});
			}
		}
		double IRunTaskStat.AverageSpeed
		{
			set
			{
				SpidingManager.OnUiThread(tif, delegate
				{
					// The value is divided by 1024 and rounded to two decimals, so 153600 shows as
					// 150.
					tif.statusBar1.Panels[1].Text = "Kbps: "+Math.Round((value/1024), 2);
				});
			}
		}
		string IRunTaskStat.TaskName
		{
			set
			{
				SpidingManager.OnUiThread(tif, delegate
				{
					tif.statusBar1.Panels[0].Text = "TaskName: "+value;
				});
			}
		}
		int IRunTaskStat.TotalGroups
		{
			set
			{
				SpidingManager.OnUiThread(tif, delegate
				{
					tif.statusBar1.Panels[5].Text = "Total groups: "+value.ToString();
				});
			}
		}
		int IRunTaskStat.TotalGroupsDone
		{
			set
			{
				SpidingManager.OnUiThread(tif, delegate
				{
					tif.statusBar1.Panels[4].Text = "Group done: "+value.ToString();
				});
			}
		}
		int IRunTaskStat.TotalItemsDone
		{
			set
			{
				SpidingManager.OnUiThread(tif, delegate
				{
					tif.statusBar1.Panels[6].Text = "Item Done: "+value.ToString();
				});
			}
		}
	}
}
