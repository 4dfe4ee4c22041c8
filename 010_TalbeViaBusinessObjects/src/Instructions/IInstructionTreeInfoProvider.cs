using System.Data;

namespace TalbeVia.BusinessObjects.Instructions
{
    /// <summary>
    /// Access checks and filter settings used while building the instruction tree.
    /// </summary>
    public interface IInstructionTreeInfoProvider
    {
        /// <summary>
        /// проверить доступность поручения пользователю
        /// </summary>
        bool IsInstructionAvailableToUser(DataRow instructionData);

        /// <summary>
        /// проверить доступность поручения пользователю по доступности доступу к родителю/прадедушке
        /// </summary>
        bool IsInstructionAvailableToUserViaRelatedInstruction(DataRow instructionData, DataRow relatedInstructionData, TreeListDataSourceCreatorBase.SheafTypes sheafType);

        /// <summary>
        /// это поручения с фильтрацией для перенаправления
        /// </summary>
        bool ForwardFilterEnabled { get; }

        /// <summary>
        /// используется при построении с фильтрацией для перенаправления
        /// </summary>
        long DocumentId { get; }
    }
}
