/*
 * Carries the details of a refused lock. The message is logged at Error level by LoggedException,
 * while the four detail properties travel through GetObjectData and the deserializing constructor
 * under matching keys.
 */
using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.Common.Interfaces.Exceptions
{
    /// <summary>
    /// Объект заблокирован другим пользователем: ObjectID - объект, UserID - пользователь,
    /// получивший отказ, EditorID - владелец блокировки, EntityName - сущность объекта.
    /// </summary>
    [Serializable]
    public class LockException : LoggedException
    {
        public LockException(string message, ILog log)
            : base(message, log)
        {
        }

        public LockException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
        }

        public LockException(ILog log, string format, params object[] args)
            : base(string.Format(format, args), log)
        {
        }

        /// <summary>
        /// Only this constructor fills the details; the other public ones leave the ids at 0 and
        /// EntityName null. Logging happens before the properties are set.
        /// </summary>
        public LockException(string message, long objectID, long userID, long editorID, string entityName, ILog log)
            : base(message, log)
        {
            ObjectID = objectID;
            UserID = userID;
            EditorID = editorID;
            EntityName = entityName;
        }

        protected LockException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Reads the same four names that GetObjectData writes; renaming a key on one side only
            // makes GetInt64 or GetString throw SerializationException on deserialization.
            ObjectID = info.GetInt64("ObjectID");
            UserID = info.GetInt64("UserID");
            EditorID = info.GetInt64("EditorID");
            EntityName = info.GetString("EntityName");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ObjectID", ObjectID);
            info.AddValue("UserID", UserID);
            info.AddValue("EditorID", EditorID);
            info.AddValue("EntityName", EntityName);
            // The base call adds the standard Exception fields alongside the lock details.
            base.GetObjectData(info, context);
        }

        public long ObjectID { get; set; }

        public long UserID { get; set; }

        public long EditorID { get; set; }

        public string EntityName { get; set; }
    }
}
