namespace TalbeVia.CommonTypes
{
    /// <summary>
    /// Состояние операции над документом (значения как на сервере)
    /// </summary>
    public enum DocOperationState
    {
        Executing = 1,  //На выполнении
        Signed = 2,     //Выполнено
        Marked = 3,     //Отмечено об ознакомлении
        Denied = 4      //Отменено
    }
}
