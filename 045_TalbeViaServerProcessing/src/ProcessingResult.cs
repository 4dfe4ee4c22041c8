namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Результат процедуры базы данных (как DataManager.DeleteFileVersion: 0 - успешно).
    /// </summary>
    public enum ProcessingResult
    {
        Success = 0,
    }
}
