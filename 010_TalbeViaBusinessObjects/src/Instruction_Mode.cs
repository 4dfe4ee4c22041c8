using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Режимы загрузки поручения.
    /// </summary>
    public static class Instruction_Mode
    {
        /// <summary>
        /// Загрузка поручения с родительскими связками: по ним отчёт ищет перенаправленное поручение, которое продлевает.
        /// </summary>
        public const GroupAttributes REPORTS_PROLONGATION = GroupAttributes.AllParents;
    }
}
