/*
 * Looks up a file's MIME type from the "Content Type" value under its extension's key in
 * HKEY_CLASSES_ROOT, returning null whenever any step fails.
 */
using System;

using Microsoft.Win32;

namespace Veldaren.Net.NewsSpider
{
	internal class ContentTypeHlp
	{
		public static string GetTypeFor(string fileName)
		{
			string retVal				= null;

			try
			{
				// An empty machine name opens the hive on the local machine.
				RegistryKey localMachine		= RegistryKey.OpenRemoteBaseKey(RegistryHive.ClassesRoot, String.Empty);
				RegistryKey extKey				= localMachine.OpenSubKey(GetFileExt(fileName));
				retVal							= (string)extKey.GetValue("Content Type");
			}
			catch(Exception)
			{
				retVal							= null;
			}

			return retVal;
		}

		
		private static string GetFileExt(string fileName)
		{
			string retVal			= null;

			try
			{
				int	pointPos		= fileName.LastIndexOf('.');
				// Keeps the dot, so "a.tar.gz" gives ".gz"; with no dot LastIndexOf returns -1,
				// Substring throws, and null is returned.
				retVal				= fileName.Substring(pointPos);
			}
			catch(Exception)
			{
				retVal				= null;
			}

			return retVal;
		}
	}
}
