/*
 * Holds the percent sign both as a char and as a one-character string.
 */
namespace TalbeVia.CommonTypes
{
    public static class Macro
    {
      public const char MACRO_CHAR = '%';
      public const string MACRO_STRNG = "%";
    }
}
