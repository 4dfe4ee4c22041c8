/*
 * Deep-copies a serializable object graph by serializing it into memory and reading it back.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace GarroTor
{
    /// <summary>
    /// Глубокое копирование объектов, помеченных [Serializable].
    /// </summary>
    public static class Cloner
    {
        public static object Clone(object source)
        {
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, source);
                // The stream must be rewound before it is read back.
                stream.Position = 0;
                return formatter.Deserialize(stream);
            }
        }
    }
}
