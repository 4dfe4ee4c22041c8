namespace TalbeVia.SmartControls.Interfaces
{
    /// <summary>
    /// Типы так называемых "тяжелых" операций в гриде. 
    /// Под тяжелыми операциями подразумеваются операции слишком ресурсозатратные.
    /// </summary>
    public enum EventOperation
    {
        /// <summary>
        /// Members take values 0 to 2 in declaration order. Reordering them changes stored values.
        /// </summary>
        RowGrouping,
        Sorting,
        Filtering
    }
}
