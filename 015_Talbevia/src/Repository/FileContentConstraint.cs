/*
 * Holds one query string matched against file content; Clone copies only that string.
 */
using System.Net.Mime;
using System.Reflection;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using log4net;

namespace TalbeVia.Repository
{
    /// <summary>
    /// Ограничение по содержимоу файла
    /// </summary>
    public class FileContentConstraint : Constraint, IFileContentConstraint
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set only by the constructor, so the query does not change after creation.
        /// </summary>
        public string Query
        {
            get; private set;
        }

        public FileContentConstraint(string query)
        {
            Query = query;
        }

        public override IConstraint Clone()
        {
            return new FileContentConstraint(Query);
        }

    }
}
