/*
 * Binds one stored object, identified by a compound key and a type name, to a local data manager
 * and forwards save and delete calls for that object to it. Each operation passes the fixed key
 * and type, logs the outcome, and on failure logs the key, type and exception before rethrowing
 * it. Saving a named list first asks an optional filter policy whether the list belongs offline
 * and silently skips it if not. Dispose drops the data manager reference, so any later call fails
 * inside its try block and is logged and rethrown.
 */
using System;
using System.Reflection;
using log4net;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.CommonTypes;

namespace TalbeVia.Client.Offline
{
    public class LocalStorageConnection : ILocalStorageConnection, IDisposable
    {
        /// <summary>
        /// One static logger per class, named after the declaring type found through reflection.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ILocalDataManager _dataManager;
        private CompoundKey _objectKey;
        private string _objectType;
        /// <summary>
        /// Public field that may be set after construction; while it is null, SaveNamedList saves
        /// every list without filtering.
        /// </summary>
        public IFilterPolicy FilterPolicy;
        
        public LocalStorageConnection(ILocalDataManager dataManager, CompoundKey objectKey, string objectType)
        {
            _dataManager = dataManager;
            _objectKey = objectKey;
            _objectType = objectType;
        }

        public void Dispose()
        {
            // Only the reference is cleared; the data manager itself is not disposed here.
            _dataManager = null;
        }

        public void SaveObject(IAttributeCollection attributes)
        {
            Log.Debug("SaveObject");

            try
            {
                _dataManager.SaveObject(_objectKey, _objectType, attributes);
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("SaveObject, id {0}, type {1}, {2}", _objectKey, _objectType, ex);
                // A bare throw rethrows the caught exception with its original stack trace, so
                // callers see the data manager's failure after it has been logged.
                throw;
            }

            Log.InfoFormat("SaveObject, saved: id {0}, type {1}", _objectKey, _objectType);
        }

        public void SaveNamedList(IObjectList list)
        {
            Log.Debug("SaveNamedList");

            // The policy is asked with the two middle arguments null and only the list name; a
            // false answer returns early with just an info log.
            if (FilterPolicy != null &&
                !FilterPolicy.IsOfflineRequest(_objectKey, _objectType, null, null, list.Name))
            {
                Log.InfoFormat("SaveNamedList: skip {0}", list.Name);
                return;
            }
            
            try
            {
                _dataManager.SaveNamedList(_objectKey, _objectType, list);
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("SaveNamedList, id {0}, type {1}, listName {2}, {3}", _objectKey, _objectType, list.Name, ex);
                throw;
            }

            // The count logged here is read from the list after the save succeeded.
            Log.InfoFormat("SaveNamedList, saved: id {0}, type {1}, listName {2}, count {3}", _objectKey, _objectType,
                           list.Name, list.Count);
        }

        public void DeleteObject()
        {
            Log.Debug("DeleteObject");
            
            try
            {
                // Deletion goes through DeleteObjectLocally, the only data manager method used
                // here whose name differs from this wrapper's.
                _dataManager.DeleteObjectLocally(_objectKey, _objectType);
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("DeleteObject. id {0}, type {1}, {2}", _objectKey, _objectType, ex);
                throw;
            }

            Log.InfoFormat("DeleteObject, deleted. id {0}, type {1}", _objectKey, _objectType);
        }
    }
}
