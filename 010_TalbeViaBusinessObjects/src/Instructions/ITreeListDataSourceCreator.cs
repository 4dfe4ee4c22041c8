using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.BusinessObjects.Instructions
{
    /// <summary>
    /// Builds the instruction tree view model from either an object list or an array.
    /// </summary>
    public interface ITreeListDataSourceCreator
    {
        /// <param name="instructionsList">объектный список поручений</param>
        /// <param name="info">исходные данные для построения инфо о поручениях</param>
        /// <param name="fullRebuild">false - построение с досозданием пропотенций, true - без досоздания потенций</param>
        InstructionsTreeListViewModel CreateFromObjectList(IObjectList instructionsList, IInstructionTreeInfoProvider info, bool fullRebuild);

        /// <param name="instructions">массив поручений</param>
        /// <param name="info">исходные данные для построения инфо о поручениях</param>
        /// <param name="fullRebuild">false - построение с досозданием пропотенций, true - без досоздания потенций</param>
        InstructionsTreeListViewModel CreateFromInstructions(IInstruction[] instructions, IInstructionTreeInfoProvider info, bool fullRebuild);
    }
}
