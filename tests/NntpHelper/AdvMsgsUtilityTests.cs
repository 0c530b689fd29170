using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Veldaren.Net.Nntp;
using Veldaren.Net.Nntp.Helper;
using Xunit;

namespace Veldaren.Tests
{
	// Articles are built as NNTPlib hands them on: CRLF lines, bytes read as Encoding.Default.
	// Run under LANG=en_US.ISO-8859-1 so that Encoding.Default is a single-byte code page.
	public class NntpHelperTests
	{
		// 600 bytes, every value 0-255; offset 254 starts with FE FF (a UTF-16 byte order mark).
		static byte[] MakeFile()
		{
			byte[] b = new byte[600];
			for(int i = 0 ; i < b.Length ; i++)
				b[i] = (byte)i;
			return b;
		}

		static byte[] Slice(byte[] b, int from, int count)
		{
			byte[] r = new byte[count];
			Array.Copy(b, from, r, 0, count);
			return r;
		}

		static string Uue(byte[] b)
		{
			StringBuilder sb = new StringBuilder();
			for(int i = 0 ; i < b.Length ; i += 45)
			{
				int n = Math.Min(45, b.Length - i);
				sb.Append((char)(32 + n));
				for(int j = i ; j < i + n ; j += 3)
				{
					int v = (b[j] << 16) | ((j + 1 < b.Length ? b[j + 1] : 0) << 8) | (j + 2 < b.Length ? b[j + 2] : 0);
					for(int k = 18 ; k >= 0 ; k -= 6)
						sb.Append((char)(((v >> k) & 63) == 0 ? '`' : 32 + ((v >> k) & 63)));
				}
				sb.Append("\r\n");
			}
			return sb.Append("`\r\n").ToString();
		}

		static string YEnc(byte[] b)
		{
			MemoryStream ms = new MemoryStream();
			for(int i = 0 ; i < b.Length ; i++)
			{
				byte e = (byte)(b[i] + 42);
				if(e == 0 || e == 10 || e == 13 || e == 61)
				{
					ms.WriteByte(61);
					e = (byte)(e + 64);
				}
				ms.WriteByte(e);
				if(i % 128 == 127 || i == b.Length - 1)
				{
					ms.WriteByte(13);
					ms.WriteByte(10);
				}
			}
			return Encoding.Default.GetString(ms.ToArray());
		}

		static ArticleItem Article(string subject, string body)
		{
			ArticleItem ai = new ArticleItem();
			ai.Subject = subject;
			ai.Content = "From: a@b.example\r\nSubject: " + subject + "\r\n\r\n" + body;
			return ai;
		}

		static byte[] Decode(AttachItem item)
		{
			return Encoding.Default.GetBytes(new AdvMsgsUtility().DecodeMessage(item));
		}

		// Part p of a yEnc file cut at begins, as SplitMessage gives it; without sections
		// (no total=) it is placed by its offset alone.
		static AttachItem YEncPart(string name, byte[] file, int[] begins, int p, bool sections)
		{
			int from = begins[p - 1], count = begins[p] - from;
			ArticleItem ai = Article(name + " (" + p + "/" + (begins.Length - 1) + ")",
				"=ybegin part=" + p + (sections ? " total=" + (begins.Length - 1) : "") + " line=128 size=" + file.Length + " name=" + name + "\r\n"
				+ "=ypart begin=" + (from + 1) + " end=" + (from + count) + "\r\n"
				+ YEnc(Slice(file, from, count))
				+ "=yend size=" + count + " part=" + p + "\r\n");
			return Assert.Single(new AdvMsgsUtility().SplitMessage(ai).AI);
		}

		[Fact]
		public void UuencodedArticle_IsCutOutAndDecodedToTheFile()
		{
			Assert.Equal(1, Encoding.Default.GetByteCount("\u00ff"));
			byte[] file = MakeFile();
			ArticleItem ai = Article("data.bin", "see below\r\nbegin 644 data.bin\r\n" + Uue(file) + "end\r\nbye\r\n");

			SplittedMsg sm = new AdvMsgsUtility().SplitMessage(ai);

			Assert.Equal("From: a@b.example\r\nSubject: data.bin\r\n\r\nsee below\r\nbye\r\n", sm.MsgText);
			AttachItem item = Assert.Single(sm.AI);
			Assert.Equal(AttachTypes.BINARY_INLINED, item.AT);
			Assert.Equal("data.bin", item.FileName);
			Assert.Equal(file.Length, item.size);
			Assert.Equal(file, Decode(item));
		}

		[Fact]
		public void SinglePartYEncArticle_IsOneWholeFileItem()
		{
			byte[] file = MakeFile();
			ArticleItem ai = Article("my file.bin", "=ybegin line=128 size=600 name=my file.bin\r\n" + YEnc(file) + "=yend size=600\r\n");

			SplittedMsg sm = new AdvMsgsUtility().SplitMessage(ai);

			AttachItem item = Assert.Single(sm.AI);
			Assert.Equal("From: a@b.example\r\nSubject: my file.bin\r\n\r\n", sm.MsgText);
			Assert.Equal(AttachTypes.BINARY_ENCODED, item.AT);
			Assert.Equal("my file.bin", item.FileName);
			// decodeItem writes an item whole when Sections_Count <= 0 and total_size == 0
			Assert.Equal(0, item.Sections_Count);
			Assert.Equal(0, item.total_size);
			Assert.Equal(0, item.offset);
			Assert.Equal(600, item.size);
			Assert.Equal(file, Decode(item));
		}

