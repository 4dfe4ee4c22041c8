/*
 * Holds one recipient's security identifier together with a per-user result code, an error
 * message, and a markand byte array that only this assembly can set.
 */
namespace TalbeVia.Security.Client
{
    public sealed class CryptUserInfo
    {
        /// <summary>
        /// Result is left at the enum default 0, which is SS_RES_OK, and ErrorMessage stays null.
        /// </summary>
        public CryptUserInfo(string securityIdentifier)
        {
            SID = securityIdentifier;
        }

        public CryptUserInfo(string securityIdentifier, SecurityResult result, string errorMessage)
            : this(securityIdentifier)
        {
            Result = result;
            ErrorMessage = errorMessage;
        }

        public byte[] Markand { get; internal set; }

        public string SID { get; private set; }

        public SecurityResult Result { get; private set; }

        public string ErrorMessage { get; private set; }
    }
}
