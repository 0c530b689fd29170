/*
 * Commands sent to tree nodes through IManagerExplorer.ExecuteCmd, with fixed uint values.
 */
namespace Veldaren.Net.NewsSpider
{
	/// <summary>
	/// Executable commands.
	/// </summary>
	internal enum ExCommand: uint
	{
		Select=0,
		ShowMenu=1
	}
}
