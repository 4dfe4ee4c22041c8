/*
 * Describes a broken foreign-key relationship, optionally naming the primary-key and foreign-key
 * tables and columns involved. The detailed constructor chains to the short one, then fills the
 * four properties.
 */
using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.DataProvider.Interface.Exceptions
{
    [Serializable]
    public class ReferentialIntegrityViolationException : DatabaseException
    {
        public string PKTableName { get; private set; }
        public string[] PKColumnNames { get; private set;}
        public string FKTableName { get; private set; }
        public string[] FKColumnNames { get; private set; }

        public ReferentialIntegrityViolationException(string message, Exception innerException, string pkTableName, string[] pkFields, string fkTableName, string[] fkFields, ILog log)
            : this(message, innerException, log)
        {
            // The arrays are stored by reference, not copied, so later changes to the caller's
            // arrays show through the properties.
            this.PKTableName = pkTableName;
            this.PKColumnNames = pkFields;
            this.FKTableName = fkTableName;
            this.FKColumnNames = fkFields;
        }

        /// <summary>
        /// With this constructor all four table and column properties stay null.
        /// </summary>
        public ReferentialIntegrityViolationException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
        }

        protected ReferentialIntegrityViolationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
