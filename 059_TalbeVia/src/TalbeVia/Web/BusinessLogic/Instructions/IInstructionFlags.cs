namespace TalbeVia.Web.BusinessLogic.Instructions
{
    /// <summary>
    /// Результат поручения.
    /// </summary>
    public interface IInstructionFlags
    {
        /// <summary>
        /// Поручение должно быть контрольным.
        /// </summary>
        bool ControlExecAuditor { get; }

        /// <summary>
        /// Поручение должно быть контрольным с отчетом.
        /// </summary>
        bool ControlReportReceiver { get; }

        /// <summary>
        /// Поручение по вх документу должно быть создано.
        /// </summary>
        bool Input { get; }

        /// <summary>
        /// Поручение по исх документу должно быть создано.
        /// </summary>
        bool Output { get; }

        /// <summary>
        /// Поручение по проекту должно быть создано.
        /// </summary>
        bool Project { get; }
    }
}
