using System.Collections.Generic;
using System.Data;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;

// Interface for dlg to communicate with message box
// Interface is handled by actual application and can be replaced on any appropriate variant application
// There is default variant in Talbevia.bin. It communicates with previously worked variant.
namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Windows forms dialogs are handled by actual application via ICustomDialog interface
    /// This interface contains methods used by different windows forms 
    /// </summary>
    public interface ICustomDialog
    {
        /// <summary>
        /// window used as a owner for different dialogs
        /// </summary>
        IWindowInfo OwnerInfo { get; }

        /// <summary>
        /// Dialog for file versions in a document operation; the operation type is passed both as a
        /// name and as a display name.
        /// </summary>
        CustomDialogTypes.DocOperDialogResult ShowDialog(CustomDialogTypes.DialogType dialogType, List<FileVersion> fileVersions, string docOperTypeName, string docOperTypeDisplayName);

        /// <summary>
        /// show dialog to allow user to select wich actions on selected users should be taken
        /// </summary>
        CustomDialogTypes.FileAccessDialogResult ShowDialog(CustomDialogTypes.DialogType dialogType, DataTable receiversWithoutRights);

        /// <summary>
        /// Метод для получения списка получателей с некорректными правами
        /// </summary>
        /// <param name="dialogType">тип диалога для вывода</param>
        /// <param name="receivers">входной список получателей</param>
        /// <param name="deniedReceivers">результирующий список неверных кортежей, где key - компаундный ключ в следующем порядке: objectID, objectTypeID, accessSourceID, ResultingSourceID</param>
        void ShowDialog(CustomDialogTypes.DialogType dialogType, List<IRecieverInfo> receivers,
                        IDictionary<CompoundKey, string> deniedReceivers);

        /// <summary>
        /// Returns the WinForms result, so callers usually branch on OK or Cancel after showing
        /// receivers that have access problems.
        /// </summary>
        System.Windows.Forms.DialogResult ShowDialog(CustomDialogTypes.DialogType dialogType, IEnumerable<SubjectInfo> receiversInfo);

        /// <summary>
        /// Like the DataTable overload, but takes caller-supplied text for the prompt.
        /// </summary>
        System.Windows.Forms.DialogResult ShowReceiverAccessDialog(CustomDialogTypes.DialogType dialogType,
                                                                   DataTable receiversWithoutRights, string text);
    }
}
