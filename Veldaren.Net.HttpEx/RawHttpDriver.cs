/*
 * Sends HTTP GET and POST requests over raw IPv4 TCP sockets, writing each request character as
 * one byte and keeping the last reply in a RawHttpResponseParser. Every request method resolves
 * the host, connects, builds the text with RawHttpGetPacket or RawHttpPostPacket, and reports any
 * exception as false. MakeGetRequest and MakePostRequest apply the task's timeout, send the
 * endpoint's headers, store the socket in the task context and read a single reply buffer. The
 * private ...ForData methods instead gather a whole body by Content-Length, chunked decoding or
 * polling for a closing body tag.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Text.RegularExpressions;

namespace Veldaren.Net.HttpEx
{
	/// <summary>
	/// Summary description for RawHttpDriver.
	/// </summary>
	class RawHttpDriver
	{
		#region Field Member
		/// <summary>
		/// One parser serves all requests; each RawData assignment replaces its content, so Parser
		/// shows only the latest reply buffer.
		/// </summary>
		private RawHttpResponseParser resParser
			= new RawHttpResponseParser();

		private string agent = null;

		private WebHeaderCollection headColl = null;

		private TaskContext taskCtx = null;
		#endregion

		#region Ctor DTor
		/// <summary>
		/// Throws unless taskCtx.realTask and its EndPoint are set; the driver keeps a reference to
		/// the endpoint's own header collection, so entries added to it later are still sent.
		/// </summary>
		public RawHttpDriver(TaskContext taskCtx)
		{
			this.taskCtx = taskCtx;
			this.headColl = taskCtx.realTask.EndPoint.Headers;
		}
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

		public WebHeaderCollection Headers
		{
			get
			{
				return headColl;
			}
			set
			{
				headColl = value;
			}
		}
		#endregion

		#region Function Members
		/// <summary>
		/// Runs the Expect: 100-continue exchange: the header block goes first and the form body
		/// follows only if the first reply is 100 Continue. Any other first reply, such as a 302,
		/// ends the call with true and stays in Parser; false comes only from an exception, a
		/// receive timeout included.
		/// </summary>
		public bool MakePostRequest(UriCracker3 uri)
		{
			bool bResult = false;
			Socket sock = null;
			try
			{
				IUriCracker uriObj = uri;

				//connect to server
				IPAddress dstAddr 
					= Dns.Resolve(uriObj.Host).AddressList[0];
				IPEndPoint dstPoint = new IPEndPoint(dstAddr, uriObj.Port);

				sock = new Socket(AddressFamily.InterNetwork, 
					SocketType.Stream, ProtocolType.Tcp);
				// Stored before Connect so code holding the context can reach the socket while
				// connect or receive block.
				taskCtx.workers.wSock = sock;

				sock.Connect(dstPoint);
				// The task's Timeout, in milliseconds, becomes the receive timeout, so a silent
				// server makes Receive throw and the call return false.
				this.SetLingerNTimeout(sock, taskCtx.realTask.Timeout);

				//make request string
				RawHttpPostPacket httpPosPkt 
					= new RawHttpPostPacket();

				httpPosPkt.AbsolutePath = uriObj.Uri.AbsolutePath;
				httpPosPkt.Host = uriObj.Host;
				httpPosPkt.Query = uriObj.Query;
				httpPosPkt.Agent = agent;

				if(headColl != null)
				{
					string headers = string.Empty;

					// Each entry becomes "Key: value\r\n", for example "Referer: x\r\n"; an empty
					// collection leaves the packet's Headers null, which drops its placeholder.
					foreach(string key in headColl.Keys)
						headers += key + ": " + headColl[key] + "\r\n";

					if(headers != string.Empty)
						httpPosPkt.Headers = headers;
				}

				// The query is the form body, so its leading '?' is removed before Request is
				// built, keeping Content-Length right: "?a=1&b=2" becomes "a=1&b=2",
				// Content-Length 7.
				if(httpPosPkt.Query.Length > 0)
				{
					if(httpPosPkt.Query[0] == '?')
						httpPosPkt.Query = httpPosPkt.Query.Remove(0, 1);
				}

				// Each char keeps only its low eight bits, matching the parser's byte-per-char
				// decoding.
				int len1 = httpPosPkt.Request.Length;
				byte[] byteArr1 = new byte [len1];
				for(int i=0; i<httpPosPkt.Request.Length; i++)
					byteArr1[i] = (byte)httpPosPkt.Request[i];

				//send 1st data
				sock.Send(byteArr1);

				//receive the response
				byte[] resBytes = new byte[4096];
				// A single Receive of up to 4096 bytes: a longer reply, or one split across
				// segments, is only partly read.
				sock.Receive(resBytes);
				resParser.RawData = resBytes;

				if(resParser.HttpCode != HttpStatusCode.Continue)
					return true;

				//send the form body
				int len2 = httpPosPkt.PostData.Length;
				byte[] byteArr2 = new byte [len2];
				for(int i=0; i<len2; i++)
					byteArr2[i] = (byte)httpPosPkt.PostData[i];

				sock.Send(byteArr2);

				//receive the 2nd response
				resBytes = new byte[4096];
				sock.Receive(resBytes);
				resParser.RawData = resBytes;

				// The finally block closes only a socket still referenced, so setting sock to null
				// below skips a second close.
				sock.Shutdown(SocketShutdown.Both);
				sock.Close();
				resBytes = null;
				byteArr2 = null;
				byteArr1 = null;
				httpPosPkt = null;
				byteArr1 = null;
				sock = null;
				GC.Collect();
				return true;
			}
			catch(Exception)
			{
				bResult = false;
			}
			finally
			{
				// Closes the socket on every exit, the early returns included.
				if(sock != null)
					sock.Close();
			}
			return bResult;
		}

		/// <summary>
		/// Sends one GET with the endpoint's headers and parses one reply buffer of up to 4096
		/// bytes; true means a reply was read, whatever its status.
		/// </summary>
		public bool MakeGetRequest(UriCracker3 uri)
		{
			bool bResult = false;
			Socket sock = null;
			try
			{
				IUriCracker uriObj = uri;

			   //connect to server
				IPAddress dstAddr 
					= Dns.Resolve(uriObj.Host).AddressList[0];
				IPEndPoint dstPoint = new IPEndPoint(dstAddr, uriObj.Port);

				sock = new Socket(AddressFamily.InterNetwork, 
					SocketType.Stream, ProtocolType.Tcp);
				taskCtx.workers.wSock = sock;

				sock.Connect(dstPoint);
				this.SetLingerNTimeout(sock, taskCtx.realTask.Timeout);

				//make request string
				RawHttpGetPacket httpGetPkt = new RawHttpGetPacket();
				httpGetPkt.Host = uriObj.Host;
				// The query is appended as is, so it has to carry its own leading '?': path "/a"
				// and query "?x=1" give "GET /a?x=1 HTTP/1.1".
				httpGetPkt.AbsoluteQuery = uriObj.Uri.AbsolutePath 
					+ uriObj.Query;
				httpGetPkt.Agent = agent;

				if(headColl != null)
				{
					string headers = string.Empty;

					foreach(string key in headColl.Keys)
						headers += key + ": " + headColl[key] + "\r\n";

					if(headers != string.Empty)
						httpGetPkt.Headers = headers;
				}

				string strTmp = httpGetPkt.Data;
				int len = strTmp.Length;
				byte[] byteArr = new byte [len];
				for(int i=0; i<strTmp.Length; i++)
					byteArr[i] = (byte)strTmp[i];

				//make connection
				sock.Send(byteArr);

				//receive the response
				byte[] resBytes = new byte[4096];
				sock.Receive(resBytes);

				sock.Shutdown(SocketShutdown.Both);
				sock.Close();

				resParser.RawData = resBytes;

				sock = null;
				resBytes = null;
				byteArr = null;
				strTmp = null;
				httpGetPkt = null;
				GC.Collect();

				return true;
			}
			catch(Exception)
			{
				bResult = false;
			}
			finally
			{
				// Closes the socket on every exit, the early returns included.
				if(sock != null)
					sock.Close();
			}
			return bResult;
		}

		public RawHttpResponseParser Parser
		{
			get
			{
				return resParser;
			}
		}

		#endregion

		#region 
		/// <summary>
		/// ReceiveTimeout is in milliseconds and affects only blocking receives;
		/// LingerOption(false, 0) lets Close return at once without waiting for unsent data.
		/// </summary>
		private void SetLingerNTimeout(Socket sock, int timeout)
		{
			sock.SetSocketOption(SocketOptionLevel.Socket, 
				SocketOptionName.ReceiveTimeout, timeout);

			LingerOption lingerOption = 
				new LingerOption(false, 0);

			sock.SetSocketOption(SocketOptionLevel.Socket,
				SocketOptionName.Linger, lingerOption);
		}

		/// <summary>
		/// Indef means no header end was found, C_L means a Content-Length line was found, and
		/// Chunked is returned for any other complete header.
		/// </summary>
		private enum PacketType
		{ Indef = 0, C_L = 1, Chunked = 2 }; 

		/// <summary>
		/// Cuts the header off at the first blank line, leaves the body in rawData and reports how
		/// the body is framed, with len set from Content-Length or left -1. For "HTTP/1.1 200
		/// OK\r\nContent-Length: 5\r\n\r\nhello", rawData becomes "hello", len 5, result C_L.
		/// </summary>
		private PacketType CutHeader(ref string rawData, out int len)
		{
			string hdr = "";
			len = -1;

			int nSepIndex = rawData.IndexOf("\r\n\r\n");
			if(nSepIndex > 0)
			{
				hdr = rawData.Substring(0, nSepIndex);
				rawData = rawData.Substring(nSepIndex + 4);
			}
			else
				return PacketType.Indef;

			#region
			char[] chArr = { '\n' };
			string[] parseArr = hdr.Split(chArr);

			string hdMatch = "Content-Length: ";
			foreach(string tmp in parseArr)
			{
				if(tmp.IndexOf(hdMatch) >= 0)
				{
					string tmp1 = tmp.Replace(hdMatch, "");
					tmp1 = tmp1.Replace("\r", "");
					len = int.Parse(tmp1);
					return PacketType.C_L;
				}
			}

			return PacketType.Chunked;
			#endregion
		}

		/// <summary>
		/// One Receive of up to 8192 bytes, each byte mapped to the char with the same code; ""
		/// means the peer closed, which callers treat as end of data. It pauses 10 ms first, then 2
		/// ms with a forced collection every 1000 bytes.
		/// </summary>
		private string RecvData(Socket sock)
		{
			string tmp = "";

			byte[] recv = new byte[8192];
			int recvLen = 0;
			Thread.Sleep(10);
			recvLen = sock.Receive(recv);

			char[] chArr = new char [recvLen];
			for(int i=0; i<recvLen; i++)
			{
				chArr[i] = (char)recv[i];
				if(i%1000 == 0)
				{
					Thread.Sleep(2);
					GC.Collect();
				}
			}
			string tmp1 = new string(chArr);

			tmp+= tmp1;

			return tmp;
		}

		/// <summary>
		/// make GET request for data
		/// </summary>
		/// <param name="uri"></param>
		/// <param name="strData"></param>
		/// <param name="dirtyTimeout"></param>
		/// <returns></returns>
		private bool MakeGetRequestForData(UriCracker3 uri, 
			ref string strData, int dirtyTimeout /*In Milliseconds*/)
		{
			// Sends a plain GET with no extra headers and returns the body through strData, which
			// is assigned only on success. This socket gets no receive timeout, so each read waits
			// for data or a close; dirtyTimeout bounds only the body-tag polling.
			bool bResult = false;
			Socket sock = null;
			try
			{
				IUriCracker uriObj = uri;

				//connect to server
				IPAddress dstAddr 
					= Dns.Resolve(uriObj.Host).AddressList[0];
				IPEndPoint dstPoint = new IPEndPoint(dstAddr, uriObj.Port);

				sock = new Socket(AddressFamily.InterNetwork, 
					SocketType.Stream, ProtocolType.Tcp);

				sock.Connect(dstPoint);

				//make request string
				RawHttpGetPacket httpGetPkt = new RawHttpGetPacket();
				httpGetPkt.Host = uriObj.Host;
				httpGetPkt.AbsoluteQuery = uriObj.Uri.AbsolutePath 
					+ uriObj.Query;
				httpGetPkt.Agent = agent;

				int len = httpGetPkt.Data.Length;
				byte[] byteArr = new byte [len];
				for(int i=0; i<httpGetPkt.Data.Length; i++)
					byteArr[i] = (byte)httpGetPkt.Data[i];
				sock.Send(byteArr);

				int cntlen = 8192;
				PacketType parseKey = PacketType.Indef;

				//before parse the header, we should receive the entire header

				string strPayload = "";

				// Reads until the blank line ending the header has arrived; an empty read means
				// the peer closed first, and the method returns false.
				while(true)
				{
					string received = RecvData(sock);
					if(received.Length == 0)
						return false;
					strPayload+= received;
					if(strPayload.IndexOf("\r\n\r\n") > 0)
						break;
					Thread.Sleep(10);
				}

				// The loop above guarantees the separator is present, so CutHeader doesn't return
				// Indef here and the switch picks C_L or Chunked.
				parseKey = CutHeader(ref strPayload, out cntlen);
				string data = "";
				bool bIsBad = false;

				switch(parseKey)
				{
					case PacketType.C_L:
					data = strPayload;
					// Characters equal bytes here, so the body is complete once data holds cntlen
					// characters; extra bytes read past that are kept.
					if((data.Length < cntlen))
					{
						do
						{
							string received = RecvData(sock);
							if(received.Length == 0)
								return false;
							data += received;
							Thread.Sleep(3);

						}while(data.Length < cntlen);
					}
					break;

					case PacketType.Chunked:
					{
						bool bIsChunking = false;

						int accylen = 0;
						strPayload += RecvData(sock);

						int chunkLen = 0;

						try
						{
							// The first line is the chunk size in hex; if it doesn't parse, bIsBad
							// is set and break leaves the switch for the body-tag fallback below.
							chunkLen 
								= int.Parse(Regex.Split(strPayload, "\r\n")[0], 
								System.Globalization.NumberStyles.HexNumber);
						}
						catch
						{
							bIsBad = true;
							break;
						}

						accylen = chunkLen;

						strPayload = string.Join("\r\n", 
							Regex.Split(strPayload, "\r\n"), 1, 
							Regex.Split(strPayload, "\r\n").Length-1);

						while(!bIsChunking && (chunkLen > 0))
						{
							// Waits until more than chunkLen characters are buffered before
							// cutting the chunk and its trailing CRLF. Traced with
							// "5\r\nhello\r\n0\r\n\r\n": chunkLen 5, data gets "hello", Remove(0,
							// 7) leaves "0\r\n\r\n", the next size is 0 and the loop ends.
							if(strPayload.Length <= chunkLen)
							{
								string received;
								try
								{
									received = RecvData(sock);
									Thread.Sleep(3);
								}
								catch
								{
									return false;
								}
								if(received.Length == 0)
									return false;
								strPayload+= received;
								continue;
							}
							
							data += strPayload.Substring(0, chunkLen);
							strPayload = strPayload.Remove(0, chunkLen + 2);

							if(strPayload.IndexOf("\r\n") < 0)
								strPayload += RecvData(sock);

							chunkLen = int.Parse(Regex.Split(strPayload, "\r\n")[0],
								System.Globalization.NumberStyles.HexNumber);

							if(chunkLen == 0)		// <---- end of transfer
								break;

							accylen += chunkLen;

							strPayload 
								= string.Join("\r\n", 
								Regex.Split(strPayload, "\r\n"), 1, 
								Regex.Split(strPayload, "\r\n").Length-1);

						}
					}
					break;
				}
				// dirtyTimeout is counted in 100 ms polls, at least one: 1500 ms gives 15, and
				// since the limit is checked after each read, up to 16 reads are made.
				int tmies = dirtyTimeout/100;
				if(tmies <= 0)
					tmies = 1;

				if(bIsBad)
				{
					data = strPayload;
					Regex rg = new Regex("</\\s*[bB][oO][dD][yY]\\s*>");
					if(!rg.Match(data).Success)
					{
						int polls = 0;
						while(true)
						{
							data+= RecvData(sock);
							Thread.Sleep(100);

							if(rg.Match(data).Success)
								break;

							// When the poll limit is reached, whatever has been read is returned
							// as the body; only an empty result counts as failure.
							if(polls >= tmies)
							{
								if(data.Length > 0)
									break;
								
								return false;
							}
							polls++;
						}
					}
				}

				GC.Collect();
				strData = data;

				bResult = true;
			}
			catch(Exception)
			{
				bResult = false;
			}
			finally
			{
				// Closes the socket on every exit, the early returns included.
				if(sock != null)
					sock.Close();
			}
			return bResult;
		}

		/// <summary>
		/// make POST request for data
		/// </summary>
		/// <param name="uri"></param>
		/// <param name="strData"></param>
		/// <param name="dirtyTimeout"></param>
		/// <returns></returns>
		private bool MakePostRequestForData(UriCracker3 uri, 
			ref string strData, int dirtyTimeout /*In Milliseconds*/)
		{
			// Same 100-continue exchange as MakePostRequest, without extra headers, timeout or
			// socket registration, and false unless the first reply is 100 Continue; the reply
			// body is then read exactly as in MakeGetRequestForData.
			bool bResult = false;
			Socket sock = null;

			try
			{
				IUriCracker uriObj = uri;

				//connect to server
				IPAddress dstAddr = 
					Dns.Resolve(uriObj.Host).AddressList[0];

				IPEndPoint dstPoint = 
					new IPEndPoint(dstAddr, uriObj.Port);

				sock = new Socket(AddressFamily.InterNetwork, 
					SocketType.Stream, ProtocolType.Tcp);

				sock.Connect(dstPoint);

				//make request string
				RawHttpPostPacket httpPosPkt 
					= new RawHttpPostPacket();

				httpPosPkt.AbsolutePath = uriObj.Uri.AbsolutePath;
				httpPosPkt.Host = uriObj.Host;
				httpPosPkt.Query = uriObj.Query;
				httpPosPkt.Agent = agent;

				if(httpPosPkt.Query.Length > 0)
				{
					if(httpPosPkt.Query[0] == '?')
						httpPosPkt.Query = httpPosPkt.Query.Remove(0, 1);
				}

				int len1 = httpPosPkt.Request.Length;
				byte[] byteArr1 = new byte [len1];
				for(int i=0; i<httpPosPkt.Request.Length; i++)
					byteArr1[i] = (byte)httpPosPkt.Request[i];

				//send 1st data
				sock.Send(byteArr1);

				//receive the response
				byte[] resBytes = new byte[4096];
				sock.Receive(resBytes);
				resParser.RawData = resBytes;

				// Without 100 Continue no body is sent and no data comes back.
				if(resParser.HttpCode != HttpStatusCode.Continue)
					return false;

				//send the form body
				int len2 = httpPosPkt.PostData.Length;
				byte[] byteArr2 = new byte [len2];
				for(int i=0; i<httpPosPkt.PostData.Length; i++)
					byteArr2[i] = (byte)httpPosPkt.PostData[i];

				sock.Send(byteArr2);

				int cntlen = 8192;
				PacketType parseKey = PacketType.Indef;

				//before parse the header, we should receive the entire header

				string strPayload = "";

				while(true)
				{
					string received = RecvData(sock);
					if(received.Length == 0)
						return false;
					strPayload+= received;
					if(strPayload.IndexOf("\r\n\r\n") > 0)
						break;
					Thread.Sleep(10);
				}

				parseKey = CutHeader(ref strPayload, out cntlen);
				string data = "";
				bool bIsBad = false;

				switch(parseKey)
				{
					case PacketType.C_L:
						data += strPayload;
						while(true)
						{
							if(cntlen <= data.Length)
								break;

							string received = RecvData(sock);
							if(received.Length == 0)
								return false;
							data += received;
							Thread.Sleep(3);
						}
						break;

					case PacketType.Chunked:
					{
						bool bIsChunking = false;

						int accylen = 0;
						strPayload += RecvData(sock);

						int len = 0;

						try
						{
							len 
								= int.Parse(Regex.Split(strPayload, "\r\n")[0],
								System.Globalization.NumberStyles.HexNumber);
						}
						catch
						{
							bIsBad = true;
							break;
						}

						accylen = len;

						strPayload = string.Join("\r\n", 
							Regex.Split(strPayload, "\r\n"), 1, 
							Regex.Split(strPayload, "\r\n").Length-1);

						while(!bIsChunking && (len > 0))
						{
							if(strPayload.Length <= len)
							{
								string received;
								try
								{
									received = RecvData(sock);
									Thread.Sleep(3);
								}
								catch
								{
									return false;
								}
								if(received.Length == 0)
									return false;
								strPayload+= received;
								continue;
							}
							
							data += strPayload.Substring(0, len);
							strPayload = strPayload.Remove(0, len + 2);

							if(strPayload.IndexOf("\r\n") < 0)
								strPayload+= RecvData(sock);

							len
								= int.Parse(Regex.Split(strPayload, "\r\n")[0],
								System.Globalization.NumberStyles.HexNumber);

							if(len == 0)		// <---- end of transfer
								break;

							accylen += len;

							strPayload 
								= string.Join("\r\n",
								Regex.Split(strPayload, "\r\n"),
								1, Regex.Split(strPayload, "\r\n").Length-1);
						}
					}
					break;
				}

				int tmies = dirtyTimeout / 100;
				if(tmies <= 0)
					tmies = 1;

				if(bIsBad)
				{
					data = strPayload;
					Regex rg = new Regex("</\\s*[bB][oO][dD][yY]\\s*>");
					if(!rg.Match(data).Success)
					{
						int polls = 0;
						while(true)
						{
							data+= RecvData(sock);
							Thread.Sleep(100);

							if(rg.Match(data).Success)
								break;

							if(polls >= tmies)
							{
								if(data.Length > 0)
									break;

								return false;
							}
							polls++;
						}
					}
				}

				GC.Collect();

				strData = data;
				bResult = true;

				return bResult;
			}
			catch(Exception)
			{
				bResult = false;
			}
			finally
			{
				// Closes the socket on every exit, the early returns included.
				if(sock != null)
					sock.Close();
			}
			return bResult;
		}
		#endregion
	}
}
