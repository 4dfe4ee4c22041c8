namespace TalbeVia.Server.DataLayer.Interfaces
{
   /// <summary>
   /// Chooses the form GetListData returns its result in.
   /// </summary>
   public enum ListResultType
   {
      Stream,
      DataSet,
      String,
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
      ServerCode,
      //значение задано кодом сервера при построении запроса (AttributeEntry по умолчанию)
      Calculated,
      //источник значения не указан
      Unknown,
      //доверенный реквизит из запроса, помеченный при построении запроса записи
      Internal,
      //доверенный реквизит, добавленный обработчиком запроса
      Trusted_RequestHandler,
      //значение, взятое из локальной базы данных
      LOCALDATABASE
   }
}
