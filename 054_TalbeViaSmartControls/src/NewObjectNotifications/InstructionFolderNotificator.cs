/*
 * Turns a folder refresher's new-instruction notifications into NewObjects events for one folder.
 * The constructor subscribes to the refresher. Each notification keeps only the dictionary keys
 * whose array contains the folder id, converts them to CompoundKey in list order and raises
 * NewObjects with them. Dispose detaches the handler, and until it is called the refresher holds a
 * reference to this object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using TalbeVia.CommonTypes;
using TalbeVia.SmartControls.Interfaces;

namespace TalbeVia.SmartControls.NewObjectNotifications
{

    /// Управляет событиями от  IFoldersRefresher для папки c идентификатором _folderId.
    /// Генерирует события NewObjects при повялении нового порученияв папке _folderId.
    public class InstructionFolderNotificator : INewObjectNotificator, IDisposable

    {
        private static readonly log4net.ILog
      log = log4net.LogManager.GetLogger(
          System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private IFoldersRefresher _folderRefresher;
        /// <summary>
        /// The folder whose new objects this instance reports.
        /// </summary>
        private long _folderId;

        public InstructionFolderNotificator(long folderId, IFoldersRefresher folderRefresher)
        {
            _folderRefresher = folderRefresher;
            _folderRefresher.NewInstructionsInFolders += _folderRefresher_NewInstructionsInFolders;
            _folderId = folderId;
        }

        void _folderRefresher_NewInstructionsInFolders(object sender, NewInstrEventArgs newInstrEventArgs)
        {

            List<long> ids = new List<long>();
            foreach (var keyValueInstrFolder in newInstrEventArgs.FoldersToInstr)
            {

                // For example, {7: [1, 3], 8: [2]} with folder 3 gives ids [7].
                if (keyValueInstrFolder.Value.Contains(_folderId))
                {
                    ids.Add(keyValueInstrFolder.Key);

                }

            }

            // Nothing is raised when no key matches or when nobody has subscribed.
            if (ids.Any() && NewObjects != null)
            {
               var keys = new CompoundKey[ids.Count];
               var e = ids.GetEnumerator();
               // Advanced once before the loop and after each copy, so keys keeps list order: ids
               // [5, 9] give keys [5, 9].
               e.MoveNext();

               for (int i = 0; i < keys.Count(); ++i)
               {
                  keys[i] = (CompoundKey)e.Current;
                  e.MoveNext();
               }

               var neeNewObjEvnt = new NotifiedNewObjectsEventArgs(keys);
                NewObjects.Invoke(this, neeNewObjEvnt);
            }
        }

        /// <summary>
        /// Unsubscribes from the refresher, which was subscribed in the constructor.
        /// </summary>
        public void Dispose()
        {
            _folderRefresher.NewInstructionsInFolders -= _folderRefresher_NewInstructionsInFolders;
        }

      public event EventHandler<NotifiedNewObjectsEventArgs> NewObjects;
    }
}
