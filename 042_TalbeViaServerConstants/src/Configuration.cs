/*
 * Gathers the server's setting key names, their defaults and the log4net logger names as
 * constants. It also reads three values through AppSettingsHelper when the type's static fields
 * are initialized: MaxReadRowCount, RootSearchDepth and ReadViaTempTable. Constant values are
 * copied into every assembly that uses them at compile time, so changing a key string means
 * rebuilding those assemblies. The static readonly fields are read once per process and keep that
 * value afterwards. GetTracedUsers reads its setting on each call and parses the TracedUsers list
 * into a collection of ids or null.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.Server.Constants
{
    public class Configuration
    {
        /// <summary>
        /// Logger named after the declaring type, which resolves to Configuration because the
        /// initializer runs inside this class.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// Session timing defaults are static readonly rather than const because TimeSpan values
        /// cannot be compile-time constants: one hour to accept, two hours of life, one minute
        /// between stamps.
        /// </summary>
        public static readonly TimeSpan DefaultAcceptSessionTime = TimeSpan.FromHours(1);
        public static readonly TimeSpan DefaultSessionLifeTime = TimeSpan.FromHours(2);
        public static readonly TimeSpan DefaultSessionsStampTime = TimeSpan.FromMinutes(1);

        public const String SessionLifeTime = "SessionLifeTime";
        /// <summary>
        /// The field name and its key string differ in word order; lookups go by the string
        /// StampSessionsPeriod.
        /// </summary>
        public const String PeriodStampSessions = "StampSessionsPeriod";
        public const String AcceptSessionTime = "AcceptSessionTime";

        /// <summary>
        /// <see cref="System.Boolean.TryParse"/>
        /// </summary>
        public const string EnableRecoverSessions = "EnableRecoverSessions";

        /// <summary>
        /// The key string is RequestLifeTime, not the field's spelling.
        /// </summary>
        public const String RequestTimeToLife = "RequestLifeTime";

        public const String DataProviderTypeParameter = "DataProviderType";

        public const String PortionSizeParameter = "PortionSize";

        public const int DefaultPortionSize = 100;

        public const String MaxRowCountParameter = "MaxRowCount";

        public const int DefaultMaxRowCount = 1000;

        /// <summary>
        /// Read once, with DefaultMaxRowCount (1000) passed as the default, so a later change to
        /// the MaxRowCount setting is not seen until the process restarts.
        /// </summary>
        public static readonly int MaxReadRowCount = AppSettingsHelper.GetAppSettingsInt(MaxRowCountParameter, DefaultMaxRowCount);

        public const String PortionMultiplierParameter = "PortionMultiplier";

        public const int DefaultPortionMultiplier = 4;

        public const String SqlTimeoutParameter = "SqlTimeout";

        public const String SqlReadTimeoutParameter = "SqlReadTimeout";

        public const String LongQueryThresholdParameter = "LongQueryThreshold";

        public const String UseParametrizedQueries = "UseParametrizedQueries";

        public const string MSSQLOptimizedIn = "MSSQLOptimizedIn";

        public const String SqlBuilderMode = "SqlBuilderMode";

        public const String FactoriesList = "FactoriesList";

        /// <summary>
        /// These logger names share the dotted prefix TalbeVia, so in log4net's hierarchy, settings
        /// placed on a TalbeVia logger apply to all four unless a child logger overrides them.
        /// </summary>
        public const string ServerRequestsLoggerName = "TalbeVia.ServerRequests";
        public const string SentDataLoggerName = "TalbeVia.SentData";
        public const string ReceivedDataLoggerName = "TalbeVia.ReceivedData";
        public const string SqlLoggerName = "TalbeVia.SQL";

        public const string DatabaseParameter = "Database";
        public const string ServerWindowsAuthenticationParameter = "ServerWindowsAuthentication";
        public const string ServerLoginParameter = "ServerLogin";
        public const string ServerPasswordParameter = "ServerPassword";
        /// <summary>
        /// Key for a document count limit; DefaultmaxNumberDocs holds 100, and the
        /// AlwaysDeleteOldSharedMail note below refers to this limit.
        /// </summary>
        public const string MaxNumberDocs = "MaxNumberDocs";
        public const int DefaultmaxNumberDocs = 100;

        public const string ExchangeLogFile = "ExchangeLogFile";
        public const string ExchangeFileLocation = "ExchangeFileLocation";
        public const string ReportLogPath = "ReportLogPath";
        public const string LicenceManagerServer = "LicenceManagerServer";
        public const string ContainerKey = "ContainerKey";

        public const String Password = "Password";

        public const string UpdateInstructionLinksInitialRollback = "UpdateInstructionLinksInitialRollback";
        public const string UpdateInstructionLinksOverlap = "UpdateInstructionLinksOverlap";
        public const string UpdateObjectChangeOverlap = "UpdateObjectChangeOverlap";
        public const string UpdateObjectChangePeriod = "UpdateObjectChangePeriod";
        /// <summary>
        /// The key string is UpdateObjectExcludedChildren, which does not match the field name.
        /// </summary>
        public const string UpdateChangedObjectsExcludedList = "UpdateObjectExcludedChildren";
        public const string ShrinkChangeLogPeriod = "ShrinkChangeLogPeriod";
        public const string UpdateInstructionLinksPeriod = "UpdateInstructionLinksPeriod";

        public const string MethodWatchTimeoutConfig = "MethodWatchTimeout";

        public const string SecurityTokenLifetime = "SecurityTokenLifetime";
        public const string DisableMailRules = "DisableMailRules";
        public const string MemoryStreamLimit = "MemoryStreamLimit";

        public const string ServiceNameParameter = "ServiceName";
        public const string DefaultServiceName = "DorvaDor";

        public const string WaitToRestart32 = "WaitToRestart32";

        public const string DisableRangeCheck = "DisableRangeCheck";
        public const string CheckRangeOnDeleteByDefault = "CheckRangeOnDeleteByDefault";
        public const string CheckRangeOnCreateByDefault = "CheckRangeOnCreateByDefault";

        //собственные мыльные расширения
        public const string ReceiversListEnabled = "ReceiversListEnabled";
        /// <summary>
        /// Unlike the keys around it, the field name marks this as a section name, written in lower
        /// camel case; the verbatim prefix changes nothing since the text has no escapes.
        /// </summary>
        public const string FilterReplacementSectionName = @"filterReplacement";

        public const string TrackingServiceDisposeTimeout = "TrackingServiceDisposeTimeout";

        public const string TraceStreams = "TraceStreams";
        public const string ObjectChangeFilterLength = "ObjectChangeFilterLength";
        public const string SkipObjectInInstruction = "SkipObjectInInstruction";
        public const string FilterReceiverFromShared = "FilterReceiverFromShared";

        public const string SearchRootFolderDepth = "SearchRootFolderDepth";

        /// <summary>
        /// Folder search depth, read once like MaxReadRowCount, with 200 passed as the default.
        /// </summary>
        public static readonly int RootSearchDepth = AppSettingsHelper.GetAppSettingsInt(SearchRootFolderDepth, 200);

        /// <summary>
        /// If true - delete common mail when its count reaches maxNumberDocs
        /// regardless it still has distributions
        /// </summary>
        public const string AlwaysDeleteOldSharedMail = "AlwaysDeleteOldSharedMail";

        /// <summary>
        /// Использовать или нет механизм временных таблиц для работы 
        /// фильтров методов
        /// </summary>
        public const string ReadViaTempTableKey = "ReadViaTempTable";

        /// <summary>
        /// Если true чтение списков будет выполняться с применением времнных таблиц
        /// </summary>
        public static readonly bool ReadViaTempTable = AppSettingsHelper.GetAppSettingsBool(ReadViaTempTableKey, true);

        /// <summary>
        /// максимальный размер пула подключений (если 0 - будет создано новое)
        /// </summary>
        public const String SqlConnectionPoolSize = "SqlConnectionPoolSize";

        public const String SqlConnectionPoolMinSize = "SqlConnectionPoolMinSize";

        // LongFilter и ShortFilter MaxCacheTime/CacheTime - абсолютный и скользящий таймаут кэширования структур
        public const String LongCacheTime = "LongCacheTime"; //время, в минутах, кэширования LongFilter (например ActualFormsTree), если он не был востребован
        public const String ShortCacheTime = "ShortCacheTime"; //время кэширования ShortFilter (например - RightFilter), если он не был востребован

        /// <summary>
        /// The key strings for the absolute cache times end in MaxTime, not AbsoluteTime as the
        /// field names do.
        /// </summary>
        public const String LongCacheAbsoluteTime = "LongCacheMaxTime"; //абсолютное время, в минутах, кэширования LongFilter (например ActualFormsTree), если он не был востребован
        public const String ShortCacheAbsoluteTime = "ShortCacheMaxTime"; //абсолютное время() кэширования ShortFilter (например - RightFilter), если он не был востребован

        public const String CachedListLifeTime = "CachedListLifeTime"; //Время жизни закэшированной структуры документов/почты, минут

        public const String ListCacheEnabled = "ListCacheEnabled";


        public const String FilterContentAttribute = "FilterContentAttribute";
        /// <summary>
        /// Reads the TracedUsers setting on every call, with null as the default, and hands it to
        /// the parser below; nothing here caches the result, unlike the readonly fields above.
        /// </summary>
        public static ICollection<long> GetTracedUsers()
        {
            return GetTracedUsers(AppSettingsHelper.GetAppSettingsString("TracedUsers", null));
        }

        /// <summary>
        /// Parses a comma-separated list of user ids. For "7,abc, 7,12", abc fails to parse and is
        /// dropped. The space before the second 7 is allowed by Int64.TryParse's default integer
        /// style, and the duplicate 7 collapses in the set. Two values remain, so a long array
        /// holding 7 and 12 comes back.
        /// </summary>
        internal static ICollection<long> GetTracedUsers(string users)
        {
            // Callers get null, not an empty collection, both when the setting is missing and when
            // no entry parses (for example "a,,b"), so they must check for null.
            if (string.IsNullOrEmpty(users))
            {
                return null;
            }
            var userStrings = users.Split(new[] {','});
            var tmp = new HashSet<long>();
            foreach (var userString in userStrings)
            {
                long user;
                if (Int64.TryParse(userString, out user))
                {
                    tmp.Add(user);
                }
            }
            if (tmp.Count == 0)
            {
                return null;
            }
            //решил заменить хеш - боремся за речку
            if (tmp.Count < 5)
            {
                // Fewer than five ids come back as a fixed-size array, where Contains scans
                // linearly and Add through ICollection throws NotSupportedException; five or more
                // come back as the HashSet itself.
                var result = new long[tmp.Count];
                tmp.CopyTo(result);
                return result;
            }
            return tmp;
        }
    }
}
