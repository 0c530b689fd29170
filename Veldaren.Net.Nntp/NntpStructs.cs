using System;

namespace Veldaren.Net.Nntp
{
	/// <summary>
	/// <para>NntpStructs represents helping structs for NNTPlib</para>
	/// </summary>
	public struct ArticleItem
	{
		public string MsgId;
		public int MsgNum;
		public string Content;
		public string Subject;
		public int Size;
	}
	public struct ErrorInfo
	{
		public int ErrorCode;
		public string ErrorMessage;
	}
	[Serializable()]
	public class XoverParams
	{
		public string Subject = string.Empty;
		public int Size = 0;
		public XoverParams(string Subject,int Size)
		{
			this.Subject = Subject;
			this.Size = Size;
		}
	}
	public enum ArticleParts
	{
		HEAD,
		BODY,
		ARTICLE,
		// The whole article too: attachment tasks decode its body, the other tasks read its head lines
		ARTICLE_HEAD,
		ARTICLE_BODY
	}
	public delegate void AddMessageStatProc(string msgNum, string subject, int btsRecvd, int estimatedSize, string Group);
	public delegate void BeforeGetMessageEventHandler(object source, OnBeforeGetMessageEventArgs evArg);
	public delegate void UpdateMessageSendingProc(int btsSended);
	public delegate void UpdateMessageStatProc(string msgNum, int btsRecvd);
}
