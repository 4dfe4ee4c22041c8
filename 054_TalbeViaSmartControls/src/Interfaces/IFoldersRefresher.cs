using System;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.SmartControls.VocabularyControl;

namespace TalbeVia.SmartControls.Interfaces
{
    /// <summary>
    /// Watches all folders for new instructions and raises NewInstructionsInFolders.
    /// </summary>
    public interface IFoldersRefresher
    {
        /// <summary>
        /// Наблюдение за появлением новых поручений во всех папках
        /// </summary>
        void StartRefreshFolders();

        /// <summary>
        /// Прекращение "наблюдения": this.NewInstructionsInFolders будет больше не генерируется.
        /// </summary>
        void StopRefreshFolders();

        /// <summary>
        /// Сообщение "В некоторых папках появились новые поручения"
        /// </summary>
        event EventHandler<NewInstrEventArgs> NewInstructionsInFolders;
    }
}
