namespace Veldaren.Net.HttpEx
{
	/// <summary>
	/// Summary description for HttpFindEndPointTask.
	/// </summary>
	public sealed class HttpFindEndPointTask : HttpTask
	{
		public HttpFindEndPointTask(){}

		/// <summary>
		/// Keeps the Id of the given task, as the HttpTask copy constructor does.
		/// </summary>
		internal HttpFindEndPointTask(HttpTask httpTask) : 
			base(httpTask){}
	}
}
