/*
 * Prepares working directories and writes card XML files, passing the text through an optional
 * patch processor before each write. The version-filtered Save first clears the target directory,
 * then writes one file per qualifying card, and Load returns the XML files such a directory holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TalbeVia.Designer.DataLayer;
using TalbeVia.Designer.Host;
using log4net;
using TalbeVia.FlexibleCardConverter.BusinessLogic.Interfaces;

namespace TalbeVia.FlexibleCardConverter.BusinessLogic
{
  public class CardXmlFileHelper
  {
    static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    ICardXmlPatchProcessor _cardXmlProcessor;

    public CardXmlFileHelper(ICardXmlPatchProcessor cardXmlProcessor)
    {
      _cardXmlProcessor = cardXmlProcessor;
    }

    /// <summary>
    /// Only top-level files are removed, and subdirectories are left in place. The read-only bit is
    /// cleared first because File.Delete refuses read-only files.
    /// </summary>
    public static void CreateOrClearDirectory(string path)
    {
      if (Directory.Exists(path))
      {
        var files = Directory.GetFiles(path).ToList();
        files.ForEach(file =>
        {
          File.SetAttributes(file, File.GetAttributes(file) & ~FileAttributes.ReadOnly);
          File.Delete(file);
        });
      }
      else
      {
        Directory.CreateDirectory(path);
      }
    }

    public void Save(string saveFilePath, byte[] text)
    {
      // The writer opens the file, creating or truncating it, before the XML is read and patched.
      // An exception during reading or patching therefore leaves an empty file behind.
      using (var writer = new StreamWriter(saveFilePath))
      {
        var xmlCode = XMLCodeManager.Read(text);
        if (_cardXmlProcessor != null)
          xmlCode = _cardXmlProcessor.ApplyPatches(xmlCode);

        writer.Write(xmlCode);
      }
    }

    //Сохраняем в директорию карточки с версией не выше заданной
    public void Save(string directoryPath, IEnumerable<CardEntry> cards, Version compareVersion)
    {
      // Clearing first keeps files from a previous run out of this selection.
      CreateOrClearDirectory(directoryPath);
      log.Info(string.Format("Версия установленного приложения {0}",compareVersion));
      foreach (var card in cards)
      {
        log.Info(string.Format("Версия карточки {0} = {1}",card.EntityName,card.ClientVersion));
        // Cards whose ClientVersion equals compareVersion are included, and each is written as
        // EntityName.xml in the directory.
        if (card.ClientVersion <= compareVersion)
        {
          log.Info(card.EntityName + " - в набор на перекомпиляцию");
          var saveFilePath = directoryPath + "\\" + card.EntityName + ".xml";
          Save(saveFilePath, card.XmlCode);

        }
      }
    }

    public string[] Load(string directoryPath)
    {
      if (!Directory.Exists(directoryPath))
      {
        throw new DirectoryNotFoundException();
      }
      return Directory.GetFiles(directoryPath, "*.xml");
    }
    
  }
}
