/*
 * Keeps a local cache of group lists per server. An index, held both in a static XmlDocument and
 * in a static ArrayList of CacheEntry elements, maps each server name to a LastUpdated date and a
 * GUID. The GUID names a file in the cache directory that holds one serialized GroupItem per line.
 * LoadData fills both structures from the index file, AddEntry, UpdateEntry and RemoveEntry change
 * them and the per-server files, and SaveData writes the index back. Every method takes the same
 * static lock, server names match regardless of case, and I/O errors are swallowed, so failures
 * show up as empty or null results.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections;
using System.Collections.Specialized;


using Veldaren.Net.Nntp;

namespace Veldaren.Net.NewsSpider
{
/* 
 * Cache's data structure
 * CacheIndex.xlist ::=
<?xml version="1.0" encoding="windows-1251"?>
<CacheStorage>
	<CacheEntry>
		<EntryName>server name</EntryName>
		<LastUpdated>something like a datetime string</LastUpdated>
		<GUID>some generated file name</GUID>
	</CacheEntry>
</CacheStorage>

 */
	internal sealed class CacheOperator
	{
		/// <summary>
		/// Joined to CACHE_DIR_NAME; both are relative, so the files resolve against the process's
		/// current directory.
		/// </summary>
		private const	string	DATA_FILE_NAME		= "CacheIndex.xlist";
		private const	string	CACHE_DIR_NAME		= "Data/Cache/";

		/// <summary>
		/// Tag names come from ToString() on these values, so XmlSpcs.EntryName gives the tag
		/// "EntryName", and renaming a value changes the file format.
		/// </summary>
		enum XmlSpcs {CacheStorage, CacheEntry, EntryName, LastUpdated, GUID}
		/// <summary>
		/// One lock shared by all methods; AddEntry calls IsContain while holding it, which works
		/// because a thread may re-enter a monitor it already owns.
		/// </summary>
		private static	object				sync_io			= "Sync#IOOps";
		/// <summary>
		/// Entries created by AddEntry exist only in this list until SaveData appends them to xDoc.
		/// </summary>
		private static	ArrayList			xmlElements		= new ArrayList();
		private static	XmlDocument			xDoc			= new XmlDocument();

		public CacheOperator()
		{
		}

		
		// returns cached entry names with their last update dates
		internal static NameValueCollection GetNames()
		{
			NameValueCollection nvc = new NameValueCollection();

			lock(sync_io)
			{
				try
				{
					// An entry missing EntryName or LastUpdated makes Item(0) return null and
					// throw, which ends the loop, so only the entries before it are returned.
					foreach(XmlElement x in xmlElements)
						nvc.Add(x.GetElementsByTagName(XmlSpcs.EntryName.ToString()).Item(0).InnerText, x.GetElementsByTagName(XmlSpcs.LastUpdated.ToString()).Item(0).InnerText);
				}
				catch
				{
				}
			}
			return nvc;
		}


		// removes a group list and file from cache
		internal static void RemoveEntry(string entryName)
		{
			lock(sync_io)
			{
				for(int i=0; i<xmlElements.Count; i++)
				{
					XmlElement xElm		= (XmlElement)xmlElements[i];
					// Lower-casing both sides makes "NEWS" and "news" match.
					if(entryName.ToLower()==xElm.GetElementsByTagName(XmlSpcs.EntryName.ToString()).Item(0).InnerText.ToLower())
					{
						// remove from caching list
						xmlElements.RemoveAt(i);
						// remove from index document, by the entry's own node: one added since the
						// last SaveData is not in it yet
						if(null!=xElm.ParentNode)
							xElm.ParentNode.RemoveChild(xElm);

						string guid			= xElm.GetElementsByTagName(XmlSpcs.GUID.ToString()).Item(0).InnerText;
						// The break means only the first matching entry and its file are removed.
						File.Delete(CACHE_DIR_NAME+guid);
						break;
					}
				}
			}
		}


		// add a group list for a specified entry (server)
		internal static void AddEntry(string entryName, ArrayList groupNames)
		{
			lock(sync_io)
			{
				string guid			= String.Empty;

				// check if there was no such entry before
				if(!IsContain(entryName))
				{
					// Children are appended in the fixed order EntryName, LastUpdated, GUID, so
					// ChildNodes[0], [1] and [2] address them by position.
					XmlElement xElm		= xDoc.CreateElement(XmlSpcs.CacheEntry.ToString());

					xElm.AppendChild(xDoc.CreateElement(XmlSpcs.EntryName.ToString()));
					xElm.ChildNodes[0].InnerText	= entryName;
					xElm.AppendChild(xDoc.CreateElement(XmlSpcs.LastUpdated.ToString()));
					// Short date in the current culture, so no time of day is stored.
					xElm.ChildNodes[1].InnerText	= DateTime.Now.ToShortDateString();

					guid							= Guid.NewGuid().ToString();
					xElm.AppendChild(xDoc.CreateElement(XmlSpcs.GUID.ToString()));
					xElm.ChildNodes[2].InnerText	= guid;
					xmlElements.Add(xElm);
				}
				else
				{
					foreach(XmlElement xElm in xmlElements)
					{
						string vEntry		= xElm.GetElementsByTagName(XmlSpcs.EntryName.ToString()).Item(0).InnerText;
						if(vEntry.ToLower()==entryName.ToLower())
						{
							guid				= xElm.GetElementsByTagName(XmlSpcs.GUID.ToString()).Item(0).InnerText;
							break;
						}
					}
				}

				StreamWriter		sw		= null;
				try
				{
					// Passing false overwrites, so the file ends up holding exactly groupNames and
					// replaces any earlier list for the server.
					sw						= new StreamWriter(CACHE_DIR_NAME+guid, false);
					// One item per line, because GetGroups reads the file back line by line.
					foreach(GroupItem gi in groupNames)
						sw.WriteLine(ReSerializator.Serialize(gi));
					sw.Flush();
				}
				catch
				{
				}
				finally
				{
					if(null!=sw)
					{
						sw.Close();
						sw					= null;
					}
				}
			}
		}


		// refreshes cache for a specified entry (adds only new elements)
		internal static void UpdateEntry(string entryName, ArrayList groupNames)
		{
			lock(sync_io)
			{
				foreach(XmlElement xElm in xmlElements)
				{
					string pureEntryName	= xElm.GetElementsByTagName(XmlSpcs.EntryName.ToString()).Item(0).InnerText;
					if(pureEntryName.ToLower()==entryName.ToLower())
					{
						// Set before the file is opened, so the date changes even if the append
						// fails.
						xElm.GetElementsByTagName(XmlSpcs.LastUpdated.ToString()).Item(0).InnerText	= DateTime.Now.ToShortDateString();
						string guid			= xElm.GetElementsByTagName(XmlSpcs.GUID.ToString()).Item(0).InnerText;

						StreamWriter		sw		= null;
						try
						{
							// Passing true appends without checking for groups already in the
							// file, so a group passed twice is stored twice.
							sw					= new StreamWriter(CACHE_DIR_NAME+guid, true);
							foreach(GroupItem gi in groupNames)
								sw.WriteLine(ReSerializator.Serialize(gi));
						}
						catch
						{
						}
						finally
						{
							if(null!=sw)
							{
								sw.Flush();
								sw.Close();
								sw					= null;
							}
						}
					}
				}
			}
		}


		// obtain a group list for a specified entry (server)
		internal static ArrayList GetGroups(string entryName, string subStr)
		{
			// Stays null when no entry matches or the file cannot be opened; a failure partway
			// through returns the groups read so far.
			ArrayList			groups = null;

			lock(sync_io)
			{
				foreach(XmlElement xElm in xmlElements)
				{
					string pureEntryName	= xElm.GetElementsByTagName(XmlSpcs.EntryName.ToString()).Item(0).InnerText;
					if(pureEntryName.ToLower()==entryName.ToLower())
					{
						string guid			= xElm.GetElementsByTagName(XmlSpcs.GUID.ToString()).Item(0).InnerText;

						StreamReader		sr		= null;
						try
						{
							sr					= new StreamReader(CACHE_DIR_NAME+guid);
							string				line	= String.Empty;
							groups							= new ArrayList();
							while((line=sr.ReadLine())!=null)
							{
								GroupItem	grp			= (GroupItem)ReSerializator.DeSerialize(line);
								// A null or empty subStr keeps every group; otherwise the match is
								// case-sensitive, so "comp" keeps "alt.comp" but not "Comp.misc".
								if(null!=subStr&&subStr.Length>0)
								{
									if(grp.GroupName.IndexOf(subStr)>=0)
										groups.Add(grp);
								}
								else
									groups.Add(grp);
							}
						}
						catch
						{
						}
						finally
						{
							if(null!=sr)
							{
								sr.Close();
								sr					= null;
							}
						}
					}
				}
			}
			return groups;
		}


		// check for entry existance
		internal static bool IsContain(string serverName)
		{
			lock(sync_io)
			{
				foreach(XmlElement xElm in xmlElements)
				{
					if(String.Compare(xElm.GetElementsByTagName(XmlSpcs.EntryName.ToString()).Item(0).InnerText, serverName, true)==0)
						return true;
				}
				return false;
			}
		}

		
		// save entries
		internal static void SaveData()
		{
			lock(sync_io)
			{
				XmlTextWriter		xWriter		= null;
				try
				{
					// append root element
					try
					{
						// A document can have only one root, so this throws after LoadData or an
						// earlier save, and the catch keeps the existing root.
						xDoc.AppendChild(xDoc.CreateElement(XmlSpcs.CacheStorage.ToString()));
					}
					catch{}
				
					foreach(XmlElement xElm in xmlElements)
					{
						try
						{
							// AppendChild moves a node that is already in the tree, so entries
							// from LoadData are re-ordered to the end in list order rather than
							// duplicated.
							xDoc.DocumentElement.AppendChild(xElm);
						}
						catch{}
					}

					// Written in the system's default ANSI code page with 4-space indentation; the
					// index file is overwritten each time.
					xWriter					= new XmlTextWriter(CACHE_DIR_NAME+DATA_FILE_NAME, System.Text.Encoding.Default);
					xWriter.Formatting		= Formatting.Indented;
					xWriter.Indentation		= 4;
					xDoc.WriteTo(xWriter);
					xWriter.Flush();
				}
				catch
				{
				}
				finally
				{
					if(null!=xWriter)
					{
						xWriter.Close();
						xWriter				= null;
					}
				}
			}
		}
		

		// load entries
		internal static void LoadData()
		{
			lock(sync_io)
			{
				StreamReader		sr	= null;
				try
				{
					// A missing index file throws here, before anything is loaded, leaving the
					// cache empty.
					sr					= new StreamReader(CACHE_DIR_NAME+DATA_FILE_NAME);
					string				xml	= sr.ReadToEnd();
					xDoc.LoadXml(xml);
					// Each call adds the loaded elements without clearing xmlElements first.
					foreach(XmlElement xNode in xDoc.DocumentElement.ChildNodes)
						xmlElements.Add(xNode);
				}
				catch
				{
				}
				finally
				{
					if(null!=sr)
					{
						sr.Close();
						sr				= null;
					}
				}
			}
		}


	}
}
