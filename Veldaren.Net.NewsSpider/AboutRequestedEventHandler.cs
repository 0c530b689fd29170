namespace Veldaren.Net.NewsSpider
{
	/// <summary>
	/// About delegate.
	/// </summary>
	public delegate void AboutRequestedEventHandler(object sender, AboutRequestedEventArgs evArg);
}
