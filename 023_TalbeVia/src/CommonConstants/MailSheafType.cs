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
        // Код не задаёт значений этим типам связки: новые, отличные от известных (4, 8, 9, SheafType.Instruction 10).
        Sheaf = 11,
        NorthernSheaf = 12,
        Ссылка = 13,
        СсылкаNew = 14,
    }
}
