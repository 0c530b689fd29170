// Build tool, not part of the program: writes a .resources file of blank placeholder art for a
// form's ResourceManager. Mono's ImageListStreamer cannot serialize itself, so its "Data" blob is
// written here in the form its deserializing constructor reads: "MSFt", then (count, byte) run
// pairs that expand to an image list header and one BMP strip holding all the images.
// Usage: mono BlankResources.exe out.resources key=images:COUNT:WxH key=icon:WxH key=bitmap:WxH
//        mono BlankResources.exe out.jpg WxH (a blank white JPEG)
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Resources;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Veldaren.Tools
{
	[Serializable]
	sealed class StreamerData : ISerializable
	{
		internal const string TypeName = "System.Windows.Forms.ImageListStreamer";
		internal const string AssemblyName = "System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089";
		private byte[] data;

		internal StreamerData(byte[] data)
		{
			this.data = data;
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.FullTypeName = TypeName;
			info.AssemblyName = AssemblyName;
			info.AddValue("Data", data);
		}
	}

	class BlankResources
	{
		static int Main(string[] args)
		{
			if (args[0].EndsWith(".jpg"))
			{
				string[] wh = args[1].Split('x');
				using (Bitmap jpg = new Bitmap(int.Parse(wh[0]), int.Parse(wh[1])))
				{
					using (Graphics g = Graphics.FromImage(jpg))
						g.Clear(Color.White);
					jpg.Save(args[0], ImageFormat.Jpeg);
				}
				return 0;
			}
			ResourceWriter writer = new ResourceWriter(args[0]);
			for (int i = 1; i < args.Length; i++)
			{
				int eq = args[i].IndexOf('=');
				string key = args[i].Substring(0, eq);
				string[] spec = args[i].Substring(eq + 1).Split(':');
				string[] size = spec[spec.Length - 1].Split('x');
				int w = int.Parse(size[0]);
				int h = int.Parse(size[1]);
				switch (spec[0])
				{
					case "images":
						MemoryStream ms = new MemoryStream();
						new BinaryFormatter().Serialize(ms, new StreamerData(ImageListData(int.Parse(spec[1]), w, h)));
						writer.AddResourceData(key, StreamerData.TypeName + ", " + StreamerData.AssemblyName, ms.ToArray());
						break;
					case "icon":
						writer.AddResource(key, new Icon(new MemoryStream(IconFile(w, h))));
						break;
					case "bitmap":
						writer.AddResource(key, new Bitmap(w, h));
						break;
					default:
						Console.Error.WriteLine("unknown kind: " + args[i]);
						return 1;
				}
			}
			writer.Close();
			return 0;
		}

		// Image list header ("IL", version, count, max, grow, cx, cy, back colour none, flags,
		// four overlays), then a 32-bit BMP strip of count images side by side, run-length coded.
		static byte[] ImageListData(int count, int cx, int cy)
		{
			MemoryStream plain = new MemoryStream();
			BinaryWriter bw = new BinaryWriter(plain);
			bw.Write((ushort)0x4C49); bw.Write((ushort)0x0101);
			bw.Write((ushort)count); bw.Write((ushort)count); bw.Write((ushort)count);
			bw.Write((ushort)cx); bw.Write((ushort)cy);
			bw.Write(0xFFFFFFFF);
			bw.Write((ushort)0x0020);
			for (int i = 0; i < 4; i++)
				bw.Write((short)-1);
			int pixels = count * cx * cy * 4;
			bw.Write((ushort)0x4D42); bw.Write(54 + pixels); bw.Write(0); bw.Write(54);
			WriteInfoHeader(bw, count * cx, cy, 0);
			for (int i = 0; i < pixels; i++)
				bw.Write((byte)0xFF);
			bw.Flush();

			byte[] raw = plain.ToArray();
			MemoryStream packed = new MemoryStream();
			packed.Write(new byte[] { (byte)'M', (byte)'S', (byte)'F', (byte)'t' }, 0, 4);
			for (int i = 0; i < raw.Length; )
			{
				int run = 1;
				while (run < 255 && i + run < raw.Length && raw[i + run] == raw[i])
					run++;
				packed.WriteByte((byte)run);
				packed.WriteByte(raw[i]);
				i += run;
			}
			return packed.ToArray();
		}

		// A one-image .ico: 32-bit white pixels, all shown (empty AND mask).
		static byte[] IconFile(int w, int h)
		{
			int maskRow = ((w + 31) / 32) * 4;
			int body = 40 + w * h * 4 + maskRow * h;
			MemoryStream ms = new MemoryStream();
			BinaryWriter bw = new BinaryWriter(ms);
			bw.Write((ushort)0); bw.Write((ushort)1); bw.Write((ushort)1);
			bw.Write((byte)w); bw.Write((byte)h); bw.Write((byte)0); bw.Write((byte)0);
			bw.Write((ushort)1); bw.Write((ushort)32); bw.Write(body); bw.Write(22);
			WriteInfoHeader(bw, w, h * 2, w * h * 4 + maskRow * h);
			for (int i = 0; i < w * h * 4; i++)
				bw.Write((byte)0xFF);
			bw.Write(new byte[maskRow * h]);
			bw.Flush();
			return ms.ToArray();
		}

		static void WriteInfoHeader(BinaryWriter bw, int w, int h, int imageSize)
		{
			bw.Write(40); bw.Write(w); bw.Write(h);
			bw.Write((ushort)1); bw.Write((ushort)32);
			bw.Write(0); bw.Write(imageSize);
			bw.Write(0); bw.Write(0); bw.Write(0); bw.Write(0);
		}
	}
}
