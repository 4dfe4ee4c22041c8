namespace TalbeVia.CommonTypes
{
    /// <summary>
    /// Plain option bag with no validation; the two rights fields are passed through as given.
    /// </summary>
    public class ImportDocumentOptions
    {
    /// <summary>
    /// Выключение автомата-нумератора(номер документа вставляется в импортируемый)
    /// </summary>
    public bool ExchangeDisableDocN { get; set; }

    /// <summary>
    /// Обновлять авторегистрационный номер на основе нового DocN или оставлять старый документ неизменным
    /// </summary>
    public bool GRKUpdateField { get; set; }

      /// <summary>
      ///  Права, которые необходимо выставить импортируемым документам
      /// </summary>
      public int LDES_ImportRights { get; set; }
      /// <summary>
      /// ID оъекта (User|Role|OrgUnit), который будет держателем выставляемых прав
      /// </summary>
      public int LDES_RightCriteriaMemberID { get; set; }
    }
}
