/*
 * Holds an ArticleItem together with a ToolsSet, both set once through the constructor into
 * internal fields.
 */
using Veldaren.Net.Nntp;

namespace Veldaren.Net.NewsSpider
{
	internal class DecodeItem
	{
		internal DecodeItem(ArticleItem body, ToolsSet tools)
		{
			Body		= body;
			Tools		= tools;
		}

		internal ArticleItem		Body;
		internal ToolsSet			Tools;
	}
}
