/*
 * Keeps one repository for the client: the constructor fills it from an XmlLoader built without
 * storage, LoadFrom replaces it with one loaded from a given module storage, and SaveTo writes the
 * currently held one through an XmlSaver. CurrentRepository exposes it read-only.
 */
using TalbeVia.Client.Core.Repository.Interfaces;
using TalbeVia.Common.Interfaces.Exceptions;
using log4net;
using TalbeVia.Repository;
using TalbeVia.Repository.Interfaces;
using TalbeVia.CommonTypes.Utils;

namespace Talbevia.Client.CommonTypes
{
    public class ClientRepositoryManager : IClientRepositoryManager, IRepositoryManager
    {
        #region Constructors

        public ClientRepositoryManager()
        {
            var loader = new XmlLoader();

            Repository = loader.Complete();
        }

        #endregion

        #region Methods

        public void LoadFrom(IModuleStorage storage)
        {
            // LoadXML throws on null storage before this assignment, so the previous repository is
            // kept.
            Repository = LoadXML(storage);
        }

        public void SaveTo(IModuleStorage storage)
        {
            var saver = new XmlSaver(Repository, storage);
            saver.SaveXML();
        }

        private static IRepository LoadXML(IModuleStorage storage)
        {
            if (storage == null) throw new LoggedArgumentNullException("LoadXML. storage is null", log);
            var loader = new XmlLoader(storage);
            return loader.Complete();
        }
        /// <summary>
        /// Recomputed on each read from the product name and application version.
        /// </summary>
        public static string DefaultRepositoryPath { get { return XmlLoader.GetDefaultModulesPath(CommonUtils.ProductName, CommonUtils.ApplicationVersion); } }
        #endregion

        #region Properties

        private IRepository Repository { get; set; }

        public IRepository CurrentRepository { get { return Repository; } }

        #endregion

        #region private members

        /// <summary>
        /// Named after the declaring type; LoadXML passes it to the null-storage exception.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        #endregion
    }
}
