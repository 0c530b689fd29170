using System;

namespace Veldaren.Net
{
	/// <summary>
	/// A URL taken apart into the pieces the HTTP drivers need.
	/// </summary>
	public interface IUriCracker
	{
		Uri Uri { get; }

		string Scheme { get; }

		string Host { get; }

		int Port { get; }

		/// <summary>
		/// The query with its leading '?', or an empty string.
		/// </summary>
		string Query { get; }

		/// <summary>
		/// The absolute URL without its query: where a form is posted.
		/// </summary>
		string getServerModuleName();

		/// <summary>
		/// The query without its '?': the body of a form POST.
		/// </summary>
		byte[] getBytesPOST();
	}
}
