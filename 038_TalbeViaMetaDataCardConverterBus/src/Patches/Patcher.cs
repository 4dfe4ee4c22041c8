/*
 * Finds patch files in the RGenPatches folder next to the application and applies each one, in
 * turn, to the FlexCards and MAIN module files. All patches are loaded before any document is
 * touched, and nothing further happens if the folder is missing or holds no patches. Each module
 * file is patched in place, so a patch sees the changes that earlier patches made to that file.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
using TalbeVia.Server.Repository;
using log4net;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Patches
{
    /// <summary>
    /// Patch applyer
    /// </summary>
    public sealed class Patcher : IPatcher
    {
        #region Private
        private static ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion Private

        /// <summary>
        /// Apply patches
        /// </summary>
        public void ApplyPatches()
        {
            var patchFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RGenPatches");
            if (!Directory.Exists(patchFolder))
            {
                _log.InfoFormat("Patch folder not found [{0}]", patchFolder);
                return;
            }

            var patches = new List<PatchProcessor>();
            foreach (var file in Directory.GetFiles(patchFolder, "*.xml"))
            {
                // Checks for an exact .xml extension, because the wildcard search can also return
                // files with longer extensions.
                if (String.Compare(Path.GetExtension(file), ".xml", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    _log.InfoFormat("ApplyPatches. Loading {0}", file);
                    // The stream is needed only while the patch is deserialized in the
                    // constructor.
                    using (var stream = File.OpenRead(file))
                        patches.Add(new PatchProcessor(stream, Path.GetFileNameWithoutExtension(file)));
                }
            }

            if (patches.Count == 0)
            {
                _log.InfoFormat("ApplyPatches. No patches found");
                return;
            }

            // The repository is prepared only once at least one patch exists, so its ModulesPath
            // can be used below.
            RGenRepositoryManager.Instance.LoadServerVersion();
            var server = RGenRepositoryManager.Instance.CurrentRepository;

            var paths = new HashSet<string>
                {
                   "FlexCards",
                   "MAIN"
                };

            var documents = new List<string>();
            foreach (var module in paths)
            {
                var path = RepositorySaver.MakeModulePath(RGenRepositoryManager.Instance.ModulesPath, module, true);
                // Modules whose files do not exist are skipped without a message.
                if (File.Exists(path))
                {
                    _log.InfoFormat("ApplyPatches. Prepare [{0}]", path);
                    documents.Add(path);
                }
            }

            foreach (var document in documents)
            {
                foreach (var patchProcessor in patches)
                {
                    _log.InfoFormat("Apply {0} to [{1}]", patchProcessor.Name, Path.GetFileName(document));
                    // Each call loads and saves the file again; an exception from any patch stops
                    // all remaining patches and documents.
                    patchProcessor.Apply(document);
                    _log.InfoFormat("[{0}] - OK", Path.GetFileName(document));
                }
            }
        }
    }
}
