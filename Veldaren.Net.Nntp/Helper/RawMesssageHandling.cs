/*
 * Stores decoded attachment pieces on disk and rejoins them into whole files once every piece is
 * present. Pieces of numbered multipart items go to a folder per file under "Temp", named by
 * section number; other pieces go to a folder per file under "Temp.wo", named by byte offset. A
 * static index shared by all instances maps each folder name to its known pieces and their sizes,
 * plus the expected section count or total size. The constructor creates both directories and
 * rebuilds the index from disk the first time each directory path is seen. AddToStorage writes a
 * piece and updates the index, and JoinParts checks the index, concatenates the pieces into the
 * parent directory and deletes the folder.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;

namespace Veldaren.Net.Nntp.Helper
{
	/// <summary>
	/// <para>SplittedMsg represents message with attached UUE-content devidded by @!!! and with AttachItem collection</para>
	/// </summary>
	public class SplittedMsg
	{
		public string MsgText = string.Empty;
		public AttachItem[] AI;
		public SplittedMsg(string Text,AttachItem[] AI)
		{
			MsgText = Text;
			this.AI = AI;
		}
	}
	public class UUECollector
	{
		/// <summary>
		/// SyncDir guards the three shared tables below and doubleFix; SyncCreateDir only
		/// serialises directory creation in the constructor.
		/// </summary>
		private static object SyncDir = new object();
		private static object SyncCreateDir = new object();
		/// <summary>
		/// Folder name to a Hashtable of piece key to length; keys are int section numbers for Temp
		/// folders and offset strings for Temp.wo folders.
		/// </summary>
		private static Hashtable DirStruct = new Hashtable();
		/// <summary>
		/// Folder name to the section count (Temp) or total byte size (Temp.wo) that JoinParts
		/// checks against.
		/// </summary>
		private static Hashtable DirMax = new Hashtable();
		/// <summary>
		/// Directory paths already scanned, so a second instance on the same path does not read the
		/// disk again.
		/// </summary>
		private static ArrayList TempReaded = new ArrayList();
		private string TempDir = string.Empty;
		private string woTempDir = string.Empty;
		private byte[] fc = null;
		private StringBuilder FileContent = null;
		/// <summary>
		/// Lower-cased output file name to the next number used to rename a repeated join of the
		/// same name.
		/// </summary>
		private static Hashtable doubleFix = new Hashtable();
		private static string Sep = Path.DirectorySeparatorChar.ToString();
	
		public UUECollector(string TempDir)
		{
			lock(SyncCreateDir) 
			{
				if(!Directory.Exists(TempDir+Sep+"Temp"))
						Directory.CreateDirectory(TempDir+Sep+"Temp");
				if(!Directory.Exists(TempDir+Sep+"Temp.wo"))
						Directory.CreateDirectory(TempDir+Sep+"Temp.wo");
			}
			// The trailing separator lets later code append a folder or file name directly.
			this.TempDir = TempDir+Sep+"Temp"+Sep;
			this.woTempDir = TempDir+Sep+"Temp.wo"+Sep;
			ReadStructW();
			ReadStructWO();
		}
		/// <summary>
		/// Rebuilds the index for Temp from disk: each folder's "&lt;n&gt;.max" file gives the
		/// section count, then files "1" to "n" that exist are recorded with their lengths. A
		/// folder with no .max file makes the indexer throw, which is logged and skipped.
		/// </summary>
		public void ReadStructW()
		{
			lock(SyncDir)
			{
				if(TempReaded.Contains(this.TempDir))
					return;
				TempReaded.Add(this.TempDir);
				foreach(string f in Directory.GetDirectories(this.TempDir))
				{
					try
					{
						string DirName = f.Split(Path.DirectorySeparatorChar)[f.Split(Path.DirectorySeparatorChar).Length-1];
						string tempfile = string.Empty;
						string tempPath = f+Sep;
						try
						{
							tempfile = Directory.GetFiles(f,"*.max")[0];
							if(tempfile.Length==0)
								throw (new Exception());
						}
						catch(Exception e)
						{
							Console.WriteLine(e);
							continue;
						}
						FileInfo fi = new FileInfo(tempfile);
						// For "12.max" the name minus its extension is "12", so max is 12.
						int max = int.Parse(fi.Name.Replace(fi.Extension,""));
						DirMax[DirName] = max;
						if(!DirStruct.ContainsKey(DirName))
							DirStruct.Add(DirName,new Hashtable());
						int cnt = 0;
						// The short sleeps, here and every tenth file below, yield the processor
						// during long scans.
						System.Threading.Thread.Sleep(1);
						for(int i = 1 ; i <= max ; i++ )
						{
							if(File.Exists(tempPath+i.ToString()))
							{
								FileStream fs = null;
								try
								{
									// Entries already in the index are kept, so pieces recorded by
									// AddToStorage in this process are not replaced.
									if(!((Hashtable)DirStruct[DirName]).ContainsKey(i))
									{
										fs = File.Open(tempPath+i.ToString(),FileMode.Open);
										((Hashtable)DirStruct[DirName]).Add(i,fs.Length);
									}
								}
								catch
								{
								}
								finally
								{
									if(fs!=null)
									{
										fs.Close();
										fs = null;
									}
								}
							}
							if(cnt++ % 10 == 0)
								System.Threading.Thread.Sleep(1);
						}
					}
					catch
					{
					}
				}
			}
		}
		/// <summary>
		/// Same rebuild for Temp.wo, except the pieces are found by listing files rather than
		/// probing 1 to max. They are keyed by their offset name with their length, and the .max
		/// number is the total byte size.
		/// </summary>
		public void ReadStructWO()
		{
			lock(SyncDir)
			{
				if(TempReaded.Contains(this.woTempDir))
					return;
				TempReaded.Add(this.woTempDir);
				foreach(string f in Directory.GetDirectories(this.woTempDir))
				{
					try
					{
						string DirName = f.Split(Path.DirectorySeparatorChar)[f.Split(Path.DirectorySeparatorChar).Length-1];
						string tempfile = string.Empty;
						string tempPath = f+Sep;
						try
						{
							tempfile = Directory.GetFiles(f,"*.max")[0];
							if(tempfile.Length==0)
								throw (new Exception());
						}
						catch(Exception e)
						{
							Console.WriteLine(e);
							continue;
						}
						FileInfo fi = new FileInfo(tempfile);
						int max = int.Parse(fi.Name.Replace(fi.Extension,""));
						DirMax[DirName] = max;
						if(!DirStruct.ContainsKey(DirName))
							DirStruct.Add(DirName,new Hashtable());
						int cnt = 0;
						System.Threading.Thread.Sleep(1);
						// The "*." pattern selects names without an extension, which takes in the
						// offset-named pieces and leaves out the .max marker.
						foreach(string s in  Directory.GetFiles(f,"*."))
						{
							string fname = (new FileInfo(s)).Name;
							if(!((Hashtable)DirStruct[DirName]).ContainsKey(fname))
							{
								FileStream fs = null;
								try
								{
									fs = File.Open(s,FileMode.Open);
									((Hashtable)DirStruct[DirName]).Add(fname,((int)fs.Length));
								}
								catch
								{
								}
								finally
								{
									if(fs!=null)
									{
										fs.Close();
										fs = null;
									}
								}
							}
							if(cnt++ % 10 == 0)
								System.Threading.Thread.Sleep(1);
						}
					}
					catch(Exception ex)
					{
						Console.WriteLine(ex.Message);
					}
				}
			}
		}
		/// <summary>
		/// True only when baseDir+name resolves to an entry directly inside baseDir, compared
		/// case-insensitively. With base "C:\t\Temp\" the name "movie.avi" passes. "..\x" resolves
		/// to a parent of "C:\t\" and fails, as does "a\b" one level too deep. An empty name
		/// resolves to the root itself and fails the length test.
		/// </summary>
		private static bool IsInside(string baseDir, string name)
		{
			string root = Path.GetFullPath(baseDir);
			string full = Path.GetFullPath(baseDir + name);
			return full.Length > root.Length
				&& string.Compare(Path.GetDirectoryName(full) + Sep, root, true) == 0;
		}
		/// <summary>
		/// Writes one decoded piece and returns its byte count, or 0 when the name is rejected or
		/// the write fails. Parts receives how many pieces of that file the index now holds.
		/// </summary>
		public int AddToStorage(AttachItem AI,ref int Parts)
		{
			int FileSize = 0;
			if(!IsInside(AI.Sections_Count>0 ? this.TempDir : this.woTempDir, AI.FileName))
				return 0;
			if(AI.Sections_Count>0) // AttachItem contains information about multypart UUE
			{
				FileStream fstream = null;
				if(!Directory.Exists(this.TempDir+AI.FileName))
					Directory.CreateDirectory(this.TempDir+AI.FileName);
				// The marker's name carries the expected section count so ReadStructW can recover
				// it after a restart.
				if(!File.Exists(this.TempDir+AI.FileName+Sep+AI.Sections_Count.ToString()+".max"))
					File.Create(this.TempDir+AI.FileName+Sep+AI.Sections_Count.ToString()+".max").Close();
				try
				{
					fstream = File.Open(this.TempDir+AI.FileName+Sep+AI.Section.ToString(),FileMode.Create);
					// The decoded text is turned back into bytes with the default code page, the
					// same encoding JoinParts reads it with.
					fc = Encoding.Default.GetBytes(new AdvMsgsUtility().DecodeMessage(AI));
					FileSize = fc.Length;
					int Count = 0;
					int chMax = 0;
					int cnt = 0;
					// Writes in chunks of at most 10000 bytes. For 25000 bytes that is 10000,
					// 10000 and 5000, with a short sleep every 60 chunks.
					while((chMax = fc.Length-Count) >0)
					{
						chMax = chMax > 10000 ? 10000:chMax;
						fstream.Write(fc,Count,chMax);
						Count += chMax;
						if(cnt++ % 60 == 0) System.Threading.Thread.Sleep(1);
					}
					fstream.Close();
				}
				catch
				{
					// Returning before the index update keeps a failed piece out of the index.
					if(fstream!=null)
						fstream.Close();
					return 0;
				}
				fc = null;
			}
			else				// AttachItem contains information without UUE or without properly UUE
			{
				FileStream fstream = null;
				if(!Directory.Exists(this.woTempDir+AI.FileName))
					Directory.CreateDirectory(this.woTempDir+AI.FileName);
				if(!File.Exists(this.woTempDir+AI.FileName+Sep+AI.total_size+".max"))
					File.Create(this.woTempDir+AI.FileName+Sep+AI.total_size+".max").Close();
				try
				{
					fstream = File.Open(this.woTempDir+AI.FileName+Sep+AI.offset,FileMode.Create);
					fc = Encoding.Default.GetBytes(new AdvMsgsUtility().DecodeMessage(AI));
					FileSize = fc.Length;
					int Count = 0;
					int chMax = 0;
					int cnt = 0;
					while((chMax = fc.Length-Count) >0)
					{
						chMax = chMax > 10000 ? 10000:chMax;
						fstream.Write(fc,Count,chMax);
						Count += chMax;
						if(cnt++ % 60 == 0) System.Threading.Thread.Sleep(1);
					}
					fstream.Close();
				}
				catch
				{
					if(fstream!=null)
						fstream.Close();
					return 0;
				}
				fc = null;
			}
			// memory sync
			lock(SyncDir)
			{
				if(!DirStruct.ContainsKey(AI.FileName))
					DirStruct.Add(AI.FileName,new Hashtable());
				// filed as ReadStructW and ReadStructWO file them: by section number, or else by offset with the stored length
				if(AI.Sections_Count>0)
					((Hashtable)DirStruct[AI.FileName])[AI.Section] = AI.total_size;
				else
					((Hashtable)DirStruct[AI.FileName])[AI.offset.ToString()] = FileSize;
				// Only the first piece of a file sets the expected count or size.
				if(!DirMax.ContainsKey(AI.FileName))
				{
					if(AI.Sections_Count>0)
						DirMax[AI.FileName] = AI.Sections_Count;
					else
						DirMax[AI.FileName] = AI.total_size;
				}
			}
			// end of memory sync
			Parts = ((Hashtable)DirStruct[AI.FileName]).Count;
			return FileSize;
		}
		/// <summary>
		/// Joins one file's pieces and returns true only if all are present and the output was
		/// written. woParts selects the Temp.wo layout. A read failure returns false and leaves the
		/// pieces for a later attempt.
		/// </summary>
		public bool JoinParts(bool woParts,string fileName)
		{
			bool Joined = false;
			if(!IsInside(woParts ? this.woTempDir : this.TempDir, fileName))
				return Joined;
			lock(SyncDir)
			{
				if(DirStruct.ContainsKey(fileName))
				{
					string f = fileName;
					string DirName = string.Empty;
					if(!woParts)
						DirName = this.TempDir+f;
					else
						DirName = this.woTempDir+f;
					string tempPath = DirName+Sep;
					if(DirMax.ContainsKey(f))
					{
						int max = (int)DirMax[f];
						bool all = true;
						int cnt = 0;
						if(!woParts)
						{
							// Every section number from 1 to max must be indexed before anything
							// is read.
							for(int i = 1 ; i <= max ; i++ )
							{
								if(cnt++ % 60 == 0)
									System.Threading.Thread.Sleep(1);
								if(!((Hashtable)DirStruct[f]).ContainsKey(i))
								{
									all = false;
									break;
								}
							}
							if(all)
							{
								Joined = true;
								FileContent = new StringBuilder();
								for(int i= 1 ; i <= max ; i++)
								{
									StreamReader sr = null;
									try
									{
										sr = new StreamReader(tempPath+i.ToString(),Encoding.Default,false);
										FileContent.Append(sr.ReadToEnd());
									}
									catch
									{
										FileContent = null;
										return false; // the parts stay for a later join
									}
									finally
									{
										if(sr!=null)
										{
											sr.Close();
											sr = null;
										}
									}
								}
								// clean memory sync entry
								DirStruct.Remove(f);
								// A repeat of the same name, ignoring case, gets a counter. The
								// second "a.bin" becomes "a (1).bin", the third "a (2).bin".
								if(doubleFix.ContainsKey(f.ToLower()))
								{
									int tt = (int)doubleFix[f.ToLower()];
									string FullFileName = Path.GetFileNameWithoutExtension(f)+" ("+tt+")"
										+Path.GetExtension(f);
									tt++;
									doubleFix[f.ToLower()] = tt;
									f = FullFileName; 
								}
								else
									doubleFix[f.ToLower()] = 1;
								FileStream fs = null;
								try
								{
									// Output goes to the parent of Temp, beside the Temp and
									// Temp.wo directories.
									fs = File.Open(TempDir+".."+Sep+f,FileMode.Create);
									byte[] content = Encoding.Default.GetBytes(FileContent.ToString());
									fs.Write(content,0,content.Length);
								}
								catch
								{
									Joined = false;
								}
								finally
								{
									if(fs!=null)
									{
										fs.Close();
										fs = null;
									}
								}
								if(Joined)
									Directory.Delete(DirName,true); // clean dir once the file is written
								FileContent = null;

							}
						}
						else
						{
							// Follows the chain of offsets from 0, each step adding the stored
							// piece length, until the total size is reached. With total 300 and
							// pieces 0 (120 bytes) and 120 (180 bytes) the walk goes 0, 120, 300
							// and stops. Without offset 120 the join is refused.
							int index = 0;
							int cnt2 = 0;
							do
							{
								if(cnt2++ % 60 == 0)
									System.Threading.Thread.Sleep(1);
								// a part of length zero counts as missing: it would never move the index on
								if(!((Hashtable)DirStruct[f]).ContainsKey(index.ToString()) || (int)((Hashtable)DirStruct[f])[index.ToString()] == 0)
								{
									all = false;
									break;
								}
								index += (int)((Hashtable)DirStruct[f])[index.ToString()];
							}
							while(max > index);
							if(all)
							{
								Joined = true;
								FileContent = new StringBuilder();
								index = 0;
								// Reads the pieces in the same offset order the check above
								// walked.
								do
								{
									StreamReader sr = null;
									try
									{
										sr = new StreamReader(tempPath+index.ToString(),Encoding.Default,false);
										FileContent.Append(sr.ReadToEnd());
									}
									catch
									{
										FileContent = null;
										return false; // the parts stay for a later join
									}
									finally
									{
										if(sr!=null)
										{
											sr.Close();
											sr = null;
										}
									}
									index += (int)((Hashtable)DirStruct[f])[index.ToString()];
								}
								while(max > index);
								// clean memory sync entry
								DirStruct.Remove(f);
								if(doubleFix.ContainsKey(f.ToLower()))
								{
									int tt = (int)doubleFix[f.ToLower()];
									string FullFileName = Path.GetFileNameWithoutExtension(f)+" ("+tt+")"
										+((Path.GetExtension(f).IndexOf(".")<0) ? ".":"")+Path.GetExtension(f);
									tt++;
									doubleFix[f.ToLower()] = tt;
									f = FullFileName; 
								}
								else
									doubleFix[f.ToLower()] = 1;
								FileStream fs = null;
								try
								{
									fs = File.Open(woTempDir+".."+Sep+f,FileMode.Create);
									byte[] content = Encoding.Default.GetBytes(FileContent.ToString());
									fs.Write(content,0,content.Length);
								}
								catch
								{
									Joined = false;
								}
								finally
								{
									if(fs!=null)
									{
										fs.Close();
										fs = null;
									}
								}
								if(Joined)
									Directory.Delete(DirName,true); // clean dir once the file is written
								FileContent = null;
							}
						}
						return Joined;
					}
				}
			}
			return Joined;
		}
	}
	public enum AttachTypes 
	{
		MIME,UUE,YENC,NONE,UNKNOWN,BINARY_INLINED,BINARY_ENCODED
	}
	public struct YENCInfo
	{
		public string FileName;
		public int PartNo;
		public long FileSize;
		public long PartBegin;
		public long PartEnd;
		public int MessagePos;
	}
	public struct yEncDecoded
	{
		public string Decoded;
		public long Offset;
	}
	/// <summary>
	/// Produces random letter strings and multi-line text.
	/// </summary>
	public class StringGenerator
	{
		private Random R = new Random();
		private bool Zagl = true;

		public StringGenerator() {}

		/// <summary>
		/// Each loop test draws a fresh offset from -3 to +2, so the length lands near maxchar.
		/// Letters are 'a' to 'y', since the upper bound of Next is exclusive. Only the first
		/// letter an instance ever produces is upper-case, because Zagl is cleared and never set
		/// again.
		/// </summary>
		public string StringGon(int maxchar)
		{
			string retstr = string.Empty;
			while(retstr.Length<maxchar+(R.Next(6)-3))
			{
				byte temp = (byte)R.Next(97,122);
				retstr += ((!Zagl) ? 
					(Encoding.Default.GetString(new byte[]{temp}).ToLower()) : 
					(Encoding.Default.GetString(new byte[]{temp}).ToUpper()));
				this.Zagl = false;
				temp = (byte)R.Next(0,100);
			}
			return retstr;
		}
		/// <summary>
		/// Each line is a StringGon(70) string followed by CRLF.
		/// </summary>
		public string GetMultiLine(int LineCnt,int CharPerLine)
		{
			string str = string.Empty;
			for(int i = 0 ; i < LineCnt ; i++)
				str += StringGon(70)+"\r\n";
			return str;
		}
	}
}
