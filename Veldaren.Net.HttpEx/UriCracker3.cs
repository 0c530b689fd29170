using System;
using System.Text;

namespace Veldaren.Net
{
	/// <summary>
	/// Cracks an absolute URL string; a POST sends the URL's query as its form body.
	/// </summary>
	public class UriCracker3 : IUriCracker
	{
		private Uri uri = null;

		public UriCracker3(string url)
		{
			uri = new Uri(url);
		}

		public Uri Uri
		{
			get
			{
				return uri;
			}
		}

		public string Scheme
		{
			get
			{
				return uri.Scheme;
			}
		}

		public string Host
		{
			get
			{
				return uri.Host;
			}
		}

		public int Port
		{
			get
			{
				return uri.Port;
			}
		}

		public string Query
		{
			get
			{
				return uri.Query;
			}
		}

		public string getServerModuleName()
		{
			return uri.GetLeftPart(UriPartial.Path);
		}

		public byte[] getBytesPOST()
		{
			return Encoding.Default.GetBytes(uri.Query.TrimStart('?'));
		}
	}
}
