/*
 * Download callbacks keyed by msgNum: AddMessage registers a message, UpdateStatistics reports its
 * received byte count, and SetMessageComplete ends it as Ok or Error.
 */
namespace Veldaren.Net.NewsSpider
{
	/// <summary>
	/// Receive stream from Nntp class and put it to the cache...
	/// </summary>
	internal interface IMessagesLog
	{
		void AddMessage(string msgNum, string subject, int bytesRecieved, int estimatedSize, string group);
		void UpdateStatistics(string msgNum, int bytesRecieved);
		void SetMessageComplete(string msgNum, MessageCompleted spc);
	}
}