		[Fact]
		public void MultipartYEncParts_AreStoredAndJoinedIntoTheFile()
		{
			byte[] file = MakeFile();
			int[] begins = { 0, 254, 508, 600 };
			string dir = Path.Combine(Path.GetTempPath(), "nntphelper-" + Guid.NewGuid().ToString("N"));
			try
			{
				UUECollector col = new UUECollector(dir);
				for(int p = 1 ; p <= 3 ; p++)
				{
					int from = begins[p - 1], count = begins[p] - from;
					ArticleItem ai = Article("parts.bin (" + p + "/3)",
						"=ybegin part=" + p + " total=3 line=128 size=600 name=parts.bin\r\n"
						+ "=ypart begin=" + (from + 1) + " end=" + (from + count) + "\r\n"
						+ YEnc(Slice(file, from, count))
						+ "=yend size=" + count + " part=" + p + "\r\n");

					AttachItem item = Assert.Single(new AdvMsgsUtility().SplitMessage(ai).AI);
					Assert.Equal(AttachTypes.BINARY_ENCODED, item.AT);
					Assert.Equal(p, item.Section);
					Assert.Equal(3, item.Sections_Count);
					Assert.Equal(600, item.total_size);
					Assert.Equal(from, item.offset);
					Assert.Equal(count, item.size);
					Assert.Equal(Slice(file, from, count), Decode(item));

					int parts = 0;
					Assert.Equal(count, col.AddToStorage(item, ref parts));
					Assert.Equal(p, parts);
					Assert.Equal(p == 3, col.JoinParts(false, "parts.bin"));
				}
				Assert.Equal(file, File.ReadAllBytes(Path.Combine(dir, "parts.bin")));
				Assert.False(Directory.Exists(Path.Combine(Path.Combine(dir, "Temp"), "parts.bin")));
			}
			finally
			{
				if(Directory.Exists(dir))
					Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void PartsWithoutSections_AreStoredAndJoinedByOffset()
		{
			byte[] file = MakeFile();
			int[] begins = { 0, 254, 508, 600 };
			string dir = Path.Combine(Path.GetTempPath(), "nntphelper-" + Guid.NewGuid().ToString("N"));
			try
			{
				UUECollector col = new UUECollector(dir);
				for(int p = 1 ; p <= 3 ; p++)
				{
					AttachItem item = YEncPart("offsets.bin", file, begins, p, false);
					Assert.Equal(0, item.Sections_Count);
					Assert.Equal(begins[p - 1], item.offset);
					int parts = 0;
					Assert.Equal(begins[p] - begins[p - 1], col.AddToStorage(item, ref parts));
					Assert.Equal(p == 3, col.JoinParts(true, "offsets.bin"));
				}
				Assert.Equal(file, File.ReadAllBytes(Path.Combine(dir, "offsets.bin")));
				Assert.False(Directory.Exists(Path.Combine(Path.Combine(dir, "Temp.wo"), "offsets.bin")));
			}
			finally
			{
				if(Directory.Exists(dir))
					Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void MultipartParts_APartThatCannotBeRead_StayAndTheJoinFails()
		{
			byte[] file = MakeFile();
			int[] begins = { 0, 300, 600 };
			string dir = Path.Combine(Path.GetTempPath(), "nntphelper-" + Guid.NewGuid().ToString("N"));
			string parts = Path.Combine(Path.Combine(dir, "Temp"), "lost.bin");
			try
			{
				UUECollector col = new UUECollector(dir);
				int n = 0;
				col.AddToStorage(YEncPart("lost.bin", file, begins, 1, true), ref n);
				File.Delete(Path.Combine(parts, "1"));
				col.AddToStorage(YEncPart("lost.bin", file, begins, 2, true), ref n);
				Assert.False(col.JoinParts(false, "lost.bin"));
				Assert.True(File.Exists(Path.Combine(parts, "2")));
				Assert.False(File.Exists(Path.Combine(dir, "lost.bin")));
			}
			finally
			{
				if(Directory.Exists(dir))
					Directory.Delete(dir, true);
			}
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void JoinedFileThatCannotBeWritten_KeepsThePartsAndFails(bool woParts)
		{
			byte[] file = MakeFile();
			int[] begins = { 0, 300, 600 };
			string name = woParts ? "blocked-wo.bin" : "blocked.bin";
			string dir = Path.Combine(Path.GetTempPath(), "nntphelper-" + Guid.NewGuid().ToString("N"));
			try
			{
				Directory.CreateDirectory(Path.Combine(dir, name)); // a folder holds the joined file's place
				UUECollector col = new UUECollector(dir);
				int n = 0;
				for(int p = 1 ; p <= 2 ; p++)
				{
					col.AddToStorage(YEncPart(name, file, begins, p, !woParts), ref n);
					Assert.False(col.JoinParts(woParts, name));
				}
				Assert.Equal(2, Directory.GetFiles(Path.Combine(Path.Combine(dir, woParts ? "Temp.wo" : "Temp"), name), "*.").Length);
			}
			finally
			{
				if(Directory.Exists(dir))
					Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void EmptyPartFoundAtStart_CountsAsMissing()
		{
			string dir = Path.Combine(Path.GetTempPath(), "nntphelper-" + Guid.NewGuid().ToString("N"));
			string parts = Path.Combine(Path.Combine(dir, "Temp.wo"), "empty.bin");
			try
			{
				Directory.CreateDirectory(parts);
				File.Create(Path.Combine(parts, "600.max")).Close();
				File.Create(Path.Combine(parts, "0")).Close();
				UUECollector col = new UUECollector(dir);
				Task<bool> join = Task.Run(() => col.JoinParts(true, "empty.bin"));
				Assert.True(join.Wait(10000));
				Assert.False(join.Result);
			}
			finally
			{
				if(Directory.Exists(dir))
					Directory.Delete(dir, true);
			}
		}
	}
}
