/*
 * Builds the header block and form body of a POST request by filling placeholders in a fixed
 * template; Request rebuilds the text on each read.
 */
using System;

namespace Veldaren.Net.HttpEx
{
	/// <summary>
	/// Summary description for RawHttpPostPacket.
	/// </summary>
	class RawHttpPostPacket
	{
		#region FieldMember
		private string host = null;

		private string modulePath = null;

		private string query = null;

		private string agent = null;

		private string headers = null;

		/// <summary>
		/// Expect: 100-continue makes a server answer the header block with an interim reply before
		/// the body is sent, which the driver waits for.
		/// </summary>
		private string innerTemplate= "POST <MODULE> HTTP/1.1\r\n" +
			"Content-Type: application/x-www-form-urlencoded\r\n" +
			"Content-Length: <LENGTH>\r\n" +
			"Expect: 100-continue\r\n" +
			"<USER_AGENT><HEADERS>Connection: Keep-Alive\r\n" +
			"Host: <HOST_NAME>\r\n" +
			"\r\n";
		private string innerPostRequest = null;
		#endregion

		#region Properties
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

		public string Query
		{
			get
			{
				return query;
			}
			set
			{
				query = value;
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

		public string AbsolutePath
		{
			get
			{
				return modulePath;
			}
			set
			{
				modulePath = value;
			}
		}

		public string Request
		{
			get
			{
				innerPostRequest
					= innerTemplate.Replace("<MODULE>", modulePath);

				innerPostRequest
					= innerPostRequest.Replace("<HOST_NAME>", host);

				// Content-Length counts the characters of query, which equal the bytes sent
				// because the driver writes one byte per character; query must be set, or this
				// throws.
				innerPostRequest
					= innerPostRequest.Replace("<LENGTH>", 
					query.Length.ToString());

				if(agent != null)
					innerPostRequest = innerPostRequest.Replace("<USER_AGENT>", 
						"User-Agent: " + agent + "\r\n");
				else
					innerPostRequest = innerPostRequest.Replace("<USER_AGENT>", 
						null);
				
				innerPostRequest = innerPostRequest.Replace("<HEADERS>",
				 headers);

				return innerPostRequest;
			}
		}

		/// <summary>
		/// The body is the query string itself, so setting Query changes both the body and
		/// Content-Length.
		/// </summary>
		public string PostData
		{
			get
			{
				return query;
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

		#region Ctor Dtor
		public RawHttpPostPacket()
		{}
		#endregion
	}
}
