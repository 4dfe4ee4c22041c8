namespace TalbeVia.BusinessObjects.Instructions
{
    /// <summary>
    /// Состояния сообщений (поручений) в дереве поручений (атрибут State).
    /// </summary>
    public enum InstructionMessageStates
    {
        /// <summary> На проверке: проект, еще не отправленный (State = 1, как в правилах листьев TreeListDataSourceCreator). </summary>
        Checking = 1
    }
}
