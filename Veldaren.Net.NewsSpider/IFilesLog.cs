/*
 * Reports files attached to downloaded messages. AddFile registers a file with its part size,
 * estimated size and part counts, and SetFileComplete later closes the same file name as Ok or
 * Error.
 */
namespace Veldaren.Net.NewsSpider
{
	/// <summary>
	/// Specific info for attached file that was downloaded.
	/// </summary>
	internal enum MessageCompleted
	{
		Ok,
		Error
	}

	/// <summary>
	/// Interface used for sending messages attached file(s) info.
	/// </summary>
	internal interface IFilesLog
	{
		void AddFile(string fileName, int partSize, int estimatedSize, int numParts, int partsOnDisk);
		void SetFileComplete(string fileName, MessageCompleted spc, bool SelectFile);
	}
}
