/*
 * Declares wininet's InternetCombineUrl, which resolves a relative URL against a base URL into a
 * caller-supplied buffer.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Veldaren.Net.NewsSpider
{
	/// <summary>
	/// Description of WinINethelp class.
	/// </summary>
	internal sealed class WinINet
	{
		/// <summary>
		/// lpdwBufferLength carries the buffer size in and the written length out; a zero return
		/// signals failure.
		/// </summary>
		[DllImport("wininet.dll", EntryPoint = "InternetCombineUrl", CharSet = CharSet.Auto)]
		public static extern int InternetCombineUrl(string lpszBaseUrl, string lpszRelativeUrl, StringBuilder lpszBuffer, ref uint lpdwBufferLength, uint dwFlags);
	}
}
