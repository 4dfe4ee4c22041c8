using System;

namespace TalbeVia.Server.DataLayer.Interfaces
{
    /// <summary>
    /// Структура SignInfo.
    /// </summary>  
    [Serializable]
    public class SignInfo
    {
        /// <summary>
        /// UserSID.
        /// </summary> 
        public string UserSID { get; set; }

        /// <summary>
        /// Key ID.
        /// </summary> 
        public string KeyID { get; set; }
    }
}
