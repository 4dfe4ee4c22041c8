/*
 * Links a parent document to a child document with a sheaf of a given type and comment, inside a
 * transaction. The constructor only stores the values, and Execute calls CreateDocumentSheaf on
 * the data manager with the user's session ID, storing its int result as Response.
 */
using TalbeVia.Server.DataLayer;
using log4net;
using System.Reflection;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    public class CreateDocumentSheafRequest : WriteRequest
    {
        private readonly decimal _parentDocID;
        private readonly decimal _childDocID;
        private readonly decimal _sheafTypeID;
        private readonly string _comment;

        public CreateDocumentSheafRequest(IObjectContainer container, IUserData user,
            decimal parentDocID, decimal childDocID, decimal sheafTypeID, string comment)
            : base(container, user)
        {
            _parentDocID = parentDocID;
            _childDocID = childDocID;
            _sheafTypeID = sheafTypeID;
            _comment = comment;
            // Linking a document to itself is only logged at error level; the request is still
            // built, and Execute will still pass both IDs on.
            if (parentDocID == childDocID)
            {
                log.ErrorFormat("попытка связать документ с собой: {0} с {1}", parentDocID, childDocID);
            }
        }

        public override void Execute()
        {
            using (ITransactionEntry entry = Container.DataManager.CreateTransaction())
            {
                int res = Container.DataManager.CreateDocumentSheaf(User.SessionID, _parentDocID, _childDocID, _sheafTypeID, _comment, entry);
                Response = res;
                // Complete runs after Response is set; if CreateDocumentSheaf throws, the using
                // block disposes the entry without reaching it.
                entry.Complete();
            }
        }
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
