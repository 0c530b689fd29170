namespace Veldaren.Net.HttpEx
{
	/// <summary>
	/// Summary description for BeforeDownloadEventHandler.
	/// </summary>
	public delegate void BeforeDownloadEventHandler(object sender, 
		BeforeDownloadEventArg evArg);
}
