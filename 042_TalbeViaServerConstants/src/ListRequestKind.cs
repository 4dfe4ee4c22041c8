/*
 * Kinds of list request: mail or documents, with zero as Undefined.
 */
namespace TalbeVia.Server.Constants
{
    public enum ListRequestKind
    {
        Undefined = 0,
        Mail = 1,
        Documents = 2,
    }
}
