namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Имена сущностей репозитория, которые обработчики удаления выбирают по типу объекта
    /// (имя сущности - ToString() значения).
    /// </summary>
    public enum ObjectTypes
    {
        OBJECT,
        VOCABULARY,
        TASK,
        DOCUMENT,
        INSTRUCTION,
        DOCUMENTFILE,
        VERSION,
        FILEVERSIONNUMBER,
        ABSTRACTINSTRUCTIONFOLDER,
        INSTRUCTIONFOLDER,
        FILTER,
        FILTERPARAMETER,
        DOCOPERATION,
        DOCUMENTPROJECTFOLDER,
        DEPUTY,
        LDMAILVERSION
    }
}
