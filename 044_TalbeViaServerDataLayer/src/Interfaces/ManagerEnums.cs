namespace TalbeVia.Server.DataLayer.Interfaces
{
   /// <summary>
   /// Chooses the form GetListData returns its result in.
   /// </summary>
   public enum ListResultType
   {
      Stream,
      DataSet,
      String
   }

   public enum ValueSource
   {
      //значение пришло через константы запроса от клиентского кода
      Client,
      //значение взято из репозитория (для constraints/attributes/attributeEntry)
      //используется при проверке вхождения в область видимости
      Repository,
      //значение прилетело от cvvm репозитория (attributeEntry) и используется
      //только для создания и модификации - поведение отличается от Repository
      ServerCode
   }
}
