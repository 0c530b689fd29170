namespace Veldaren.Net.HttpEx
{
	/// <summary>
	/// Summary description for DownloadCompleteEventHandler.
	/// </summary>
	public delegate void DownloadCompleteEventHandler(object sender, 
		DownloadCompleteEventArg evArg);
}
