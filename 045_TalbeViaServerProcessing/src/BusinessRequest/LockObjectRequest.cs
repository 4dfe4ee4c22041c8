/*
 * Tries to lock one object for the requesting user inside its own data-manager transaction and
 * stores whether Lock succeeded as the Response. The constructor keeps only the object ID and
 * passes null for the base class's last two arguments. Execute commits the transaction whether or
 * not the lock was taken.
 */
using log4net;
using System.Reflection;
using TalbeVia.Server.DataLayer;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    public class LockObjectRequest : WriteRequest
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private long objectID;

        public LockObjectRequest(IObjectContainer container, IUserData user, long objectID)
             : base(container, user, null, null)
        {
            this.objectID = objectID;
        }

        public override void Execute()
        {

                using (var transaction = Container.DataManager.CreateTransaction())
                {
                    bool locked = Container.DataManager.Lock(objectID, User.ID, transaction);
                    Response = locked;

                    Container.DataManager.CommitTransaction(transaction);
                }
        }
    }
}
