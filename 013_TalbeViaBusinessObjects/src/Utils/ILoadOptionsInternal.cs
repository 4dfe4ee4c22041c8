using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Repository;
using TalbeVia.BusinessObjects.DataLayer;

namespace TalbeVia.BusinessObjects.Utils
{
    /// <summary>
	/// Интерфейс для загрузки данных. Работает с общими параметрами загрузки данными ObjectRepository, c объектами и списоками
	/// </summary>
    public interface ILoadOptionsInternal : ILoadOptions
	{
		TalbeVia.Common.Interfaces.CommonTypes.GetListOptions ServerListOptions { get; }
        
        /// <summary>
        /// Settable so a refresh can carry the keys of the objects to reload; read alongside
        /// IsRefreshMode.
        /// </summary>
        CompoundKey[] RefreshedObjectIds { get; set; }
	    bool IsRefreshMode { get; }
        
	}
}
