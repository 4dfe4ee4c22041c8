/*
 * Type of ILocalAttribute.SyncMode, numbered 0 to 4 by declaration order.
 */
namespace TalbeVia.Client.Offline.Data
{
    public enum SyncModeEnum
    {
        None,
        ListItem,
        AllAttributes,
        AllAttributesWithLastFile,
        AllAttributesWithAllFiles        
    }
}
