/*
 * Serializable task type that adds nothing to MiningTask beyond a public parameterless
 * constructor.
 */
using System;

namespace Veldaren.Net.NewsSpider
{
	[Serializable]
	internal sealed class ContentMiningTask : MiningTask
	{
		public ContentMiningTask()
		{
		}
	}
}
