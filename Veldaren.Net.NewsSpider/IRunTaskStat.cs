/*
 * Write-only sink through which a running task reports its name, state, group and item counts,
 * decoding backlog and average speed; TaskStat implements it over the statistics window.
 */
namespace Veldaren.Net.NewsSpider
{
	/// <summary>
	/// Interface for TasksMControl to pass TaskInfoForm.
	/// </summary>
	internal interface IRunTaskStat
	{
		string TaskName
		{
			set;
		}
		TaskContext.ContextState State
		{
			set;
		}
		int DoneOfGroups
		{
			set;
		}
		int TotalGroupsDone
		{
			set;
		}
		int TotalGroups
		{
			set;
		}
		int TotalItemsDone
		{
			set;
		}
		int DecodingSpool
		{
			set;
		}
		double AverageSpeed
		{
			set;
		}
	}
}
