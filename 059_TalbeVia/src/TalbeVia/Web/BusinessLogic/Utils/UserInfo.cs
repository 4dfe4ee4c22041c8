using System.Collections.Generic;
using TalbeVia.CommonTypes.DBSchemaInfo;
using CTUtils = TalbeVia.CommonTypes.Utils;
using BOUtils = TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes.Utils.CachingServices;
using TalbeVia.CommonTypes.Utils;
using log4net;

namespace TalbeVia.Web.BusinessLogic.Utils
{
    /// <summary>
    /// Информация о пользователе с его идентификатором из локальной БД
    /// </summary>
    class UserInfo : ICachedItem
    {
        public int UserId { get; set; }

        /// <summary>
        /// Департаменты, которые стоят в адресах регистратора
        /// </summary>
        public ICollection<long> ReceiverDepartments { get; set; }

        /// <summary>
        /// Validity and reload requests are delegated to the cache handle, so the data fields are
        /// never checked here.
        /// </summary>
        public bool IsValid
        {
            get { return cacheHandle.IsValid; }
        }

        public void RequestReload()
        {
            cacheHandle.RequestReload();
        }

        private readonly LocalCacheItem cacheHandle = new LocalCacheItem();
    }
}
