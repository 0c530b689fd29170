// MakeResources: writes the blank placeholder resources that the forms and controls of
// 003, 004 and 005 load through new ResourceManager(typeof(X)) (missing art is a blank
// placeholder), one binary <Namespace.X>.resources file a class, and NoPictures.jpg.
// The files are committed; run this only to remake them, from the repository root, under Mono:
//   mcs -r:System.Windows.Forms -r:System.Drawing -out:/tmp/MakeResources.exe tools/MakeResources.cs
//   mono /tmp/MakeResources.exe
// Mono's ImageListStreamer cannot serialise itself, so each "...ImageStream" entry is written
// as the serialised form its deserialising constructor reads: "Data" = "MSFt" + run-length
// pairs (count, byte) of an image list header, a 24-bit colour bitmap and a 1-bit mask.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Resources;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace Veldaren.Tools
{
	public class MakeResources
	{
		// One row a class: file, then its keys. "img:WxH" a Bitmap, "icon" an Icon,
		// "list:N:S" an ImageListStreamer of N images S x S.
		private static readonly string[][] table = new string[][]
		{
			new string[] { "003_VeldarenVisualRegExp/resources/Veldaren.VisualRegExp.VisualRegExpMaker.resources",
				"imgLocicals.ImageStream=list:4:16", "$this.Icon=icon" },
			new string[] { "004_VeldarenNetNewsSpider/resources/Veldaren.Net.NewsSpider.NewsSpiderControl.resources",
				"btnWizard.Image=img:16x16", "btnAbout.Image=img:16x16", "btnHelp.Image=img:16x16",
				"bbAbout.Image=img:16x16", "iconsList.ImageStream=list:24:16" },
			new string[] { "004_VeldarenNetNewsSpider/resources/Veldaren.Net.NewsSpider.GroupsListEditor_New.resources",
				"pictBox.Image=img:32x32" },
			new string[] { "004_VeldarenNetNewsSpider/resources/Veldaren.Net.NewsSpider.ServerMControl.resources",
				"pictServers.Image=img:32x32", "btnAddServer.Image=img:16x16", "btnRemove.Image=img:16x16" },
			new string[] { "004_VeldarenNetNewsSpider/resources/Veldaren.Net.NewsSpider.GroupsListCash.resources",
				"pictNodeBox.Image=img:32x32", "btnNewCache.Image=img:16x16", "imgList.ImageStream=list:2:16",
				"btnUpdate.Image=img:16x16", "btnRemove.Image=img:16x16" },
			new string[] { "004_VeldarenNetNewsSpider/resources/Veldaren.Net.NewsSpider.AdvancedFilterControl.resources",
				"imgList.ImageStream=list:2:16" },
			new string[] { "004_VeldarenNetNewsSpider/resources/Veldaren.Net.NewsSpider.GroupsListsView.resources",
				"iconsList.ImageStream=list:1:32", "btnAdd.Image=img:16x16", "btnRemove.Image=img:16x16" },
			new string[] { "004_VeldarenNetNewsSpider/resources/Veldaren.Net.NewsSpider.TaskInfoForm.resources",
				"btnOpenResults.Image=img:16x16", "$this.Icon=icon" },
			new string[] { "004_VeldarenNetNewsSpider/resources/Veldaren.Net.NewsSpider.TaskWizardForm.resources",
				"imageList.ImageStream=list:1:32", "imagesState.ImageStream=list:1:16", "pictureBox1.Image=img:250x419" },
			new string[] { "004_VeldarenNetNewsSpider/resources/Veldaren.Net.NewsSpider.TasksMControl.resources",
				"pictStatusBox.Image=img:32x32", "btnRemove.Image=img:16x16", "btnRun.Image=img:16x16",
				"btnAdd.Image=img:16x16", "btnWizard.Image=img:16x16" },
			new string[] { "004_VeldarenNetNewsSpider/resources/Veldaren.Net.NewsSpider.PreViewControl.resources",
				"btnPreView.Image=img:16x16" },
			new string[] { "004_VeldarenNetNewsSpider/resources/Veldaren.Net.NewsSpider.SpidingMControl.resources",
				"imageList1.ImageStream=list:1:32", "btnPause.Image=img:16x16", "btnRun.Image=img:16x16",
				"btnStop.Image=img:16x16", "btnRemove.Image=img:16x16", "btnShowInfo.Image=img:16x16",
				"btnOpenResults.Image=img:16x16" },
			new string[] { "005_TContainer/resources/TContainer.TContainer.resources",
				"$this.Icon=icon" },
		};

		public static void Main()
		{
			foreach (string[] row in table)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(row[0]));
				using (ResourceWriter rw = new ResourceWriter(row[0]))
				{
					for (int i = 1; i < row.Length; i++)
					{
						int eq = row[i].IndexOf('=');
						string key = row[i].Substring(0, eq);
						string[] kind = row[i].Substring(eq + 1).Split(':');
						if (kind[0] == "img")
						{
							string[] wh = kind[1].Split('x');
							rw.AddResource(key, new Bitmap(int.Parse(wh[0]), int.Parse(wh[1]), PixelFormat.Format32bppArgb));
						}
						else if (kind[0] == "icon")
							rw.AddResource(key, new Icon(new MemoryStream(BlankIcon(16))));
						else
							rw.AddResourceData(key, typeof(ImageListStreamer).AssemblyQualifiedName,
								Serialize(new StreamerData(ImageListData(int.Parse(kind[1]), int.Parse(kind[2])))));
					}
				}
				Console.WriteLine(row[0]);
			}
			string jpg = "004_VeldarenNetNewsSpider/resources/NoPictures.jpg";
			using (Bitmap bmp = new Bitmap(160, 120))
			{
				using (Graphics g = Graphics.FromImage(bmp))
					g.Clear(Color.White);
				bmp.Save(jpg, ImageFormat.Jpeg);
			}
			Console.WriteLine(jpg);
		}

		// Serialises as an ImageListStreamer with its "Data" field.
		[Serializable]
		private class StreamerData : ISerializable
		{
			private byte[] data;

			public StreamerData(byte[] data)
			{
				this.data = data;
			}

			public void GetObjectData(SerializationInfo info, StreamingContext context)
			{
				info.SetType(typeof(ImageListStreamer));
				info.AddValue("Data", data);
			}
		}

		private static byte[] Serialize(object o)
		{
			MemoryStream ms = new MemoryStream();
			new BinaryFormatter().Serialize(ms, o);
			return ms.ToArray();
		}

		// count blank images size x size, four to a row, all masked out (transparent).
		private static byte[] ImageListData(int count, int size)
		{
			int width = size * 4;
			int height = size * ((count + 3) / 4);
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			w.Write((ushort)0x4C49);		// "IL"
			w.Write((ushort)0x0101);		// version
			w.Write((ushort)count);			// images
			w.Write((ushort)count);			// room
			w.Write((ushort)4);				// grow: images a row
			w.Write((ushort)size);
			w.Write((ushort)size);
			w.Write(0xFFFFFFFF);			// no background colour
			w.Write((ushort)0x0019);		// 24-bit colour and a mask
			for (int i = 0; i < 4; i++)
				w.Write((short)-1);			// no overlays
			WriteBitmap(w, width, height, 24);
			WriteBitmap(w, width, height, 1);
			w.Flush();

			byte[] raw = ms.ToArray();
			MemoryStream rle = new MemoryStream();
			rle.Write(new byte[] { (byte)'M', (byte)'S', (byte)'F', (byte)'t' }, 0, 4);
			for (int i = 0; i < raw.Length; )
			{
				int n = 1;
				while (n < 255 && i + n < raw.Length && raw[i + n] == raw[i])
					n++;
				rle.WriteByte((byte)n);
				rle.WriteByte(raw[i]);
				i += n;
			}
			return rle.ToArray();
		}

		// A bottom-up BMP file of white pixels; biSizeImage is 0, so bfSize alone is its length.
		private static void WriteBitmap(BinaryWriter w, int width, int height, int bits)
		{
			int stride = ((width * bits + 31) / 32) * 4;
			int palette = bits == 1 ? 8 : 0;
			int offset = 14 + 40 + palette;
			w.Write((ushort)0x4D42);		// "BM"
			w.Write(offset + stride * height);
			w.Write(0);
			w.Write(offset);
			w.Write(40);
			w.Write(width);
			w.Write(height);
			w.Write((ushort)1);
			w.Write((ushort)bits);
			w.Write(0);						// BI_RGB
			w.Write(0);
			w.Write(0);
			w.Write(0);
			w.Write(0);
			w.Write(0);
			if (bits == 1)
			{
				w.Write(0x00000000);
				w.Write(0x00FFFFFF);
			}
			for (int i = 0; i < stride * height; i++)
				w.Write((byte)0xFF);
		}

		// A .ico of one transparent size x size 32-bit image.
		private static byte[] BlankIcon(int size)
		{
			int xor = size * size * 4;
			int and = ((size + 31) / 32) * 4 * size;
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			w.Write((ushort)0);
			w.Write((ushort)1);				// icon
			w.Write((ushort)1);				// one image
			w.Write((byte)size);
			w.Write((byte)size);
			w.Write((byte)0);
			w.Write((byte)0);
			w.Write((ushort)1);
			w.Write((ushort)32);
			w.Write(40 + xor + and);
			w.Write(6 + 16);
			w.Write(40);
			w.Write(size);
			w.Write(size * 2);
			w.Write((ushort)1);
			w.Write((ushort)32);
			w.Write(0);
			w.Write(xor + and);
			w.Write(0);
			w.Write(0);
			w.Write(0);
			w.Write(0);
			w.Write(new byte[xor]);
			for (int i = 0; i < and; i++)
				w.Write((byte)0xFF);
			w.Flush();
			return ms.ToArray();
		}
	}
}
