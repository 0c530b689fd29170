/*
 * Builds the text of a GET request by filling placeholders in a fixed template; Data rebuilds the
 * text on each read.
 */
using System;

namespace Veldaren.Net.HttpEx
{
	/// <summary>
	/// Summary description for RawHttpGetPacket.
	/// </summary>
	class RawHttpGetPacket
	{
		private string host = null;

		private string absolutePath = null;

		private string agent = null;

		private string headers = null;

		/// <summary>
		/// &lt;USER_AGENT&gt; and &lt;HEADERS&gt; sit directly before the Host line, so any header
		/// text put there must end in CRLF.
		/// </summary>
		private string innerTemplate = "GET <ABS_PATH> HTTP/1.1\r\n" +
			"Connection: Keep-Alive\r\n" +
			"Accept: image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, application/x-shockwave-flash, */*\r\n" +
			"<USER_AGENT><HEADERS>Host: <HOST_NAME>\r\n" +
			"\r\n";

		private string innerGetData = null;

		#region Properties
		public string Data
		{
			get
			{
				innerGetData 
					= innerTemplate.Replace("<ABS_PATH>", absolutePath);
				innerGetData 
					= innerGetData.Replace("<HOST_NAME>", host);

				// String.Replace with a null replacement deletes the placeholder, so a null agent
				// or null headers leaves no line behind.
				if(agent != null)
					innerGetData = innerGetData.Replace("<USER_AGENT>", 
						"User-Agent: " + agent + "\r\n");
				else
					innerGetData = innerGetData.Replace("<USER_AGENT>", 
						agent);

				innerGetData = innerGetData.Replace("<HEADERS>",
					headers);

				return innerGetData;
			}
		}

		public string Agent
		{
			get
			{
				return agent;
			}
			set
			{
				agent = value;
			}
		}

		public string Host
		{
			get
			{
				return host;
			}
			set
			{
				host = value;
			}
		}

		/// <summary>
		/// Holds the full request target, path plus query, which goes right after GET.
		/// </summary>
		public string AbsoluteQuery
		{
			get
			{
				return absolutePath;
			}
			set
			{
				absolutePath = value;
			}
		}

		public string Headers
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

		#endregion
	}
}
