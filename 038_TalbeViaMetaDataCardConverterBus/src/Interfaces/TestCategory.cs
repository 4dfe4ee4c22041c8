namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces
{
    using System;

    /// <summary>
    /// Values are distinct bits, so categories combine with | and are tested with HasFlag or &amp;.
    /// </summary>
    [Flags]
    public enum TestCategory
    {
        MetadataUpdate = 0x01,
        DatabaseBasic = 0x02,
        DatabaseAdvanced = 0x04,
        MetadataBasic = 0x08,
        MetadataAdvanced = 0x10,
        RepositoryBasic = 0x20,
        RepositoryAdvanced = 0x40,
        None = 0,
        /// <summary>Basic checks of the database schema and the metadata.</summary>
        MetaData = DatabaseBasic | MetadataBasic,
        /// <summary>Advanced checks of the database schema and the metadata.</summary>
        GlobalMeta = DatabaseAdvanced | MetadataAdvanced,
    }
}
