/*
 * Lists two kinds of user identifiers: physical and logical.
 */
namespace TalbeVia.Server.PrivateConfiguration
{
    public enum UserIdsType
    {
        Physical,
        Logical
    }
}
