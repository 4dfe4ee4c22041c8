namespace TalbeVia.Web.BusinessLogic.Instructions
{
    /// <summary>
    /// Идентификаторы состояний поручения (InstructionStateID), см. WebEnumHelper.DetectMailState
    /// </summary>
    public enum InstructionStateTypeID
    {
        /// <summary> Проект </summary>
        Project = 1,
        /// <summary> Принятый проект </summary>
        ProjectAccepted = 11,
    }
}
