/*
 * Represents one cached card assembly on disk, identified by a CardID and a version, and turns it
 * into a card object on demand. CreateCard loads the assembly from AssemblyPath the first time it
 * is needed and keeps it. It then scans the assembly's types for the first one whose direct base
 * type name ends with FlexibleCardBase. It instantiates that type, passing the document mode to
 * its constructor or falling back to a parameterless one. Read and instantiation failures are
 * logged and give null, while a type-loading failure is logged and rethrown. CardLoader reads and
 * advances ServerCheckTime to decide when the entry's version must be rechecked against the
 * server.
 */
using System;
using System.Reflection;

using log4net;

using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.VisualControls.Interfaces;
using System.Globalization;
using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.FlexibleCard.Loader
{
    internal class CardEntry
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Suffix matched against the full name of each type's direct base type only, e.g. a base
        /// named TalbeVia.X.FlexibleCardBase matches; a type deriving from it through an
        /// intermediate class does not.
        /// </summary>
        private const string CardType = "FlexibleCardBase";

        #region Fields
        /// <summary>
        /// Null until the first successful CreateCard; after that the loaded assembly is reused for
        /// every later card from this entry.
        /// </summary>
        private Assembly cardAssemblyRef = null;

        private string assemblyPathVal;
        private Version versionVal;
        private CardID cardIDVal;
        #endregion

        #region Properties
        public CardID ID
        { 
            get { return cardIDVal; }
        }

        public string AssemblyPath
        {
            get { return assemblyPathVal; }
        }

        // Предполагает, что обращение к этому свойству происходит строго
        // после вызова CardEntry.Load().
        public Assembly CardAssembly
        {
            get { return cardAssemblyRef; }
        }

        public Version Version
        {
            get { return versionVal; }
        }

        // Проверять ли эту карточку на сервере перед выдачей?
        public DateTime ServerCheckTime
        { get; set; }
        #endregion

        #region Constructors
        public CardEntry(string assemblyPath, Version version, CardID cardID)
        {
            assemblyPathVal = assemblyPath;
            versionVal = version;
            cardIDVal = cardID;
            // A check time 300 days in the past is already expired, so the first
            // CardLoader.CreateCard lookup of this entry compares its version with the server
            // before using it.
            ServerCheckTime = DateTime.UtcNow.AddDays(-300);
        }
        #endregion

        #region IFlexibleCard CreateCard()
        public IFlexibleCard CreateCard(DocumentMode documentMode)
        {
            // Загружаем сборку, если она еще не загружена.
            if (cardAssemblyRef == null)
            {
                AssemblyName assemName;
                try
                {
                    // Reads the assembly identity from the file and loads by that identity; any
                    // exception leaves cardAssemblyRef null, and the method returns null below.
                    assemName = AssemblyName.GetAssemblyName(AssemblyPath);
                    cardAssemblyRef = Assembly.Load(assemName);
                }
                catch (Exception ex)
                {
                    log.Error("CreateCard, не удалось прочитать сборку карточки", ex);
                }
                                
                if (cardAssemblyRef == null)
                    return null;
            }

            log.InfoFormat("CreateCard: AssemblyVersion {0}, in db {1}, {2}",
                CardAssembly.GetName().Version, Version, ID);

            string typeName = string.Empty;
            Type[] types;
            try
            {
                types = CardAssembly.GetTypes();// BadImageFormatException, if not CIL format
            }
            catch (ReflectionTypeLoadException t)
            {
                // Collects every loader exception's message into one logged exception, then
                // rethrows the original so the caller sees the type-load failure.
                var sb = new System.Text.StringBuilder();
                foreach (var l in t.LoaderExceptions)
                    sb.AppendLine(l.Message);                
                log.Error("Ошибка в получении типов из dll карточки", new Exception(sb.ToString()));
                throw;
            }
            // Takes the first matching type in the order GetTypes returns it; any later matching
            // types are ignored.
            foreach (Type type in types)
            {
                // Документарная карточка наследуется от CardBase.
                if (type.BaseType != null && type.BaseType.FullName.EndsWith(CardType))
                {
                    typeName = type.FullName;
                    break;
                }
            }
            if (typeName == string.Empty)
            {
                log.Error("Метод CreateCard, карточка в сборке не найдена");
                return null;
            }

            IFlexibleCard result;
            try
            {
                // Looks the type name up case-insensitively and calls the constructor taking a
                // DocumentMode; an object that does not implement IFlexibleCard becomes null
                // through the as-cast.
                result = CardAssembly.CreateInstance(typeName, true, BindingFlags.CreateInstance, null,
                    new object[] { documentMode }, CultureInfo.InvariantCulture, null) as IFlexibleCard;
            }
            catch (MissingMethodException mmEx) // В карточке нет конструктора с нужной сигнатурой. Используем конструктор по умолчанию и выводим предупреждение. После перекомпиляции будем штатно вызывать конструктор с параметрами.
            {
                log.Warn("Метод CreateCard: не найден подходящий конструктор, используем конструктор по умолчанию. Карточка нуждается в перекомпиляции",mmEx);
                try
                {
                    // Retries with the parameterless constructor; CardLoader sets CurrentOperation
                    // afterwards, so the mode still reaches the card.
                    result = CardAssembly.CreateInstance(typeName) as IFlexibleCard;
                }
                catch (Exception ex)
                {
                    log.Error("Метод CreateCard: ошибка при создании объекта гибкой карточки", ex); 
                    result = null;
                }
            }
            catch (Exception ex)
            {
                log.Error("CreateCard: ошибка при создании объекта гибкой карточки", ex);
                result = null;
            }

            return result;
        }
        #endregion
    }//CardEntry
}//TalbeVia.FlexibleCard.Loader
