/*
 * Turns a serializable object graph into a Base64 string with BinaryFormatter and back;
 * DeSerialize expects exactly what Serialize produced.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Win32;

namespace Veldaren.Net.NewsSpider 
{
	internal sealed class ReSerializator 
	{
		//
		// Serialize to base64 string
		//
		internal static string Serialize(object obj)
		{
			string bsRet=null;
			MemoryStream ms =new MemoryStream();
			BinaryFormatter f = new BinaryFormatter();
			f.Serialize(ms,obj);
			long m_len = ms.Length; //获取流的长度
			byte[] bson = new byte[m_len];
			ms.Flush();
			bson = ms.ToArray();
			ms.Close(); 

			bsRet = Convert.ToBase64String(bson,0,(int)m_len);
			return bsRet;
		}

		//
		// DeSerialize the base64 string
		//
		internal static object DeSerialize(string b64String)
		{
			object obj=null;
			// Invalid Base64 throws FormatException here, and a non-serializable object throws in
			// Serialize; neither method catches these.
			byte[] Bson = Convert.FromBase64String(b64String);
			MemoryStream nm = new MemoryStream(Bson);
			BinaryFormatter nf = new BinaryFormatter();
			obj = nf.Deserialize(nm);
			nm.Close();
			return obj;
		}


	}
			
}
