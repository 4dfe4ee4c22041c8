namespace TalbeVia.Designer.Host.CardPackageHandler
{
    /// <summary>
    /// state of package item while cards are compiled
    /// </summary>
    public enum Status
    {
        NotRunned,
        Proceed,
        Processing,
        Compiled,
        Error
    }
}
