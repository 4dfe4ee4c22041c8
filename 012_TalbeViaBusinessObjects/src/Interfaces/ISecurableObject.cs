namespace TalbeVia.BusinessObjects.Interfaces
{
    /// <summary>
    /// Описывает интерфейс объекта с возможностью проверки прав пользовательским интерфейсом
    /// </summary>
    public interface ISecurableObject
    {
        /// <summary>
        /// The check is made on the client by the action name.
        /// </summary>
        bool HasActionRightClient(string actionName);
    }
}
