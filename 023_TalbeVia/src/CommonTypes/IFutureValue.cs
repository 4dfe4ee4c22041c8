namespace TalbeVia.CommonTypes
{
    /// <summary>
    /// Значение, которое станет известно позже (например, идентификатор, присвоенный при выполнении запроса)
    /// </summary>
    public interface IFutureValue
    {
        bool HasValue { get; }

        object GetValue();
    }

    /// <summary>
    /// Типизированное отложенное значение
    /// </summary>
    public interface IFutureValue<T> : IFutureValue
    {
        T Get();
    }
}
