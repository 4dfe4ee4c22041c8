/*
 * Returns the SQL text for a Unicode form of a string.
 */
namespace TalbeVia.Server.DataLayer
{
   public interface IUnicodeHelper
   {
      string GetUnicodeStringSql(string str);
   }
}
