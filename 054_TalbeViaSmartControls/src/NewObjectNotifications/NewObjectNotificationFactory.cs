/*
 * Lazily creates one shared instance that hands out notificators for document lists. The static
 * FoldersRefresher must be set before Instance is first read, because the constructor captures it
 * once and a later assignment never reaches the existing instance. CreateNotificator returns an
 * InstructionFolderNotificator for instruction folders and message lists, otherwise null.
 */
using System.Reflection;
using log4net;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.SmartControls.Interfaces;

namespace TalbeVia.SmartControls.NewObjectNotifications
{
    public class NewObjectNotificationFactory : INewObjectNotificationFactory
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private IFoldersRefresher _folderRefresher;
        public static IFoldersRefresher FoldersRefresher { get; set; }

        private static NewObjectNotificationFactory _instance = null;
        public static INewObjectNotificationFactory Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new NewObjectNotificationFactory(FoldersRefresher);
                }
                return _instance;
            }
        }

        private NewObjectNotificationFactory(IFoldersRefresher folderRefresher)
        {
            // Instance passes this same static property, so the fallback only matters for other
            // callers; null here means it was unset at creation.
            _folderRefresher = folderRefresher ?? FoldersRefresher;
            if (_folderRefresher == null)
            {
                log.Warn("Компонента по обновлению папок отсутствует, надо инициализировать ее в первую очередь");
            }
        }

        public INewObjectNotificator CreateNotificator(IDocumentViewDocument list)
        {
            if (list is InstructionFolder || list is BusinessObjects.Utils.SimpleObjectList<IMessage>)
            {
                if(_folderRefresher == null)
                {
                    // Callers get null just as for unsupported lists, so the two cases look the
                    // same.
                    return null;
                }

                return new InstructionFolderNotificator(list.ID, _folderRefresher);
            }
            // Only unsupported list types reach this log.
            log.DebugFormat("CreateNotificator: {0}", list);
            return null;
        }
    }
}
