namespace Veldaren.Net.NewsSpider
{
	/// <summary>
	/// HelpRequested delegate.
	/// </summary>
	public delegate void HelpRequestedEventHandler(object sender, HelpRequestedEventArgs evArg);
}
