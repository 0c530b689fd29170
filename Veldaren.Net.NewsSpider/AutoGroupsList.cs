/*
 * A group list whose date starts at 1 January 1900, plus an optional mask string.
 */
using System;

namespace Veldaren.Net.NewsSpider
{
    [Serializable]
	internal sealed class AutoGroupsList : GroupsList
	{
		private string pseudoMask = null;
		internal AutoGroupsList ()
		{
			// 1/1/1900 reads the same whether the culture puts month or day first.
			date = DateTime.Parse ("1/1/1900");
		}

		internal string PseudoMask
		{
			get { return pseudoMask; }
			set { pseudoMask = value; }
		}
	}
}
