/*
 * Lists three transaction modes. Required is first, so it is the enum's default value.
 */
namespace TalbeVia.Server.DataLayer.Transactions
{
    public enum TransactionOptions
    {
        Required,
        RequiredNew,
        Suppressed
    }
}
