/*
 * Loads the client repository from the server for one session through a ServerStorage wrapper,
 * then optionally writes a local copy to a path. A missing server throws, and a failed save is
 * logged and returned as false.
 */
using System;
using System.Reflection;
using TalbeVia.Client.Core.Repository;
using TalbeVia.Common.Interfaces;
using log4net;

namespace Talbevia.Client.CommonTypes
{
    public class RepositorySynchronizer
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IClientRepositoryManager _manager;
        private IRepositoryServer _server;

        public RepositorySynchronizer(IClientRepositoryManager manager, IRepositoryServer server)
        {
            _manager = manager;
            _server = server;
        }

        public bool Synchronize(Guid sessionID, string pathToSave)
        {
            log.InfoFormat("Synchronize. sessionID={0}", sessionID);

            if (_server == null)
            {
                throw new InvalidOperationException("Невозможна синхронизация с сервером");
            }
            ServerStorage serverStorage = new ServerStorage(_server, sessionID);
            // Exceptions from LoadFrom are not caught here and reach the caller, so a false result
            // only ever means the save failed.
            _manager.LoadFrom(serverStorage);
            if (pathToSave != null)
            {
                try
                {
                    _manager.SaveTo(pathToSave);
                    return true;
                }
                catch (Exception ex)
                {
                    log.WarnFormat("Synchronize. Fail to save to [{0}]: {1}", pathToSave, ex);
                    return false; // работаем по-прежнему на сервере
                }
            }
            else
            {
                // A null path means no local copy is wanted, which counts as success.
                return true;
            }
        }
    }
}
