/*
 * Releases the lock the requesting user holds on one object, inside its own transaction, and
 * stores the unlock result as the request's response. Any failure is rethrown as a LockException,
 * whether it comes from the unlock or from the commit.
 */
using System.Reflection;

using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Server.DataLayer;
using log4net;


namespace TalbeVia.Server.Processing.BusinessRequest
{
    public class UnlockObjectRequest : WriteRequest
    {
        public UnlockObjectRequest(IObjectContainer container, IUserData user, long objectID)
            : base(container, user, null, null)
        {
            this.objectID = objectID;
        }

        private long objectID;

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public override void Execute()
        {
            using (var t = Container.DataManager.CreateTransaction())
            {
                try
                {
                    // The result is stored as Response before the commit. If the commit then
                    // throws, Response already holds the unlock result even though the request
                    // fails with a LockException and the commit never completed.
                    var result = Container.DataManager.Unlock(objectID, User.ID, t);
                    Response = result;
                    Container.DataManager.CommitTransaction(t);
                }
                catch (System.Exception ex)
                {
                    throw new LockException("Возникли ошибки при разблокировки объекта, запрос UnlockObjectRequest", ex, log);
                }
            }
        }
    }
}
