/*
 * Holds two string constants: an upper-case request element name and a lower-case version name.
 */
namespace TalbeVia.CommonConstants
{
    public static class RequestConstants
    {
        public const string RequestElement = "REQUEST";
        public const string RequestVersion = "version";
    }
}
