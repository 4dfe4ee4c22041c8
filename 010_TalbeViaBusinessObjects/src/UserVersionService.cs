/*
 * Looks up users in the shared "USERS" vocabulary list, putting the list into
 * GroupAttributes.Current mode before each query. GetUser selects the ID, ObjID and FullName of
 * the row whose ObjID matches and whose Actual flag is "+", and the two public getters read one
 * field from that row or return null when none matches. GetUserObjId maps the other way, from ID
 * to ObjID, without the Actual filter.
 */
using System.Linq;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects
{
    public class UserVersionService
    {
        public static string GetUserFullName(long userObjId)
        {
            var user = GetUser(userObjId);
            if (user != null)
                return user.GetString("FullName");
            return null;
        }

        public static long? GetUserId(long userObjId)
        {
            var user = GetUser(userObjId);
            if (user != null)
                return user.GetLong("ID");
            return null;
        }

        private static IDataRow GetUser(long userObjId)
        {
            var list = VocabulariesLists.Instance["USERS"];
            list.EnsureMode(GroupAttributes.Current);
            // Both conditions must hold (And group), so a matching ObjID whose Actual flag is not
            // "+" yields null here.
            return list.SelectMembers(new [] {"ID", "ObjID", "FullName"}, new GroupCriteria(ConstraintGroups.And, new IQueryCriteria[] 
                { 
                    new AttributeCriteria("ObjID", ConstraintOperations.Equal, userObjId), 
                    new AttributeCriteria("Actual", ConstraintOperations.Equal, "+") 
                })).FirstOrDefault();
        }

        public static long GetUserObjId(long userId)
        {
            var list = VocabulariesLists.Instance["USERS"];
            list.EnsureMode(GroupAttributes.Current);
            var criteria = new AttributeCriteria("ID", ConstraintOperations.Equal, userId);
            // FirstOrDefault over long values yields 0, not null, when no row has this ID, so
            // callers get 0 for an unknown user.
            var result = list.SelectMember<long>("ObjID", criteria).FirstOrDefault();
            return result;
        }
    }
}
