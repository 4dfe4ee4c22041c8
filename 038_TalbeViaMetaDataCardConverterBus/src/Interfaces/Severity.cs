/*
 * Ranks problems by seriousness, rising from Warning at 1 to Critical at 3.
 */
namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces
{
    public enum Severity
    {
        Warning = 1,
        Error = 2,
        Critical = 3
    }
}
