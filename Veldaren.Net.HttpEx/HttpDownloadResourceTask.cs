namespace Veldaren.Net.HttpEx
{
	/// <summary>
	/// Summary description for HttpDownloadResourceTask.
	/// </summary>
	public sealed class HttpDownloadResourceTask:HttpTask
	{
		public HttpDownloadResourceTask()
		{}

		/// <summary>
		/// Lets a task of this type take over the Id of another task.
		/// </summary>
		internal HttpDownloadResourceTask(HttpTask httpTask):
			base(httpTask)
		{}
	}
}
