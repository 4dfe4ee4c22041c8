/*
 * Reports a unique-constraint breach, optionally naming the table and columns. The detailed
 * constructor runs the short one first, then sets TableName and ColumnNames, which have private
 * setters.
 */
using System;
using System.Runtime.Serialization;
using TalbeVia.Common.Interfaces.Exceptions;
using log4net;

namespace TalbeVia.DataProvider.Interface.Exceptions
{
    [Serializable]
    public class UniqueConstraintViolationException : DatabaseException
    {
        public string TableName { get; private set; }
        public string[] ColumnNames { get; private set; }

        public UniqueConstraintViolationException(string message, Exception innerException, string tableName, string[] fields, ILog log)
            : this(message, innerException, log)
        {
            this.TableName = tableName;
            // The fields array is kept by reference, so later changes to it by the caller are
            // visible through ColumnNames.
            this.ColumnNames = fields;
        }

        /// <summary>
        /// Leaves TableName and ColumnNames null.
        /// </summary>
        public UniqueConstraintViolationException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
        }

        protected UniqueConstraintViolationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
