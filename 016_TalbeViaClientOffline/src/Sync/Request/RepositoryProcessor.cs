/*
 * Refreshes local repository modules from the server. Execute reads the server's module list and
 * downloads each module's text. It writes the text to a file under the storage's
 * RepositoryUpdatePath, and GetModulePath rejects names that resolve outside that folder. Check
 * reruns the whole download.
 */
namespace TalbeVia.Client.Offline.Sync.Request
{
    using Talbevia.Client.CommonTypes;
    using TalbeVia.BusinessObjects.Interfaces;
    using System;
    using System.IO;
    using log4net;
    using System.Collections.Generic;

    public class RepositoryProcessor : AbstractProcessor, IRequestProcessor
    {
        internal RepositoryProcessor(Guid sessionId, ILocalDataStorage localStorage, EventHandler<SyncMethodResult> requestCompleteEvent, IDataLayerEventSink eventSink, ILocalDataManager localDataManager, ISynchronizer sync)
            : base(sessionId, localStorage, requestCompleteEvent, eventSink, localDataManager, sync)
        {
        }

        public ExecuteStatus Check(RequestData request, IAsyncAccessServer connection, out SyncMethodResult result)
        {
            return this.Execute(request, connection, out result);
        }

        public ExecuteStatus Execute(RequestData request, IAsyncAccessServer connection, out SyncMethodResult result)
        {            
            // Every Waiting return leaves result null. A SyncMethodResult is built only when all
            // modules have been handled.
            result = null;

            IDictionary<string, Guid> repVersion = connection.GetRepositoryVersion(this.SessionId);
            if (repVersion == null)
            {                
                return ExecuteStatus.Waiting;
            }

            foreach (string moduleName in repVersion.Keys)
            {
                if ((this.Sync != null) && this.Sync.IsDisposing)
                {                    
                    return ExecuteStatus.Waiting;
                }

                string moduleText = connection.GetRepositoryModule(moduleName, this.SessionId);
                if (moduleText == null)
                {                    
                    return ExecuteStatus.Waiting;
                }

                // A module whose path is rejected is skipped without error, and the remaining
                // modules still download.
                string modulePath = GetModulePath(this.LocalDataStorage.RepositoryUpdatePath, moduleName);
                if (modulePath == null)
                {
                    continue;
                }

                // StreamWriter overwrites an existing file of the same name, so repeated runs
                // replace modules instead of appending to them.
                using (StreamWriter writer = new StreamWriter(modulePath))
                {
                    writer.Write(moduleText);
                    writer.Close();
                }                
            }
            result = new SyncMethodResult { Source = request.Source, RequestCompleted = true };            
            return ExecuteStatus.Completed;
        }

        private static string GetModulePath(string basePath, string moduleName)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
            string fullPath = Path.GetFullPath(Path.Combine(root, moduleName));
            string rootPrefix = root.EndsWith(Path.DirectorySeparatorChar.ToString()) ? root : root + Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(rootPrefix, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return fullPath;
        }
    }
}
