namespace TalbeVia.WebServices.Server.Classes
{
    /// <summary>
    /// Идентификаторы видов поручений (InstructionTypeID)
    /// </summary>
    public enum InstructionTypeID
    {
        /// <summary> Отчет об исполнении </summary>
        Report = 132,
    }
}
