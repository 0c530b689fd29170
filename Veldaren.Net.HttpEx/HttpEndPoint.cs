/*
 * Abstract base for a request target holding a URL cracker and a header collection; headers start
 * as an empty collection, though the setter accepts null.
 */
using System.Net;

namespace Veldaren.Net.HttpEx
{
	/// <summary>
	/// Summary description for HttpEndPoint.
	/// </summary>
	public abstract class HttpEndPoint
	{
		protected IUriCracker dstUrl = null;

		protected WebHeaderCollection headers = new WebHeaderCollection();

		protected HttpEndPoint()
		{}

		public IUriCracker Url
		{
			get
			{
				return dstUrl;
			}
			set 
			{
				dstUrl = value;
			}
		}

		public WebHeaderCollection Headers
		{
			get
			{
				return headers;
			}
			set 
			{
				headers = value;
			}
		}

	}
}
