namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Типы связок (INSTRUCTIONSHEAFTYPE) блока согласования в закрытом состоянии.
    /// </summary>
    public enum ClosedStateSignatureSheetTypes
    {
        /// <summary> Код не задаёт значение этого типа связки: новое, отличное от известных (4, 8-15). </summary>
        ConfirmationClosed = 16,
    }
}
