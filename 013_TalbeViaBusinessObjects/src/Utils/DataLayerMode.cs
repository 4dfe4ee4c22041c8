/*
 * Names the modes a data layer can run in: online, offline or classic offline.
 */
namespace TalbeVia.BusinessObjects.Utils
{
	public enum DataLayerMode
	{
		Online,
		Offline,
		ClassicOffline
	}
}
