using System.Collections.Generic;

namespace TalbeVia.Designer.Host.CardPackageHandler
{
    /// <summary>
    /// package of designable cards loaded from server
    /// </summary>
    public interface ICardPackageManager
    {
        /// <summary>
        /// return a list with only active cards
        /// </summary>
        List<PackageItem> ActiveCards { get; }
    }
}
