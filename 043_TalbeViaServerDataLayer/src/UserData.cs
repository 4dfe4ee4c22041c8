/*
 * UserData holds the identity of an authenticated client and expands %Name% macros in query text,
 * either as literal text or as bound parameters. The public constructor merges the user id with
 * role, department and version id lists, renders each merged list as "(a,b,c)", and registers
 * every value under a %Name% key in three case-insensitive dictionaries. One maps the key to
 * itself so MacroReplacer can find it, one maps it to its value, and one holds fallback text for
 * collection values. Two static instances stand for the server account, and they ignore later
 * ClientVersion changes. Setting ClientVersion on a normal user re-derives DataTypesOptions and
 * IsLegacyGuidKeys, and Clone copies the dictionaries so a clone's macro values can change on
 * their own.
 */
namespace TalbeVia.Server.DataLayer
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using TalbeVia.Server;
    using TalbeVia.Server.DataLayer.Interfaces;
    using log4net;
    using TalbeVia.Repository;
    using TalbeVia.CommonTypes.Utils;

    /// <summary>
    /// Информация о клиенте, полученная при аутентификации
    /// </summary>
    public sealed class UserData : IUserData, IMacroProviderEx, TalbeVia.Server.DataLayer.Interfaces.IMacroProvider, TalbeVia.CommonTypes.Utils.ICachedItem
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Built by the private constructor: IsSystem is true, ClientVersion is null and every
        /// session macro resolves to zero, except AccessLevel, which resolves to 1000.
        /// </summary>
        public static readonly IUserData ServerAccount = new UserData();
        /// <summary>
        /// Same as ServerAccount, but the version is written straight to the field, because the
        /// ClientVersion setter returns early for system accounts.
        /// </summary>
        public static readonly IUserData ServerAccountWithVersion = new UserData(CommonUtils.GetAssemblyVersion(typeof(UserData).Assembly));

        /// <summary>
        /// ИД сессии 
        /// Должен быть установлен клиентом перед вызовом следующей (после Login) процедуры
        /// </summary>
        private long currentSessionID;
        /// <summary>
        /// A normal user starts at -1 until the client sets this after login, and the server
        /// accounts keep 0. It is not registered as a macro.
        /// </summary>
        public long SessionID
        {
            get { return currentSessionID; }
            set { currentSessionID = value; }
        }

        /// <summary>
        /// Версия клиента. Должен быть установлен клиентом перед вызовом следующей (после Login) процедуры
        /// </summary>
        private Version _clientVersion;
        public Version ClientVersion
        {
            get { return _clientVersion; }
            // System accounts ignore the new value, so they keep PreferNativeTypes. For anyone
            // else OnChangeVersion re-derives the key and type options from the new version.
            set
            {
                if (IsSystem) return;
                _clientVersion = value;
                OnChangeVersion();
            }
        }

        #region IUserData Members
        
        /// <summary>
        /// ИД пользователя
        /// </summary>
        readonly long _id;
        public long ID
        {
            get { return _id; }
        }

        /// <summary>
        /// Login
        /// </summary>
        readonly string _login;

        public string Login
        {
            get { return _login; }
        }

        /// <summary>
        /// Уровень доступа пользователя
        /// </summary>
        readonly long _accessLevel;
        public long AccessLevel
        {
            get { return _accessLevel; }
        }

        /// <summary>
        /// Подразделение пользователя
        /// </summary>
        readonly long _department;
        public long Department
        {
            get { return _department; }
        }

        /// <summary>
        /// Список членства в ролях пользователя
        /// </summary>
        string _userIdWithRoles;
        /// <summary>
        /// Read-only list from Merge with the user id first; the private constructor leaves it
        /// null.
        /// </summary>
        IList<long> _UserIDWithRolesArray;
        readonly long[] _roles;

        /// <summary>
        /// ИД подразделений и должностей, в которых пользователь ответственный
        /// </summary>
        readonly string _departmentWithResponsible;
        IList<long> _DepartmentWithResponsibleArray;

        readonly string _userIdWithVersion;
        /// <summary>
        /// Merged user id and version ids; the same list drives the UserIdWithVersion macro.
        /// </summary>
        IList<long> _UserIDWithVersionArray;

        readonly long _rootUserID;
        /// <summary>
        /// Совпадает с UserID. исключение - этот внутренний пользователь
        /// </summary>
        public long RootUserID
        {
            get { return _rootUserID; }
        }

        /// <summary>
        /// Friendly строка для просмотра записей с одной из ПС пользователя. Содержит , по краям
        /// </summary>
        readonly string _viewerEntry;
        public string ViewerEntry
        {
            get
            {
                return _viewerEntry;
            }
        }

        /// <summary>
        /// Совпадает с UserID. иключение - ответственный
        /// </summary>
        long _physicalUserID;
        /// <summary>
        /// Setting this also rewrites the %PhysicalUserID% and %Session.PhysicalUserID% macro
        /// values, so queries expanded afterwards see the new id. Keys that are missing are left
        /// alone and never added.
        /// </summary>
        public long PhysiсalUserID
        {
            get { return _physicalUserID; }
            set
            {
                _physicalUserID = value;
                {
                    string key = string.Intern("%PhysicalUserID%");
                    // The stored value is converted, since the server account keeps boxed int
                    // values while the other constructor stores longs.
                    if (substitutionValues.ContainsKey(key) && Convert.ToInt64(substitutionValues[key]) != value)
                    {
                        // Only a changed value is written, and it is stored as the long that was
                        // passed in.
                        substitutionValues[key] = value;
                    }
                }
                {
                    string key = string.Intern("%Session.PhysicalUserID%");
                    if (substitutionValues.ContainsKey(key) && Convert.ToInt64(substitutionValues[key]) != value)
                    {
                        substitutionValues[key] = value;
                    }
                }
            }
        }

        public string UserIDWithVersion
        {
            get { return _userIdWithVersion; }
        }

        public IList<long> UserIDWithVersionArray
        {
            get { return _UserIDWithVersionArray; }
        }

        public string DepartmentWithResponsible
        {
            get { return _departmentWithResponsible; }
        }

        public IList<long> DepartmentWithResponsibleArray
        {
            get { return _DepartmentWithResponsibleArray; }
        }

        public string UserIDWithRoles
        {
            get { return _userIdWithRoles; }
        }

        public IList<long> UserIDWithRolesArray
        {
            get { return _UserIDWithRolesArray; }
        }

        /// <summary>
        /// Id ролей
        /// </summary>
        public long[] Roles
        {
            get { return _roles; }
        }

        public long LicTypeID
        {
            get { return _licTypeID; }
        }

        readonly long _licTypeID;
        public bool LoginEnabled { get; set; }

        public IList<long> UserAsReceiverArray
        {
            get { return _UserAsReceiverArray; }
        }

        public string UserAsReceiver
        {
            get { return _userAsReceiver; }
        }
        #endregion
        #region IQueryParameterSubstitutor Members

        /// <summary>
        /// Maps each %Key% to itself; MacroReplacer uses it as the set of known tokens, and IsMacro
        /// checks against it.
        /// </summary>
        private Dictionary<string, string> substitutions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Maps each %Key% to its value: a boxed number, a string, a read-only id list or null. The
        /// kind of value decides how the macro is expanded.
        /// </summary>
        private Dictionary<string, object> substitutionValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Text used when a collection value has to be written inline, such as "(5,7,9)".
        /// </summary>
        private Dictionary<string, string> fallbackTexts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Registers each key twice, plain and with the "Session." prefix. Every value here is a
        /// scalar, so no fallback texts are stored, and the list-type macros expand to "0".
        /// </summary>
        private UserData()
        {
            AddSessionSubstitution("UserID", 0, null);
            AddSessionSubstitution("PhysicalUserID", 0);
            AddSessionSubstitution("AccessLevel", 1000);
            AddSessionSubstitution("DepartmentID", 0); // 0 - not null
            AddSessionSubstitution("UserIdWithRoles", 0);
            AddSessionSubstitution("DepartmentWithResponsible", 0);
            AddSessionSubstitution("UserIdWithVersion", 0);
            _viewerEntry = ",";

            _isSystem = true;
            IsLegacyGuidKeys = false;
            // OnChangeVersion is not called here, so the server accounts prefer native types even
            // with no client version.
            DataTypesOptions = DataTypesOptions.PreferNativeTypes;
        }

        private UserData(Version version)
            : this()
        {
            _clientVersion = version;
        }

        /// <summary>
        /// The ICachedItem members below only forward to this local cache item.
        /// </summary>
        readonly TalbeVia.CommonTypes.Utils.ICachedItem _cachedItem = new LocalCacheItem();
        bool TalbeVia.CommonTypes.Utils.ICachedItem.IsValid
        {
            get { return _cachedItem.IsValid; }
        }

        void TalbeVia.CommonTypes.Utils.ICachedItem.RequestReload()
        {
            _cachedItem.RequestReload();
        }
        /// <summary>
        /// The roles, responsible-department and version arrays must not be null, because Merge
        /// enumerates each of them.
        /// </summary>
        public UserData(long userID, string userLogin, long userAccessLevel, long userDep, 
            long userLicTypeID, long[] userRoles, long[] depWithResponsible, long[] userVersion, 
            long rootUserID, long? physicalUserID)
        {
            _isSystem = false;
            // Called while ClientVersion is still null, so a new user starts as
            // BackwardsCompatible with IsLegacyGuidKeys false until the client sets its version.
            OnChangeVersion();

            // обязательные поля
            _id = userID;
            _login = userLogin;
            _accessLevel = userAccessLevel;
            _roles = userRoles;
            _department = userDep;
            _licTypeID = userLicTypeID;
            // для изменения исполнителя через регистрационный журнал
            _physicalUserID = physicalUserID.HasValue ? physicalUserID.Value : _id;

            currentSessionID = -1; // будет определен после логина

            // значения для замен
            AddSessionSubstitution("UserID", _id);
            AddSessionSubstitution("PhysicalUserID", _physicalUserID);
            AddSessionSubstitution("AccessLevel", _accessLevel);
            AddSessionSubstitution("DepartmentID", _department);

            // для RoutesController
            _UserIDWithRolesArray = Merge(userID, userRoles);
            _userIdWithRoles = BuildList(_UserIDWithRolesArray);
            // Registered as a collection, so the text form goes to fallbackTexts. The ...String
            // variant below stores the same text as a string, which GetMacroReplacement emits as
            // raw SQL.
            AddSubstitution("UserIdWithRoles", _UserIDWithRolesArray, _userIdWithRoles);
            AddSubstitution("UserIdWithRolesString", _userIdWithRoles, _userIdWithRoles); // для plsql

            // для ViewFunctions
            _DepartmentWithResponsibleArray = Merge(userID, depWithResponsible);
            _departmentWithResponsible = BuildList(_DepartmentWithResponsibleArray);
            AddSubstitution("DepartmentWithResponsible", _DepartmentWithResponsibleArray, _departmentWithResponsible);
            AddSubstitution("DepartmentWithResponsibleString", _departmentWithResponsible, _departmentWithResponsible); // для plsql

            // для RoutesController
            _UserIDWithVersionArray = Merge(userID, userVersion);
            _userIdWithVersion = BuildList(_UserIDWithVersionArray);
            AddSubstitution("UserIdWithVersion", _UserIDWithVersionArray, _userIdWithVersion);
            AddSubstitution("UserIdWithVersionString", _userIdWithVersion, _userIdWithVersion); // для plsql

            // для lDocsCheckUserOnReceivers
            _UserAsReceiverArray = Merge(userID, userRoles, depWithResponsible, userVersion);
            _userAsReceiver = BuildList(UserAsReceiverArray);
            AddSubstitution("UserAsReceiver", UserAsReceiverArray, UserAsReceiver);

            _rootUserID = rootUserID;
            // Registered only without the Session. prefix, as a scalar long.
            AddSubstitution("RootUserID", rootUserID, null);
            // Commas on both sides let a whole id be matched inside a comma-separated list, e.g.
            // ",42,".
            _viewerEntry = string.Format(",{0},", rootUserID);
        }

        /// <summary>
        /// Writes a comma before every id except the first, by checking whether anything follows
        /// the "(". An empty list gives "()", but Merge always includes the id.
        /// </summary>
        private static string BuildList(IList<long> values)
        {
            StringBuilder res = new StringBuilder();
            res.Append('(');
            foreach (long id in values)
            {
                if (res.Length > 1) res.Append(',');
                res.Append(id);
            }
            res.Append(')');
            return res.ToString();
        }

        /// <summary>
        /// The HashSet drops repeats while the List keeps the order in which ids first appear. The
        /// result is wrapped read-only, so callers cannot change the arrays exposed by the
        /// properties.
        /// </summary>
        private static IList<long> Merge(long id, params long[][] ids)
        {
            var seen = new HashSet<long>();
            var res = new List<long>();
            res.Add(id);
            seen.Add(id);
            foreach (long[] values in ids)
            {
                foreach (long value in values)
                {
                    if (seen.Add(value)) res.Add(value);
                }
            }
            return res.AsReadOnly();
        }

        /// <summary>
        /// Non-strings come back unchanged. A string that is a known key, compared
        /// case-insensitively and including the % signs, gives its stored value; any other string
        /// is returned as it is.
        /// </summary>
        public object SubstituteParameterValue(object originValue)
        {
            string key = originValue as string;
            if (null == key) return originValue;
            if (substitutionValues.ContainsKey(key))
            {
                return substitutionValues[key];
            }
            return key;
        }

        /// <summary>
        /// Text-only expansion: collections become their fallback text and null values become null
        /// text. When MacroReplacer reports no replacement, the original query string is returned.
        /// </summary>
        public string SubstituteAll(string query)
        {
            var work = new MacroReplacer(query, substitutions, SimpleReplace);
            if (!work.Replace()) return query;
            return work.Result.ToString();
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// MemberwiseClone shares the role array and the read-only lists, but the three
        /// dictionaries are copied. Because of that, changing the physical user on a clone leaves
        /// the original's macro values untouched.
        /// </summary>
        public IUserData Clone()
        {
            var res = (UserData)MemberwiseClone();
            res.substitutions = new Dictionary<string, string>(this.substitutions, StringComparer.OrdinalIgnoreCase);
            res.substitutionValues = new Dictionary<string, object>(this.substitutionValues, StringComparer.OrdinalIgnoreCase);
            res.fallbackTexts = new Dictionary<string, string>(this.fallbackTexts, StringComparer.OrdinalIgnoreCase);
            return res;
        }

        #endregion
        readonly bool _isSystem;
        public bool IsSystem
        {
            get { return _isSystem; }
        }

        /// <summary>
        /// -1 until a value is assigned.
        /// </summary>
        public int MaxRowsInDocList
        {
            get
            {
                return _maxRowsInDocList;
            }
            set
            {
                _maxRowsInDocList = value;
            }
        }

        public int MaxRowsInMailList
        {
            get
            {
                return _maxRowsInMailList;
            }
            set
            {
                _maxRowsInMailList = value;
            }
        }

        /// <summary>
        /// Могут быть ссылки по очень старому legacy guid.
        /// </summary>
        public bool IsLegacyGuidKeys
        {
            get; private set;
        }

        public DataTypesOptions DataTypesOptions
        {
            get
            {
                return _dataTypesOptions;
            }
            private set
            {
                _dataTypesOptions = value;
            }
        }

        /// <summary>
        /// The test string must be the whole key with its % signs, e.g. "%UserID%"; case is
        /// ignored.
        /// </summary>
        public bool IsMacro(string testString)
        {
            if (null == testString) return false;
            return substitutions.ContainsKey(testString);
        }

        string IMacroProviderEx.ReplaceAll(string target, DataTypes targetType, IParameterAllocator allocator, IValueWrapper wrapper)
        {
            MacroReplacer work;
            if (null == target) return target;
            // Without both an allocator and a wrapper, every macro is expanded as plain text.
            if (null == allocator || null == wrapper)
            {
                work = new MacroReplacer(target, substitutions, SimpleReplace);
            }
            else
            {
                // With an allocator, a macro that forms the whole target string may become a bound
                // parameter; see GetParameterizedSubstitution.
                work = new MacroReplacer(target, substitutions,
                    (pattern, isEntireString) => GetParameterizedSubstitution(pattern, isEntireString, targetType, allocator));
            }

            if (!work.Replace()) return target;
            return work.Result.ToString();
        }

        /// <summary>
        /// A null allocator gives text resolution; otherwise the value may become a parameter, raw
        /// SQL or an injected array.
        /// </summary>
        public ResolvedMacro ResolveMacro(string macro, bool isEntireString, DataTypes targetType, IParameterAllocator allocator, IValueWrapper wrapper)
        {
            if (null != allocator)
            {
                return GetMacroReplacement(allocator, macro, isEntireString, targetType);
            }
            else
            {
                return GetTextMacro(macro);
            }
        }

        /// <summary>
        /// Three version bands. Null or below GuidVersion gives BackwardsCompatible without legacy
        /// guid keys. From GuidVersion up to NativeKeysVersion2 gives BackwardsCompatible with
        /// legacy guid keys. Anything higher gives PreferNativeTypes.
        /// </summary>
        void OnChangeVersion()
        {
            if (null == ClientVersion || ClientVersion < VersionData.GuidVersion)
            {
                DataTypesOptions = DataTypesOptions.BackwardsCompatible;
                IsLegacyGuidKeys = false;
            }
            else if (ClientVersion < VersionData.NativeKeysVersion2)
            {
                DataTypesOptions = DataTypesOptions.BackwardsCompatible;
                IsLegacyGuidKeys = true;
            }
            else
            {
                IsLegacyGuidKeys = false;
                DataTypesOptions = DataTypesOptions.PreferNativeTypes;
            }
        }

        void AddFallback(string pattern, string text)
        {
            // Dictionary.Add throws on a duplicate pattern, so each collection macro is registered
            // only once.
            fallbackTexts.Add(pattern, text);
        }

        private string SimpleReplace(string macro, bool isEntireString)
        {
            ResolvedMacro sub = GetTextMacro(macro);
            return sub.Text;
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for an unregistered macro, so callers must pass
        /// a key already known through substitutions. Collections use their stored fallback text,
        /// and other values use ToString, e.g. the long 5 becomes "5".
        /// </summary>
        private ResolvedMacro GetTextMacro(string macro)
        {
            object value = substitutionValues[macro];
            if (null == value)
            {
                return ResolvedMacro.FromText(null);
            }
            else if (value is ICollection)
            {
                return ResolvedMacro.FromText(fallbackTexts[macro]);
            }
            else
            {
                return ResolvedMacro.FromText(value.ToString());
            }
        }

        void AddSessionSubstitution(string key, object value, string fallbackText)
        {
            AddSubstitution(key, value, fallbackText);
            // A second key with the "Session." prefix, e.g. %Session.UserID% next to %UserID%.
            AddSubstitution("Session." + key, value, fallbackText);
        }

        void AddSessionSubstitution(string key, object value)
        {
            AddSessionSubstitution(key, value, null);
        }

        void AddSubstitution(string key, object value, string fallbackText)
        {
            // Wraps the name in %, e.g. "UserID" becomes "%UserID%". Dictionary.Add throws if the
            // key already exists, even in another letter case.
            key = string.Intern("%" + key + "%");
            substitutions.Add(key, key);
            substitutionValues.Add(key, value);
            // The fallback text is stored only for collections; for scalars it is dropped.
            if (value is System.Collections.ICollection)
            {
                AddFallback(key, fallbackText);
            }
        }

        string GetParameterizedSubstitution(string pattern, bool isEntireString, DataTypes targetType, IParameterAllocator allocator)
        {
            // A macro embedded inside a longer string is always replaced as text. Only a macro
            // that is the whole string goes through the allocator.
            if (!isEntireString)
            {
                return SimpleReplace(pattern, isEntireString);
            }

            ResolvedMacro r = GetMacroReplacement(allocator, pattern, isEntireString, targetType);
            return r.Text;
        }

        ResolvedMacro GetMacroReplacement(IParameterAllocator allocator, string pattern, bool isEntireString, DataTypes targetType)
        {
            object value;
            // An unknown pattern is passed back as literal text.
            if (!substitutionValues.TryGetValue(pattern, out value)) return ResolvedMacro.FromText(pattern);

            if (null == value)
            {
                // A null value still becomes a parameter, typed by the target type.
                return ResolvedMacro.FromParameter(allocator.CreateParameter(targetType, null));
            }

            string txt = value as string;
            if (null != txt)
            {
                // String values, such as the "(5,7,9)" of the ...String macros, go into the SQL
                // unchanged.
                return ResolvedMacro.FromSql(txt);
            }
            else if (value is ICollection)
            {
                if (isEntireString)
                {
                    string fallbackText;
                    fallbackTexts.TryGetValue(pattern, out fallbackText);
                    // When the macro is the whole string, the list itself is returned together
                    // with its fallback text.
                    return ResolvedMacro.FromValue(value, fallbackText);
                }
                else
                {
                    string list;
                    // Inside a larger string, the allocator is asked to inject the id list. When
                    // it declines, the "(…)" fallback text is used.
                    if (allocator.InjectArray<long>(targetType, (ICollection<long>)value, out list))
                    {
                        return ResolvedMacro.FromSql(list);
                    }
                    else
                    {
                        return ResolvedMacro.FromText(fallbackTexts[pattern]);
                    }
                }
            }
            else
            {
                if (isEntireString)
                {
                    // When the macro is the whole string, the parameter takes the caller's target
                    // type.
                    return ResolvedMacro.FromParameter(allocator.CreateParameter(targetType, value));
                }

                // Inside a larger string, the parameter type comes from the value's runtime type,
                // e.g. a boxed long. The target type is used only when that type maps to Unknown.
                DataTypes forcedType = DataTypesConverter.FromType(value.GetType());
                if (forcedType != DataTypes.Unknown)
                {
                    return ResolvedMacro.FromParameter(allocator.CreateParameter(forcedType, value));
                }

                return ResolvedMacro.FromParameter(allocator.CreateParameter(targetType, value));
            }
        }

        IList<long> _UserAsReceiverArray;
        readonly string _userAsReceiver;

        const string MACRO = "%";
        int _maxRowsInDocList = -1;
        int _maxRowsInMailList = -1;
        /// <summary>
        /// Both constructors replace this default: the private one with PreferNativeTypes, and the
        /// public one through OnChangeVersion.
        /// </summary>
        DataTypesOptions _dataTypesOptions = DataTypesOptions.BackwardsCompatible;
    }
}
