namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Состояния сообщения-проекта (атрибут State); коды проекта - как их различает WebEnumHelper.DetectMailState (059).
    /// </summary>
    public enum MailStates
    {
        /// <summary> Сообщение - проект (1). </summary>
        MailIsProject = 1,
        /// <summary> Проект соисполнителя на контроле исполнения (11). </summary>
        ExecutiveControlMail = 11,
    }
}
