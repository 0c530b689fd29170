/*
 * Converts an object to a Base64 string through BinaryFormatter and back, so a term's settings can
 * be kept in an XML attribute. Restoring goes through a nested binder. The binder admits only
 * strings, string arrays, and types from the WType assembly that are enums or derive from WType,
 * and throws SerializationException for anything else.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;  



namespace Veldaren.VisualRegExp
{
    sealed class ReSerializator
    {
        internal static string Serialize(object obj)
        {
            string b64String = null;
            MemoryStream ms = new MemoryStream();
            BinaryFormatter bf = new BinaryFormatter();
            bf.Serialize(ms, obj);
            long byteLen = ms.Length;
            byte[] rowByte = new byte[byteLen];
            ms.Flush();
            // ToArray copies the whole stream whatever its position, so the length read above
            // matches the array.
            rowByte = ms.ToArray();
            ms.Close();
            b64String = Convert.ToBase64String(rowByte, 0, (int)byteLen);
            return b64String;
        }
        internal static object DeSerialize(string b64String)
        {
            object deSer = null;
            byte[] rawBytes = Convert.FromBase64String(b64String);
            MemoryStream rawMS = new MemoryStream(rawBytes);
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new WordTypeBinder();
            deSer = bf.Deserialize(rawMS);
            rawMS.Close();
            return deSer;
        }

        //Only word types and their members may be restored.
        sealed class WordTypeBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Passing false makes an unresolvable name return null, so it falls through to the
                // exception below.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type != null)
                {
                    if (type == typeof(string) || type == typeof(string[]))
                        return type;
                    if (type.Assembly == typeof(WType).Assembly
                        && (type.IsEnum || typeof(WType).IsAssignableFrom(type)))
                        return type;
                }
                throw new SerializationException("Type is not allowed: " + typeName);
            }
        }
    }
}
