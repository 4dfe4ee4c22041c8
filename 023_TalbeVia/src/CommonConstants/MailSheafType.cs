namespace TalbeVia.CommonConstants
{
    /// <summary>
    /// Тип связки поручений (идентификатор INSTRUCTIONSHEAFTYPE)
    /// </summary>
    public enum MailSheafType
    {
        /// <summary> Связка соисполнителя в цепочке исполнения </summary>
        Execute = 4,
        /// <summary> Связка сообщения соисполнителю </summary>
        MailSecondarySender = 9,
    }
}
