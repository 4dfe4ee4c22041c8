/*
 * Hides the base Calc's Func constant with an Oracle-specific string.
 */
namespace TalbeVia.DataProvider.Oracle
{
    public class Calc : Base.Calc
    {
        public new const string Func = "%:=";
    }
}
