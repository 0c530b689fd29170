/*
 * Enumerations for a result's error level, a task context's state and a manager's run state.
 */
namespace Veldaren.Net.HttpEx
{
	public enum ErrorType:int
	{ FailedHttpLevel = 0, FailedTcpLevel = 1, Succeed = 2}

	enum ContextState : byte
	{
		Idle = 0,
		Processing = 1,
		NotAvailable = 2,
		WaitingActivating = 3
	}

	enum ManagerState : int
	{
		Started = 0,
		Stopped = 1
	}

}
