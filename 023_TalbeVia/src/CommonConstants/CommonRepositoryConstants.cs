/*
 * Holds shared attribute-name strings and the numeric object-type codes used when requesting
 * access rights.
 */
namespace TalbeVia.CommonConstants
{
    public static class CommonRepositoryConstants
    {
        public static string IdAttr = "ID";
        public static string ReceiverIdAttr = "ReceiverID";
        public static string ReceiverAttr = "RECEIVER";

        //Типы объектов для получения прав доступа
        public enum ObjectTypes
        {
            /// <summary>
            /// The explicit codes are not contiguous, so casting an arbitrary int to ObjectTypes
            /// can yield an unnamed value.
            /// </summary>
            User = 6,
            Role = 7,
            Department = 8,
            SendingGroup = 40
        }
    }
}
