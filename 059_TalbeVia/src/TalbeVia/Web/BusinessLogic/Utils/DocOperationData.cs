namespace TalbeVia.Web.BusinessLogic.Utils
{
    /// <summary>
    /// Holds the identifiers of one document operation: the operation itself, its sub-operation and
    /// its forwarding.
    /// </summary>
    public class DocOperationData
    {
        /// <summary>
        /// Идентификатор операции с документом
        /// </summary>
        public long DocOperID { get; set; }

        /// <summary>
        /// Идентификатор операции
        /// </summary>
        public long OperID { get; set; }

        /// <summary>
        /// Идентификатор суб операции
        /// </summary>
        public long SubOperID { get; set; }

        /// <summary>
        /// Идентификатор переадресации
        /// </summary>
        public long MailID { get; set; }
    }
}
