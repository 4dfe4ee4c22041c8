/*
 * Options for fetching object lists, with values as powers of two so several can be combined with
 * bitwise OR.
 */
namespace TalbeVia.Common.Interfaces.CommonTypes
{
    /// <summary>
    /// Параметры получения списка объектов
    /// </summary>
    [System.Flags]
    public enum GetListOptions
    {
        None = 0,
        Refresh = 1,
        BackgroundForUser = 2,
        DisableRestrictions = 4,
        GetAll = 8,
        GetOnlyStoresAttributes = 16,
    }
}
