/*
 * Named integer codes for Oracle errors covering foreign keys, unique keys and user-raised
 * failures.
 */
namespace TalbeVia.DataProvider.Oracle
{
    public class OraErrorCodes
    {
        public const int REFERENTIAL_INTEGRITY_ON_DELETE = 2292;
        public const int PARENT_KEY_NOT_FOUND = 2291;
        /// <summary>
        /// Oracle reports unique constraint violations as ORA-00001.
        /// </summary>
        public const int INSERT_DUPLICATE_KEY_ROW_IN_OBJECT = 1;
        public const int VIOLATION_OF_UNIQUE_KEY_CONSTRAINT = 2437;
        public const int RAISE_ERROR_DEFAULT = 20001;
    }
}
