/*
 * Gives static access to one process-wide client repository manager. Its helpers return null or
 * report empty when no current repository is loaded.
 */
using System;
using Talbevia.Client.CommonTypes;
using TalbeVia.Client.Core;
using TalbeVia.CommonTypes.LocalDatabase;
using log4net;

namespace TalbeVia.Repository
{
    public class WebRepositoryManager
    {
        /// <summary>
        /// PublicationOnly lets racing threads each build a manager, but only the first one stored
        /// is kept and handed to every caller.
        /// </summary>
        private static Lazy<IClientRepositoryManager> _instance = new Lazy<IClientRepositoryManager>(() => new ClientRepositoryManager(), System.Threading.LazyThreadSafetyMode.PublicationOnly);
        public static IClientRepositoryManager Instance
        {
            get { return _instance.Value; }
        }

        public static bool IsEmpty
        {
            // A missing current repository counts as empty, and so does one with zero entities.
            get { return Instance.CurrentRepository == null ? true : (Instance.CurrentRepository.Entities.Count == 0); }
        }

        public static IEntity GetEntity(string entityName)
        {
            if (Instance.CurrentRepository != null)
                return Instance.CurrentRepository.GetEntity(entityName);

            return null;
        }

        public static IAttribute GetAttribute(string entityName, string attributeName)
        {
            if (Instance.CurrentRepository != null)
                return Instance.CurrentRepository.GetEntity(entityName).GetAttribute(attributeName);

            return null;
        }
    }
}
