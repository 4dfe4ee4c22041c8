using System.Collections.Generic;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.Common.Client.Plugins.Processes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Configuration;
using TalbeVia.GuiBase;

namespace TalbeVia.BusinessObjects
{
    public sealed partial class DocumentFile
    {
        /// <summary>
        /// Файл открыт пользователем на редактирование и еще не закрыт.
        /// </summary>
        public bool OpenedForEditing { get; set; }

        /// <summary>
        /// Настройка пользователя: двойной клик открывает файл на редактирование, а не на просмотр.
        /// </summary>
        public static bool IsEditFileOnDoubleClick
        {
            get { return ConfigurationHelper.UserConfig.GetConfigurationBool(ConfigurationConstants.ParametersRoot, ConfigurationConstants.EditFileOnDoubleClick, false); }
        }

        /// <summary>
        /// Файл доступен только для чтения: у пользователя нет права на запись или его запрещает статус файла.
        /// </summary>
        public static bool CheckReadOnlyFileMode(IDocumentFile file)
        {
            FileVersion version = file.DefaultVersion as FileVersion;
            return version == null || version.GetWriteAccessState() != AccessState.Granted;
        }

        /// <summary>
        /// Открывает файлы на редактирование (editMode) или на просмотр. Файл, который нельзя изменять,
        /// как и файлы логически удаленного документа, открывается на просмотр. Ошибки открытия
        /// показываются через <paramref name="dispProblems"/>.
        /// </summary>
        public static void OpenSelectedFiles(IWin32Window owner, IList<IFileSource> files, IRuntimeDocument document,
            FileEditFinishedDelegate editFinished, DispProblems dispProblems, IProcessAdapterFactory processAdapterFactory, bool editMode)
        {
            log.DebugFormat("метод OpenSelectedFiles, вход, файлов {0}, редактирование {1}", files.Count, editMode);
            bool documentEditable = document == null || !document.IsLogicalDeleted;
            foreach (IFileSource file in files)
            {
                DocumentFile documentFile = file as DocumentFile ?? ((FileVersion)file).GetParentFile(GroupAttributes.Default);
                OperationResult result;
                try
                {
                    if (editMode && documentEditable && documentFile != null && !CheckReadOnlyFileMode(documentFile))
                    {
                        result = file.Edit(owner, editFinished, processAdapterFactory);
                        if (result.InfoType == MessageType.None)
                            documentFile.OpenedForEditing = true;
                    }
                    else
                    {
                        result = file.View(owner, processAdapterFactory);
                    }
                }
                catch (DocumentFileException ex)
                {
                    log.Error("метод OpenSelectedFiles, файл " + file.ModelKey, ex);
                    result = new OperationResult(MessageType.Error, ex.Message);
                }
                if (result.InfoType != MessageType.None && dispProblems != null)
                    dispProblems(result);
            }
            log.Debug("метод OpenSelectedFiles, выход");
        }
    }
}
