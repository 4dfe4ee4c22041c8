/*
 * Converts an object graph to a byte array and back with the .NET BinaryFormatter, using a fresh
 * in-memory stream for each call.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Runtime.Serialization;

namespace TalbeVia.Client.Offline.Sync
{
	public class BinarySerializer
	{
		public byte[] Serialize(object content)
		{
			IFormatter formatter = new BinaryFormatter();
			byte[] result;
			using(MemoryStream stream = new MemoryStream())
			{
				formatter.Serialize(stream, content);

				// Rewind before reading, because serializing leaves the position at the end, and a
				// read from there would copy nothing into the result.
				stream.Position = 0;
				result = new byte[stream.Length];
				stream.Read(result, 0, Convert.ToInt32(stream.Length));
			}
			return result;
		}

		public object Deserialize(byte[] content)
		{
			object result = null;
			IFormatter formatter = new BinaryFormatter();
			using (Stream stream = new MemoryStream())
			{
				stream.Write(content, 0, content.Length);
				stream.Position = 0;
				result = formatter.Deserialize(stream);
			}
			return result;
		}
	}
}
