using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Veldaren.Net.Nntp.Helper
{
	/// <summary>
	/// <para>AdvMsgsUtility cuts the uuencoded blocks and yEnc parts out of an article and decodes them.</para>
	/// </summary>
	public class AdvMsgsUtility
	{
		private static Regex UueBegin = new Regex(@"^begin\s+[0-7]{3,4}\s+(?<name>.+)$");
		private static Regex YKeys = new Regex(@"\b(?<k>part|total|size|begin|end)=(?<v>\d+)");

		public AdvMsgsUtility() {}

		/// <summary>
		/// Gives the article's text without its attachments and one AttachItem for each
		/// "begin mode name" ... "end" block and each "=ybegin" ... "=yend" part. A block
		/// that lacks its closing line runs to the end of the article.
		/// </summary>
		public SplittedMsg SplitMessage(ArticleItem AI)
		{
			string[] lines = (AI.Content == null ? string.Empty : AI.Content).Split(new string[]{"\r\n"},StringSplitOptions.None);
			ArrayList text = new ArrayList();
			ArrayList items = new ArrayList();
			AttachItem item = null;
			StringBuilder data = null;
			foreach(string line in lines)
			{
				if(item == null)
				{
					Match m = UueBegin.Match(line);
					if(m.Success || line.StartsWith("=ybegin "))
					{
						item = new AttachItem();
						data = new StringBuilder();
						items.Add(item);
						if(m.Success)
						{
							item.AT = AttachTypes.BINARY_INLINED;
							item.FileName = m.Groups["name"].Value.Trim();
						}
						else
							ReadYEnc(line,item);
					}
					else
						text.Add(line);
				}
				else if(item.AT == AttachTypes.BINARY_INLINED ? line.TrimEnd() == "end" : line.StartsWith("=yend"))
				{
					item.Data = data.ToString();
					item = null;
				}
				else if(item.AT == AttachTypes.BINARY_ENCODED && line.StartsWith("=ypart "))
					ReadYEnc(line,item);
				else
				{
					data.Append(line).Append("\r\n");
					if(item.AT == AttachTypes.BINARY_INLINED && line.Length > 0)
						item.size += (line[0]-32)&63;
				}
			}
			if(item != null)
				item.Data = data.ToString();
			return new SplittedMsg(string.Join("\r\n",(string[])text.ToArray(typeof(string))),
				(AttachItem[])items.ToArray(typeof(AttachItem)));
		}

		/// <summary>
		/// Fills the item from a =ybegin or =ypart line. A =ybegin line with part= starts a part of a
		/// multipart file: its size is the whole file's (total_size) and =ypart gives the part's place.
		/// </summary>
		private static void ReadYEnc(string line,AttachItem item)
		{
			int n = line.IndexOf(" name=");
			if(n >= 0)
				item.FileName = line.Substring(n+6).Trim();
			long begin = 0;
			foreach(Match m in YKeys.Matches(n >= 0 ? line.Substring(0,n) : line))
			{
				int v = int.Parse(m.Groups["v"].Value);
				switch(m.Groups["k"].Value)
				{
					case "part": item.Section = v; break;
					case "total": item.Sections_Count = v; break;
					case "size": item.size = v; break;
					case "begin": begin = v; item.offset = v-1; break;
					case "end": item.size = (int)(v-begin+1); break;
				}
			}
			item.AT = AttachTypes.BINARY_ENCODED;
			if(item.Section > 0 && line.StartsWith("=ybegin "))
				item.total_size = item.size;
		}

		/// <summary>
		/// Gives the decoded bytes of the item as Encoding.Default characters (one per byte under a
		/// single-byte code page); Encoding.Default.GetBytes turns them back into the file's bytes.
		/// </summary>
		public string DecodeMessage(AttachItem AI)
		{
			byte[] src = Encoding.Default.GetBytes(AI.Data);
			MemoryStream dst = new MemoryStream();
			if(AI.AT == AttachTypes.BINARY_ENCODED)		// yEnc: byte+42, critical ones as '=' and byte+42+64
			{
				for(int i = 0 ; i < src.Length ; i++)
				{
					int b = src[i];
					if(b == '\r' || b == '\n')
						continue;
					if(b == '=' && ++i < src.Length)
						b = src[i]-64;
					dst.WriteByte((byte)(b-42));
				}
			}
			else										// UUE: a length character, then 4 characters of 6 bits per 3 bytes
			{
				foreach(string line in AI.Data.Split('\n'))
				{
					string l = line.TrimEnd('\r');
					if(l.Length == 0)
						continue;
					int len = (l[0]-32)&63;
					for(int j = 1 ; len > 0 ; j += 4, len -= 3)
					{
						int v = (Six(l,j)<<18)|(Six(l,j+1)<<12)|(Six(l,j+2)<<6)|Six(l,j+3);
						for(int k = 0 ; k < 3 && k < len ; k++)
							dst.WriteByte((byte)(v>>(16-8*k)));
					}
				}
			}
			return Encoding.Default.GetString(dst.GetBuffer(),0,(int)dst.Length);
		}

		private static int Six(string l,int j)
		{
			return j < l.Length ? (l[j]-32)&63 : 0;
		}
	}
}
