/*
 * A TCP socket that opens connections through a SOCKS version 5 proxy, offering either no
 * authentication or username and password. Connect reaches the proxy, negotiates the method,
 * authenticates if asked, then requests a connection to a host name and port. It returns false on
 * any refusal.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Text;

namespace Veldaren.Net.Nntp
{
	/// <summary>
	/// <para>Socks5 Class represents SOKS Client over Socket class</para>
	/// </summary>
	internal class Socks5 : Socket
	{
		private string server = "";
		private string username = "";
		private string password = "";

		/// <summary>
		/// Credentials are re-encoded one char a byte so their lengths count bytes.
		/// </summary>
		public Socks5(string server_, string username_, string password_) :
			base(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
		{
			server = server_;
			username = Octets(username_);
			password = Octets(password_);
		}

		/// <summary>
		/// server is "host" or "host:port", with 1080 as the default port. The first resolved
		/// address is used.
		/// </summary>
		public bool Connect(string target, int port)
		{
			string proxyHost = server.Split(':')[0];
			IPAddress ipaddr = Dns.Resolve(proxyHost).AddressList[0];
			int proxyPort = ((server.Split(':').Length>1)?
				int.Parse(server.Split(':')[1]) : 1080);
			IPEndPoint ipep = new IPEndPoint(ipaddr, proxyPort);
			// Sets a 10-second send timeout and turns lingering off.
			this.SetSocketOption(SocketOptionLevel.Socket,SocketOptionName.SendTimeout,10000);
			System.Net.Sockets.LingerOption LO = new System.Net.Sockets.LingerOption(false,0);
			this.SetSocketOption(SocketOptionLevel.Socket,SocketOptionName.Linger,LO);

			try
			{
				base.Connect(ipep);
			}
			catch
			{
				return false;
			}

			// Greeting: version 5 and one method, 0x02 (username and password) if any credential
			// is set, else 0x00 (none).
			string protocol = "\x0005" + "\x0001";
			if (username.Length > 0 || password.Length > 0)
				protocol += "\x0002";
			else
				protocol += "\x0000";
				
			Send(GetBytes(protocol));
			byte[] recv = new byte[1024];
			Receive(recv);
			// A second reply byte of 0xFF means the proxy accepted none of the offered methods.
			if (recv[1] == 0xff)
				return false;

			if (recv[1] == 0x02)
			{
				// Sub-negotiation version 1, each length sent as one byte before its value. A
				// second reply byte other than 0 is a failure.
				protocol = "\x0001" + (char)username.Length + username + (char)password.Length + password;
				Send(GetBytes(protocol));
				recv = new byte[1024];
				Receive(recv);
				if (recv[1] != 0x00)
					return false;
			}

			// The port becomes two big-endian bytes. 119 gives "0077", so high 0x00 and low 0x77.
			string high = port.ToString("X4").Substring(0, 2);
			string low = port.ToString("X4").Substring(2, 2); 

			string iport = "";
			iport += (char)Int32.Parse(high, System.Globalization.NumberStyles.HexNumber);
			iport += (char)Int32.Parse(low, System.Globalization.NumberStyles.HexNumber);

			// Request: version 5, command 1 (connect), reserved 0, address type 3 (domain name),
			// then the name's length, the name and the port.
			protocol = "\x0005" + "\x0001" + "\x0000" + "\x0003" + (char)Octets(target).Length + Octets(target) + iport;
			byte[] send = GetBytes(protocol);

			Send(send);
			Receive(send);
			// A second reply byte of 0 means the proxy made the connection.
			if (send[1] != 0x00)
				return false;

			return true;
		}
		
		private static string GetString(byte[] in_, int in_offset, int in_len)
		{
			return System.Text.Encoding.Default.GetString(in_, in_offset, in_len);
		}
		
		// The request goes out one char a byte (ISO-8859-1 maps chars 0-255 to themselves), so
		// the length and port bytes stay as they are
		private static byte[] GetBytes(string in_)
		{
			return System.Text.Encoding.GetEncoding(28591).GetBytes(in_);
		}

		// A name or password in the machine's code page, one char a byte, so its length counts bytes
		private static string Octets(string in_)
		{
			return System.Text.Encoding.GetEncoding(28591).GetString(System.Text.Encoding.Default.GetBytes(in_));
		}
	}
	enum SocksReturn
	{ 
		SOCKS_OK,
		SOCKS_UNSUPPORTED_AUTH_METHOD,
		SOCKS_AUTH_FAILED,
		SOCKS_CONN_FAILED
	}
}
