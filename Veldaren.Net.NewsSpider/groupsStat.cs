namespace Veldaren.Net.NewsSpider
{
	/// <summary>
	/// Delegate for getting estimated messages in selected group.
	/// </summary>
	public delegate void groupsStat(string groupName, int msgs);
}
