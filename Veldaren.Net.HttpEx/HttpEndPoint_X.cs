namespace Veldaren.Net.HttpEx
{
	/// <summary>
	/// The byte values carry no meaning; code compares only against the named members.
	/// </summary>
	public enum HttpTaskMethod : byte
	{
		Post = 240, Get = 239
	}

	/// <summary>
	/// Summary description for HttpEndPoint_X.
	/// </summary>
	public sealed class HttpEndPoint_X:HttpEndPoint
	{
		/// <summary>
		/// A new endpoint defaults to GET.
		/// </summary>
		private HttpTaskMethod taskMethod = HttpTaskMethod.Get;

		public HttpTaskMethod TaskMethod
		{
			get
			{
				return taskMethod;
			}
			set 
			{
				taskMethod = value;
			}
		}
	}
}
