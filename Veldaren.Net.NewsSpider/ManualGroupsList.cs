/*
 * Gives hand-entered group lists a fixed date parsed from a constant.
 */
using System;

namespace Veldaren.Net.NewsSpider
{
	[Serializable]
	internal sealed class ManualGroupsList : GroupsList
	{
		internal ManualGroupsList()
		{
			this.date=DateTime.Parse("1/1/1900");
		}
	}
}
