/*
 * Holds the client-side state of one saved filter of a fixed kind (user, default or search
 * folder), stores it in per-node user configuration and turns it into a repository query
 * constraint. GetSettings and SaveSettings map the same properties to configuration keys chosen by
 * that kind. Parameters travel as one string built by GetParametersString and parsed back by
 * GetParametersList. TranslateToConstraint returns null unless the filter is enabled, has a
 * positive ID and loads from FilterManager, and it switches Enabled off when loading fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using log4net;
using System.Reflection;
using static TalbeVia.BusinessObjects.FilterManager;

using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces;
using TalbeVia.Repository;
using TalbeVia.GuiBase;
using TalbeVia.BusinessObjects.Interfaces;


namespace TalbeVia.BusinessObjects
{
  /// <summary>
  /// Клиентская реализация интерфейса IFilterStructure.
  /// </summary>
  public class UserFilterStructure : IFilterStructure
  {
    #region Член IFilterStructure

    public bool Enabled
    {
      get
      {
        return _enabled;
      }
      set
      {
        _enabled = value;
      }
    }

    public decimal FilterID
    {
      get
      {
        return _filterID;
      }
      set
      {
        _filterID = value;
      }
    }

    public string FilterName
    {
      get
      {
        return _filterName;
      }
      set
      {
        _filterName = value;
      }
    }

    public bool IsParametrized
    {
      get
      {
        return _isParametrized;
      }
      set
      {
        _isParametrized = value;
      }
    }

    public List<FilterParameterStructure> FilterParameters
    {
      get
      {
        return _filterParameters;
      }
      set
      {
        _filterParameters = value;
      }
    }
    #endregion
    #region Конструктор
    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="type">Тип создаваемой структуры.</param>
 public UserFilterStructure(FilterTypes type)
    {
      // The kind set here selects the configuration keys; a new structure starts disabled with ID
      // 0, which TranslateToConstraint treats as no filter.
      _type = type;
      FilterID = 0;
      FilterName = string.Empty;
      FilterParameters = new List<FilterParameterStructure>();
      Enabled = false;
      IsParametrized = false;
    }
    #endregion
    #region Члены IFilterStructure
    /// <summary>
    /// Трансляция в репозиторевский запрос. Для пустых фильтров, отключенных фильтров и удаленных с сервера фильтров
    /// возвращает null.
    /// </summary>
    /// <param name="entity">Сущность, для которой создается ограничение запроса.</param>
    /// <returns>Ограничение запроса или null.</returns>
    public IConstraint TranslateToConstraint(IEntity entity)
    {
      // проверки входящих параметров
      if (!Enabled)
      {
        string name = _type == FilterTypes.UserFilter
                        ? "Пользовательский фильтр" :
                        _type == FilterTypes.DefaultFilter
                            ? "Фильтр по умолчанию"
                            : "Фильтр папки поиска";
        log.InfoFormat("TranslateToConstraint: {0} отключён! Возвращаем пустой констрейнт!", name);
        return null;
      }
      // A zero or negative ID, such as the 0 from the constructor or from the configuration
      // default, yields no constraint.
      if (FilterID <= 0)
      {
        log.WarnFormat("TranslateToConstraint: Не задан идентификатор для фильтра! Возвращаем пустой констрейнт!");
        return null;
      }

      // The filter is fetched and loaded on every call, so a filter that FilterManager no longer
      // returns, or that fails to load, is caught on the next call.
      Filter filter = FilterManager.GetFilter(FilterID);
      if (filter != null)
        filter.Load();
      if (filter == null || !filter.IsLoaded())
      {
        log.WarnFormat("TranslateToConstraint: Фильтр не инициализирован, либо был удалён! Возвращаем пустой констрейнт!");
        // With Enabled off, later calls return null at the first check without querying
        // FilterManager again, and a later SaveSettings stores the filter as not applied.
        Enabled = false;
        return null;
      }
      
      // и собственно трансляция в констрейнт
      FilterConstraint result = new FilterConstraint(entity.ModelKeys[0], FilterID, false);
      result.SetEntity(entity);
      
      if (IsParametrized)
      {
        foreach (FilterParameterStructure filterParam in FilterParameters)
          result.Parameters.Add(filterParam.ParameterName, filterParam.ParameterValue);
      }

      return result;
    }

    public void SaveSettings(string nodeName)
    {
      try
      {
        switch (_type)
        {
          case FilterTypes.UserFilter:
            ConfigurationHelper.UserConfig.SetConfigurationBool(nodeName, "IsAppliedUserFilter", Enabled);
            // Convert.ToInt32 rounds the decimal ID to the nearest integer, with halves going to
            // the even neighbour. It throws OverflowException outside the int range; the catch
            // logs it, and the keys written before stay in place.
            ConfigurationHelper.UserConfig.SetConfigurationInt(nodeName, "UserFilterID", Convert.ToInt32(FilterID));
            ConfigurationHelper.UserConfig.SetConfigurationString(nodeName, "UserFilterName", FilterName);
            ConfigurationHelper.UserConfig.SetConfigurationBool(nodeName, "IsUserFilterParametrized", IsParametrized);
            ConfigurationHelper.UserConfig.SetConfigurationString(nodeName, "UserFilterParameters", GetParametersString(FilterParameters));
            break;
          case FilterTypes.DefaultFilter:
            ConfigurationHelper.UserConfig.SetConfigurationBool(nodeName, "IsAppliedFilterByDefault", Enabled);
            ConfigurationHelper.UserConfig.SetConfigurationInt(nodeName, "FilterByDefaultID", Convert.ToInt32(FilterID));
            ConfigurationHelper.UserConfig.SetConfigurationString(nodeName, "FilterByDefaultName", FilterName);
            ConfigurationHelper.UserConfig.SetConfigurationBool(nodeName, "IsFilterByDefaultParametrized", IsParametrized);
            ConfigurationHelper.UserConfig.SetConfigurationString(nodeName, "FilterByDefaultParameters", GetParametersString(FilterParameters));
            break;
          // The search folder kind writes the same ID, name and parameter keys as the default
          // kind, so on one node the two share those values; only the applied flag has its own
          // key.
          case FilterTypes.SearchFolderFilter:
            ConfigurationHelper.UserConfig.SetConfigurationBool(nodeName, "IsAppliedSearchFolderFilter", Enabled);
            ConfigurationHelper.UserConfig.SetConfigurationInt(nodeName, "FilterByDefaultID", Convert.ToInt32(FilterID));
            ConfigurationHelper.UserConfig.SetConfigurationString(nodeName, "FilterByDefaultName", FilterName);
            ConfigurationHelper.UserConfig.SetConfigurationBool(nodeName, "IsFilterByDefaultParametrized", IsParametrized);
            ConfigurationHelper.UserConfig.SetConfigurationString(nodeName, "FilterByDefaultParameters", GetParametersString(FilterParameters));
            break;
        }
      }
      catch (Exception ex)
      {
        log.Error("Ошибка при сохранении настроек фильтра: ", ex);
      }
    }

    public void GetSettings(string nodeName, bool needToApplyDateFilterByDefault)
    {
      try
      {
        switch (_type)
        {
          case FilterTypes.UserFilter:
            // Missing keys fall back to the defaults given here, so a node with no saved settings
            // yields ID 0 and no constraint. An exception stops reading at that key, and
            // properties assigned before it keep their new values.
            Enabled = ConfigurationHelper.UserConfig.GetConfigurationBool(nodeName, "IsAppliedUserFilter", false);
            FilterID = ConfigurationHelper.UserConfig.GetConfigurationInt(nodeName, "UserFilterID", 0);
            FilterName = ConfigurationHelper.UserConfig.GetConfigurationString(nodeName, "UserFilterName", string.Empty);
            IsParametrized = ConfigurationHelper.UserConfig.GetConfigurationBool(nodeName, "IsUserFilterParametrized", false);
            FilterParameters = GetParametersList(ConfigurationHelper.UserConfig.GetConfigurationString(nodeName, "UserFilterParameters", string.Empty));
            break;
          case FilterTypes.DefaultFilter:
            Enabled = ConfigurationHelper.UserConfig.GetConfigurationBool(nodeName, "IsAppliedFilterByDefault", false);
            FilterID = ConfigurationHelper.UserConfig.GetConfigurationInt(nodeName, "FilterByDefaultID", 0);
            FilterName = ConfigurationHelper.UserConfig.GetConfigurationString(nodeName, "FilterByDefaultName", string.Empty);
            IsParametrized = ConfigurationHelper.UserConfig.GetConfigurationBool(nodeName, "IsFilterByDefaultParametrized", false);
            FilterParameters = GetParametersList(ConfigurationHelper.UserConfig.GetConfigurationString(nodeName, "FilterByDefaultParameters", string.Empty));
            break;
          case FilterTypes.SearchFolderFilter:
            // Unlike the other kinds, a search folder filter defaults to enabled, but with the
            // default ID 0 TranslateToConstraint still returns null.
            Enabled = ConfigurationHelper.UserConfig.GetConfigurationBool(nodeName, "IsAppliedSearchFolderFilter", true);
            FilterID = ConfigurationHelper.UserConfig.GetConfigurationInt(nodeName, "FilterByDefaultID", 0);
            FilterName = ConfigurationHelper.UserConfig.GetConfigurationString(nodeName, "FilterByDefaultName", string.Empty);
            IsParametrized = ConfigurationHelper.UserConfig.GetConfigurationBool(nodeName, "IsFilterByDefaultParametrized", false);
            FilterParameters = GetParametersList(ConfigurationHelper.UserConfig.GetConfigurationString(nodeName, "FilterByDefaultParameters", string.Empty));
            break;
        }
      }
      catch (Exception ex)
      {
        log.Error("Ошибка при чтении настроек фильтра: ", ex);
      }
    }
    #endregion
    #region Частные методы
    /// <summary>
    /// Метод для сериализации параметров фильтра в строку.
    /// </summary>
    /// <param name="parametersList">Параметры фильтра.</param>
    /// <returns>Сериализованные параметры фильтра в формате:
    /// &lt;name1&gt;|&lt;value1&gt;[;&lt;name2&gt;|&lt;value2&gt;].</returns>
    internal static string GetParametersString(List<FilterParameterStructure> parametersList)
    {
      // Pairs are written as name|value joined by ';' with no escaping, so the pairs (a, 1) and
      // (b, 2) become "a|1;b|2". A null list throws, which SaveSettings catches.
      if (parametersList.Count == 0)
        return string.Empty;
      string result = string.Empty;
      for (int i = 0; i < parametersList.Count; ++i)
      {
        if (!string.IsNullOrEmpty(result))
          result += ';';
        result += string.Format("{0}|{1}", parametersList[i].ParameterName, parametersList[i].ParameterValue);
      }
      return result;
    }
    /// <summary>
    /// Метод для разбора строки параметров фильтра в список.
    /// </summary>
    /// <param name="parametersString">Сериализованные параметры фильтра в формате:
    /// &lt;name1&gt;|&lt;value1&gt;[;&lt;name2&gt;|&lt;value2&gt;].</param>
    /// <returns>Параметры фильтра.</returns>
    internal static List<FilterParameterStructure> GetParametersList(string parametersString)
    {
      var result = new List<FilterParameterStructure>();
      try
      {
        if (!string.IsNullOrEmpty(parametersString))
        {
          // Parsing collects every '|' position and walks them from last to first. Each '|' ends a
          // name that starts after the nearest preceding ';' or at the start, and its value runs
          // up to the ';' before the previously parsed name.
          var parametersSequence = new List<int>();
          for (int i = parametersString.IndexOf('|');
               i != -1;
               i = parametersString.IndexOf('|', i + 1))
          {
            parametersSequence.Add(i);
            if (i >= parametersString.Length - 1)
            {
              break;
            }
          }
          parametersSequence.Reverse();

          // indexGlobal marks where the current value ends: at first the string length, then the
          // position of the ';' before the name just parsed.
          int indexGlobal = parametersString.Length;
          for (int i = 0; i < parametersSequence.Count; ++i)
          {
            int valueIndex = parametersSequence[i];
            int nameIndex = valueIndex;
            while (nameIndex > 0)
            {
              if (parametersString[nameIndex - 1] == ';')
              {
                break;
              }
              --nameIndex;
            }
            // For "a|1;b|2", positions 5 and 1 are taken in that order. The first gives name "b"
            // from index 4 and value "2", and indexGlobal becomes 3; the second gives "a" and "1".
            // The list comes back as b|2 then a|1, the reverse of the stored order.
            string paramValue = parametersString.Substring(valueIndex + 1, indexGlobal - valueIndex - 1);
            string paramName = parametersString.Substring(nameIndex, valueIndex - nameIndex);
            // Because a value ends at indexGlobal and not at the next ';', a value may contain
            // ';', and "a|x;y" parses to a and "x;y". An extra '|' in a value makes a later
            // substring length negative; that exception is logged and the pairs parsed so far are
            // returned.
            indexGlobal = nameIndex - 1;
            result.Add(new FilterParameterStructure(paramName, paramValue));
          }
        }
      }
      catch (Exception ex)
      {
        log.Error("Ошибка при чтении параметров фильтра: ", ex);
      }
      return result;
    }
    #endregion
    #region Закрытые данные
    /// <summary>
    /// Being readonly, the kind cannot change after construction, so an instance always reads and
    /// writes one set of configuration keys.
    /// </summary>
    private readonly FilterTypes _type;
    private bool _enabled;
    private decimal _filterID;
    private string _filterName;
    private bool _isParametrized;
    private List<FilterParameterStructure> _filterParameters;
    private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
    #endregion
  }
}
