/*
 * Turns requests and results into bytes and back by wrapping them in SerializationWrapper and
 * running DataContractSerializer over the wrapper. It also converts those bytes to and from UTF-8
 * text. Each failure is rethrown as a SerializerException carrying the log, the original exception
 * and a formatted message. For example, Serialize(new UnlockObjectRequest(5)) yields the wrapper's
 * XML as bytes, and Deserialize of those bytes returns an object that casts back to
 * UnlockObjectRequest with ObjectID 5.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Linq;
using System.Runtime.Serialization;

using log4net;

using TalbeVia.CommonTypes.Exceptions;
using ObdeRa.Requests;

namespace TalbeVia.Offline.Requests {
    /// <summary>
    /// Класс для сериализации запросов на сервер и десериализации результатов работы
    /// </summary>
    public class Serializer {
        readonly Encoding _serializerEncoding = Encoding.UTF8;
        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public byte[] Serialize(object serializedObject) {
            var wrapperObject = new SerializationWrapper { Object = serializedObject };

            byte[] result = null;
            try {
                var serializer = new DataContractSerializer(typeof(SerializationWrapper));
                using (var ms = new MemoryStream()) {
                    serializer.WriteObject(ms, wrapperObject);
                    result = ms.ToArray();
                }
            }
            catch (Exception ex) {
                throw new SerializerException(_log, ex, "Ошибка при сериализации объекта типа {0}:{1}",
                    serializedObject.GetType().FullName, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Returns the wrapped Object, so the caller must cast it. A null array fails in the
        /// MemoryStream constructor and, like malformed XML or a type absent from the KnownType
        /// list, ends as a SerializerException.
        /// </summary>
        public object Deserialize(byte[] data) {
            object result = null;
            try {
                var serializer = new DataContractSerializer(typeof(SerializationWrapper));
                using (var ms = new MemoryStream(data)) {
                    result = ((SerializationWrapper)serializer.ReadObject(ms)).Object;
                }
            }
            catch (Exception ex) {
                throw new SerializerException(_log, ex, "Ошибка при десериализации в объект: {0}", ex.Message);
            }

            return result;
        }

        /// <summary>
        /// GetString and GetBytes share the same UTF-8 encoding, so bytes from Serialize can be
        /// kept as text and restored with GetBytes before Deserialize.
        /// </summary>
        public string GetString(byte[] serializedBytes) {
            try {
                return _serializerEncoding.GetString(serializedBytes);
            }
            catch (Exception ex) {
                throw new SerializerException(_log, ex, "Исключение при взятии строки из сериализованных байт: {0}", ex.Message);
            }
        }

        public byte[] GetBytes(string resultString) {
            try {
                return _serializerEncoding.GetBytes(resultString);
            }
            catch (Exception ex) {
                throw new SerializerException(_log, ex, "Исключение при взятии байт из сериализованной строки: {0}", ex.Message);
            }
        }
    }
}
