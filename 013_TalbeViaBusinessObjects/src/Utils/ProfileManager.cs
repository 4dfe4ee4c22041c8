/*
 * Holds one process-wide ProfileManager, created on first access. Its only state is the data-layer
 * working mode, read from the DataLayerMode app setting with Online as the fallback value.
 */
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
namespace TalbeVia.BusinessObjects.Utils{
    public class ProfileManager {
			#region Private Static Fields

            private static ProfileManager _instance = null; //Instance of the ProfileManager
            private static object _syncObject = new object();

            #endregion Private Static Fields

			#region Private Fields

            private DataLayerMode _workingMode = AppSettingsHelper.GetAppSettingsEnum("DataLayerMode", DataLayerMode.Online);

            #endregion Private Fields

			#region Constructor

            private ProfileManager()
            {
            }

            #endregion Constructor
            #region Public Static Properties
            public static ProfileManager Instance { get {
                // The lock is taken on every access, not only the first, so at most one instance
                // is ever created.
                lock (_syncObject) {
                    if (_instance == null) {
                        _instance = new ProfileManager();
                    }
                    return _instance;
                }
            }}

            #endregion Public Static Properties
            #region Public Properties

            /// <summary>
            /// The setter takes no lock; a new value is seen by every caller of Instance.
            /// </summary>
            public DataLayerMode WorkingMode { get { return _workingMode; } set { _workingMode=value; }}

            #endregion Public Properties
    }
}
