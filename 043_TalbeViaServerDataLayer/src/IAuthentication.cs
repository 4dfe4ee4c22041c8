/*
 * Declares the contract for authenticating a user by login and password and for recovering user
 * data from stored user ids.
 */
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.Server.DataLayer
{
    public interface IAuthentication
    {
        IUserData AuthenticateUser(string login, string password, bool windowsAuthentication, bool trustedSource);


        IUserData RecoverUserData(long userID, long physicalUserID, bool throwOnNoRight);
    }
}
