/*
 * Builds WinForms and DevExpress pieces for working with documents. It creates open-file dialogs
 * whose filter lists every known extension behind one combined entry, and shows an OperationResult
 * as a message box while reducing it to a success flag. It also turns a document's files or linked
 * documents into bar button items tagged with IDs. CreateOpenFileDialogWithFilter chains
 * CreateFileDialog, GetAllExtensionsString and BuildFilter over one extension sequence. The
 * template directory property reads from Options but writes to the application configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Interfaces;
using System.IO;
using TalbeVia.GuiBase;
using DevExpress.XtraBars;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.BusinessObjects;
using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.SmartControls.Helpers
{
    public static class DocumentFileHelper
    {
        /// <summary>
        /// Reads and writes go to different stores: the getter uses Options with a fallback, while
        /// the setter writes the "Parameters" section of AppConfig.
        /// </summary>
        public static string TemplateDir
        {
            get
            {
                return GetDocTemplateDir();
            }
            set
            {
                SaveDocTemplateDir(value);
            }
        }

        public static OpenFileDialog CreateOpenFileDialogWithFilter(string initialDir, IWin32Window owner)
        {
            OpenFileDialog dlg = CreateFileDialog(initialDir, true, owner);
            var extensions = FileHelper.GetAllExtensions();

            // For extensions doc and pdf this yields "*.doc;*.pdf", which becomes the pattern of
            // the leading combined filter entry.
            string allExt = GetAllExtensionsString(extensions);
            dlg.Filter = BuildFilter(extensions, allExt);

            return dlg;
        }

        public static OpenFileDialog CreateFileDialog(string initialFolder, bool isMultiselect, IWin32Window owner)
        {
            OpenFileDialog dlg = new OpenFileDialog
                                 {
                                     Multiselect = isMultiselect,
                                     RestoreDirectory = true,
                                 };

            // A null or empty folder leaves InitialDirectory unset and shows no message.
            if (string.IsNullOrEmpty(initialFolder))
            {
                return dlg;
            }

            if (Directory.Exists(initialFolder))
            {
                dlg.InitialDirectory = initialFolder;
            }
            else
            {
                // The error is shown, but the dialog is still returned with its default initial
                // directory, so callers always get a dialog back.
                ResourceMessageBox.ShowError(owner, "errFolderNotExists");
            }

            return dlg;
        }

        /// <summary>
        /// Produces description|pattern pairs joined by '|'. With allFiles "*.doc;*.pdf" and
        /// extensions doc and pdf, the result is "&lt;all files text&gt;|*.doc;*.pdf|&lt;doc
        /// description&gt; (*.doc)|*.doc|&lt;pdf description&gt; (*.pdf)|*.pdf".
        /// </summary>
        public static string BuildFilter(IEnumerable<string> extensions, string allFiles)
        {
            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrEmpty(allFiles))
            {
                string allFilesFilterDescription = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "strAllFiles");
                sb.Append(allFilesFilterDescription + '|' + allFiles + '|');
            }

            foreach (var extension in extensions)
            {
                sb.AppendFormat(
                    "{0} (*.{1})|*.{1}|", 
                    FileIconExtractor.GetDescription(extension),
                    extension);
            }

            // Drops the trailing '|' left by the last segment. This needs at least one segment to
            // have been appended.
            return sb.Remove(sb.Length - 1, 1).ToString();
        }

        /// <summary>
        /// Returns false for a null, Error or Warning result and true otherwise, so callers can use
        /// it as a go-ahead flag.
        /// </summary>
        public static bool ShowOperationResult(IWin32Window owner, OperationResult result)
        {
            if (result == null)
            {
                log.Warn("Результат операции неизвестен");
                return false;
            }

            log.InfoFormat("ShowOperationResult: type {0}, message {1}; {2}", result.InfoType, result.Message, (object[])result.AdditionalText);
            // A carried security exception is shown through SecurityHelper instead of the switch
            // below. The return value still depends only on InfoType.
            var secErr = result.GetResult<Security.Client.SecurityClientException>();
            if (secErr != null)
            {
                SecurityHelper.ShowError(secErr, owner, null);
                return result.InfoType != Common.Client.ApiInterfaces.MessageType.Error
                    && result.InfoType != Common.Client.ApiInterfaces.MessageType.Warning;
            }

            switch (result.InfoType)
            {
                case Common.Client.ApiInterfaces.MessageType.Error:
                    ResourceMessageBox.ShowErrorFormat(owner, result.Message, (object[])result.AdditionalText);
                    return false;
                
                case Common.Client.ApiInterfaces.MessageType.Warning:
                    ResourceMessageBox.ShowWarningFormat(owner, MessageBoxButtons.OK, result.Message, (object[])result.AdditionalText);
                    return false;
                
                case Common.Client.ApiInterfaces.MessageType.Success:
                    ResourceMessageBox.ShowInfoFormat(owner, result.Message, (object[])result.AdditionalText);
                    break;
                
                // An Information result with an empty message shows nothing but still returns
                // true. InfoType values not listed here also fall through to true.
                case Common.Client.ApiInterfaces.MessageType.Information:
                    if (!string.IsNullOrEmpty(result.Message))
                    {
                        ResourceMessageBox.ShowInfoFormat(owner, result.Message, (object[])result.AdditionalText);
                    }
                    break;
            }

            return true;
        }

        public static List<BarButtonItem> GetBarButtonItemsOfDocFiles(IDocument document, string name)
        {
            var barItemList = new List<BarButtonItem>();

            if (document != null)
            {
                ((ILoadable)document.Files).EnsureMode(GroupAttributes.Embeded);
                // Before enumerating, the Files collection is cast to ILoadable and asked to
                // ensure Embeded mode. The cast throws if Files does not implement it.
                foreach (IFile file in document.Files)
                {
                    // Every button shares the given Name. Tag carries the file ID so a click
                    // handler can locate the file, and the image is looked up by extension in
                    // "FileGroup".
                    barItemList.Add(new BarButtonItem
                    {
                        Name = name,
                        Caption = file.FullName,
                        ImageIndex = ImageManager.Instance["FileGroup", file.Extension],
                        Enabled = true,
                        Tag = file.ID,
                        Visibility = BarItemVisibility.Always,
                    });
                }
            }

            return barItemList;
        }

        public static List<BarButtonItem> GetBarButtonItemsOfDocSheafs(IDocument document, string name)
        {
            var barItemList = new List<BarButtonItem>();

            if (document == null)
            {
                return barItemList;
            }

            // Sheafs are refreshed only when the collection is empty. If it is still empty after
            // the refresh, an empty list is returned.
            if (document.Sheafs.Count <= 0)
            {
                document.RefreshSheafs();
                if (document.Sheafs.Count <= 0)
                {
                    return barItemList;
                }
            }

            foreach (IDocumentSheaf s in document.Sheafs)
            {
                // A sheaf links two documents, and the button targets whichever one is not this
                // document. For document ID 5 with child 5 and parent 9, the button shows document
                // 9.
                var d = (document.ID == s.ChildDocument.ID) ? s.ParentDocument : s.ChildDocument;
                barItemList.Add(new BarButtonItem
                                {
                                    Caption = d.Title, 
                                    Name = name, 
                                    Tag = d.ID,
                                });
            }

            return barItemList;
        }

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private static string GetDocTemplateDir()
        {
            // If the stored directory does not exist, the value is read again with an empty
            // default and the third argument true. The fallback result is returned without an
            // existence check.
            string dir = Options.GetValue("DocTemplateDir");
            if (!Directory.Exists(dir))
            {
                dir = Options.GetValue("DocTemplateDir", string.Empty, true);
            }

            return dir;
        }

        private static void SaveDocTemplateDir(string dir)
        {
            ConfigurationHelper.AppConfig.SetConfigurationString("Parameters", "DocTemplateDir", "Value", dir);
        }

        private static string GetAllExtensionsString(IEnumerable<string> extensions)
        {
            StringBuilder allExtensions = new StringBuilder();
            foreach (var extension in extensions)
            {
                allExtensions.Append(";*." + extension);
            }

            // Strips the leading ';'. With no extensions the result is empty, which makes
            // BuildFilter omit the combined entry.
            if (allExtensions.Length > 0)
            {
                allExtensions.Remove(0, 1);
            }

            return allExtensions.ToString();
        }
    }
}
