/*
 * Adds a third filter array, for attachment names, to the shared mining settings. It starts null.
 */
using System;
using Veldaren.Net.Nntp;

namespace Veldaren.Net.NewsSpider
{
	[Serializable]
	internal sealed class AttachMiningTask : MiningTask
	{
		private Filter [] attachNamesFilters = null;

		public AttachMiningTask ()
		{
		}

		internal Filter [] AttachFilter
		{
			get { return attachNamesFilters; }
			set { attachNamesFilters = value; }
		}
	}
}
