using System;

namespace TalbeVia.SmartControls.Interfaces
{
    /// <summary>
    /// Перечисление, определяющие какие боковые панели, какие в данный момент видны, 
    /// в закладке "Документы"
    /// </summary>
    [Flags]
    public enum FilesTabVisiblePanels
    {
        None = 0,
        PropertiesPanel = 1,
        VersionsPanel = 2,
        /// <summary>
        /// All equals 3. Test single panels with bitwise AND, because a mixed value never equals
        /// one flag.
        /// </summary>
        All = PropertiesPanel + VersionsPanel
    }
}
