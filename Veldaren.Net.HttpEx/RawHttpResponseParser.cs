/*
 * Decodes a raw HTTP reply buffer into a string, one character per byte, and reads the status code
 * and a few headers from it by plain text search. Each header lookup scans every line of the
 * stored text, body included, and returns its first match.
 */
using System;
using System.Net;

namespace Veldaren.Net.HttpEx
{
	/// <summary>
	/// Summary description for RawHttpResponseParser.
	/// </summary>
	class RawHttpResponseParser
	{
		private string innerData = null;

		/// <summary>
		/// Each assignment replaces the stored text; all bytes of the buffer are decoded, unused
		/// zero bytes included, and the result is trimmed. An empty array leaves the text null and
		/// Trim throws.
		/// </summary>
		public byte[] RawData
		{
			set
			{
				innerData = null;
				foreach(byte b in value)
					innerData += (char)b;

				innerData = innerData.Trim();
			}
		}

		public bool IsHttpResponse()
		{
			bool bFlag = false;
			// Throws when fewer than six characters are stored.
			string tmp = innerData.Substring(0, 6);
			if(tmp == "HTTP/1") 
				bFlag = true;

			return bFlag;
		}

		public bool IsSucceed()
		{
			bool bFlag = false;
			if(HttpCode == HttpStatusCode.OK) 
				bFlag = true;

			return bFlag;
		}

		public bool IsRedirected()
		{
			bool bFlag = false;
			if(HttpCode == HttpStatusCode.Found || HttpCode == HttpStatusCode.MultipleChoices) 
				bFlag = true;
			if(HttpCode == HttpStatusCode.MovedPermanently) 
				bFlag = true;

			return bFlag;
		}

		public HttpStatusCode HttpCode
		{
			get
			{
				// Takes characters 9 to 11, so "HTTP/1.1 200 OK" gives 200; any failure yields
				// NotAcceptable (406), the same value a real 406 reply gives.
				HttpStatusCode statusCode = 
					HttpStatusCode.NotAcceptable;

				string code = "";
				try
				{
					code 
						= innerData.Substring(9,3);

					statusCode 
						= ((HttpStatusCode)(int.Parse(code)));
				}
				catch(Exception)
                {}

				return statusCode;
			}
		}

		public string Location
		{
			get
			{
				string tmpStr = "";
				string hdMatch = "Location: ";

				try
				{
					char[] chArr = { '\n' };
					string[] parseArr 
						= innerData.Split(chArr);

					foreach(string tmp in parseArr)
					{
						if(tmp.IndexOf(hdMatch) >= 0)
						{
							string tmp1 = tmp.Replace("\r", "");
							tmp1 = tmp1.Replace(hdMatch, "");

							chArr = new char[]{' '};
							string [] tmpStrArr = tmp1.Split(chArr);
							tmpStr = tmpStrArr[0];
							break;
						}
					}
				}
				catch(Exception)
				{
					tmpStr = "";
				}

				return tmpStr;
			}
		}

		public string ContentType
		{
			get
			{
				string tmpStr = "";
				string hdMatch = "Content-Type: ";

				try
				{
					char[] chArr = { '\n' };
					string[] parseArr 
						= innerData.Split(chArr);

					foreach(string tmp in parseArr)
					{
						if(tmp.IndexOf(hdMatch) >= 0)
						{
							string tmp1 = tmp.Replace("\r", "");
							tmpStr = tmp1.Replace(hdMatch, "");
							break;
						}
					}
				}
				catch(Exception)
				{
					tmpStr = "";
				}
				return tmpStr;
			}
		}

		public int ContentLength
		{
			get
			{
				int len = -1;
				// The label has no trailing space; int.Parse accepts the leading space left
				// behind. Missing or unparsable values give -1.
				string hdMatch = "Content-Length:";

				try
				{
					char[] chArr = { '\n' };
					string[] parseArr 
						= innerData.Split(chArr);

					foreach(string tmp in parseArr)
					{
						if(tmp.IndexOf(hdMatch) >= 0)
						{
							string tmp1 = tmp.Replace("\r", "");
							string slen = tmp1.Replace(hdMatch, "");
							len = int.Parse(slen);

							break;
						}
					}
				}
				catch(Exception)
				{
					len = -1;
				}
				return len;
			}
		}
	}
}
