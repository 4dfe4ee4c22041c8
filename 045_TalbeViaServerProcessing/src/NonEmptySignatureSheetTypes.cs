namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Типы связок (INSTRUCTIONSHEAFTYPE) блока согласования с непустым листом подписей.
    /// </summary>
    public enum NonEmptySignatureSheetTypes
    {
        /// <summary> Код не задаёт значение этого типа связки: новое, отличное от известных (4, 8-14). </summary>
        ApprovingConfirm = 15,
    }
}
