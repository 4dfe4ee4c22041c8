/*
 * Builds flexible cards from XML files through a designer host, then either saves them to the
 * server or builds them to file. It also picks the newest active card version per entity up to a
 * client version. Each file goes through the same sequence: a new loader is made for the path,
 * CreateDesigner loads it into a fresh DesignerHost, the card is marked active and built, and
 * DestroyDesigner releases the host. The _loader and _host fields hold only the card in progress,
 * so an instance handles one card at a time and its build calls must not overlap.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using TalbeVia.Common.Interfaces.Repository.Extentions;
using TalbeVia.Common.Interfaces.Repository.Interfaces;
using TalbeVia.Designer.DataLayer;
using TalbeVia.Designer.Host;
using TalbeVia.Designer.Host.CardPackageHandler;
using log4net;
using System.Reflection;
using TalbeVia.FlexibleCardConverter.BusinessLogic.Interfaces;
using TalbeVia.SmartForms;
using System.IO;

namespace TalbeVia.FlexibleCardConverter.BusinessLogic
{
  public class CardManager : ICardManager
  {
    static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private DesignerHost _host;

    private LDDesignerLoader _loader;

    private ServiceContainer _hostingServiceContainer;

    public IList<CardEntry> ActiveCards { get; set; }

    /// <summary>
    /// Uses the highest ClientVersion among all active cards as the limit, so each entity's entry
    /// with its highest version is returned.
    /// </summary>
    public IList<CardEntry> GetMaxАctiveCards()
    {
      var maxCardVersion = ActiveCards.Select(item => item.ClientVersion).Max();
      return GetMaxActiveCards(maxCardVersion);
    }

    /// <summary>
    /// Получает последние активные карточки для клиента определенной версии
    /// </summary>
    public IList<CardEntry> GetMaxActiveCards(Version maxCardVersion)
    {
      var list = new List<CardEntry>();
      // For each entry, all entries of the same entity are collected and the highest version not
      // above the limit is taken. An entity with several entries is looked up once per entry, and
      // Distinct at the end drops the repeated picks of the same object. Example: A 1.0, A 2.0 and
      // B 1.5 with limit 1.8 give A 1.0 and B 1.5.
      foreach (var aCard in ActiveCards)
      {
        var cards = ActiveCards.Where(item => item.EntityName == aCard.EntityName);
        // When no entry of the entity is at or below the limit, Max over these reference-typed
        // versions yields null, no card matches, and the warning below is logged instead.
        var maxFindedVersion = cards.Where(
          card => card.ClientVersion <= maxCardVersion)
          .Max(x => x.ClientVersion);

        var foundCard = cards.Where(
          card => card.ClientVersion == maxFindedVersion)
          .FirstOrDefault();

        if (foundCard != null)
        {
          list.Add(foundCard);
        }
        else
        {
          log.WarnFormat("Для карточки {0} нет активной версии ниже {1}", aCard.EntityName, maxCardVersion);
        }
      }
      return list.Distinct().ToList();

    }

    public CardManager()
    {
      ActiveCards = new List<CardEntry>();
    }

    /// <summary>
    /// Takes the Card of each active package entry. A null manager raises ArgumentNullException.
    /// </summary>
    public CardManager(ICardPackageManager cardManager)
    {
      if (cardManager == null)
      {
        throw new ArgumentNullException();
      }

      ActiveCards = cardManager.ActiveCards.Select(card=>card.Card).ToList();
    }

    /// <summary>
    /// Builds each file in turn, and a failure does not stop the loop. Each card's error text is
    /// appended followed by a newline. When failedCardsDirectory is given, the source XML is also
    /// copied there under its own file name. Returns true only when no card reported an error.
    /// </summary>
    public bool BuildAndSaveToServer(string[] xmlCardsFilesPath,
                                     bool needSaveToServer, string failedCardsDirectory,
                                     out string errors)
    {
      errors = string.Empty;

      foreach (var xmlCardsFilePath in xmlCardsFilesPath)
      {
        string aError;
        var buildSucess = BuildAndSaveToServer(xmlCardsFilePath, needSaveToServer, out aError);
        if (!buildSucess)
        {
          errors += aError + Environment.NewLine;

          if (!string.IsNullOrEmpty(failedCardsDirectory))
          {
            var destinationFilePath = Path.Combine(failedCardsDirectory, Path.GetFileName(xmlCardsFilePath));

            File.Copy(xmlCardsFilePath, destinationFilePath);
          }
        }
      }

      return errors == string.Empty;
    }

    private bool BuildAndSaveToServer(string xmlCardPath, bool needSaveToServer, out string error)
    {
      var resultError = string.Empty;
      log.Info(string.Format("Загружаем карточку {0}", xmlCardPath));
      _loader = new LDDesignerLoader(xmlCardPath);

      log.Info("Создаем нового дизайнера");
      // A designer that cannot be created ends this card with the exception message and stack
      // trace as its error, before anything is built.
      try
      {
        CreateDesigner();
      }
      catch (Exception ex)
      {
        log.Error("Ошибка при создании дизайнера", ex);
        resultError = ex.Message + "\n" + ex.StackTrace;
        error = resultError;
        return false;
      }

      //ставим признак "Карточка активна"
      _loader.HasChanges = true;
      _loader._cardEntry.IsActive = true;

      string badCardProp;
      // Problems reported in badCardProp are collected, but the designer is still destroyed
      // afterwards.
      if (!_loader.BuildAndSaveToServer(needSaveToServer, out badCardProp))
      {
        resultError += badCardProp + Environment.NewLine;
      }

      log.Info("Удаляем дизайнера");
      try
      {
        DestroyDesigner();
      }
      catch (Exception ex)
      {
        log.Error("Ошибка при удалении дизайнера", ex);
        resultError = ex.Message + "\n" + ex.StackTrace;
        error = resultError;
        return false;
      }

      error = resultError;
      return error == string.Empty;
    }


    /// <summary>
    /// Follows the same sequence as the server variant but calls Build instead of saving. An
    /// exception from DestroyDesigner here is not caught and reaches the caller.
    /// </summary>
    private bool BuildToFile(string xmlCardPath, out string error)
    {
      var resultError = string.Empty;
      _loader = new LDDesignerLoader(xmlCardPath);

      try
      {
        CreateDesigner();
      }
      catch (Exception ex)
      {
        log.Error("Ошибка при создании дизайнера", ex);
        resultError = ex.Message + "\n" + ex.StackTrace;
        error = resultError;
        return false;
      }

      //ставим признак "Карточка активна"
      _loader.HasChanges = true;
      _loader._cardEntry.IsActive = true;

      string badCardProp;
      _loader.Build(out badCardProp);
      if (badCardProp != string.Empty)
      {
        resultError += badCardProp + Environment.NewLine;
      }

      DestroyDesigner();

      error = resultError;
      return resultError == string.Empty;
    }

    /// <summary>
    /// Unlike the server variant, error texts are concatenated with no separator, and failed files
    /// are not copied anywhere.
    /// </summary>
    public bool BuildToFile(string[] xmlCardsFilesPath, out string errors)
    {
      errors = string.Empty;

      foreach (var xmlCardsFilePath in xmlCardsFilesPath)
      {
        string aError;
        var buildSucess = BuildToFile(xmlCardsFilePath, out aError);
        if (!buildSucess)
        {
          errors += aError;
        }
      }

      return errors == string.Empty;

    }

    /// <summary>
    /// Dropping the loader and disposing the host leaves both fields null until CreateDesigner runs
    /// for the next card.
    /// </summary>
    private void DestroyDesigner()
    {
      _loader = null;
      _host.Dispose();
      _host = null;
    }

    /// <summary>
    /// Assigns a new ConverterFactory to the static MemberConverter.factory, which every instance
    /// shares. Then it gives each card its own service container and host, and passes the loader's
    /// CardXmlCode to RefreshCodeParts once the document is loaded.
    /// </summary>
    private void CreateDesigner()
    {
      MemberConverter.factory = new ConverterFactory();
      _hostingServiceContainer = new ServiceContainer();
      _host = new DesignerHost(_hostingServiceContainer);

      _host.LoadDocument(_loader);
      _loader.RefreshCodeParts(_loader.CardXmlCode); //перегенерация элементов для Helper
    }

  }
}
