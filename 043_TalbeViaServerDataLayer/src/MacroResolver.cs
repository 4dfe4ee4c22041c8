/*
 * Turns percent-delimited macro tokens such as %UserID% or %TYPE% into values taken from one
 * DataRequest. A MacroReplacer scans the text, and for each macro it finds it calls back into this
 * class. With no IParameterAllocator, the value becomes literal text through GetWrappedMacro. With
 * an allocator, GetParamMacro turns it into an allocated parameter, or an injected array, instead.
 * Both resolution paths first normalise the token's casing through _macroTranslator, so their
 * case-sensitive switches can match.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.DataProvider.Interface;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer.Interfaces;
using log4net;

namespace TalbeVia.Server.DataLayer
{
    public sealed class MacroResolver : IMacroResolver, IMacroProviderEx, IMacroProvider
    {
        /// <summary>
        /// Every key maps to itself, and the lookup ignores case, so TryGetValue returns the
        /// canonical spelling: "%userid%" comes back as "%UserID%", which the switch statements
        /// then match exactly.
        /// </summary>
        internal static readonly Dictionary<string, string> _macroTranslator;

        private static readonly ILog log;
        /// <summary>
        /// The set of tokens MacroReplacer may recognise, and the set IsMacro tests against;
        /// lookups ignore case like the translator's.
        /// </summary>
        private readonly Dictionary<string, string> _availableSubstitutions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Every resolved value (user data, entity type) is read from this request; the constructor
        /// ensures it is not null.
        /// </summary>
        private readonly DataRequest _request;

        /// <summary>
        /// Runs once per type, before any instance exists, so both the logger and the translator
        /// are ready by the time the constructor logs and resolution begins.
        /// </summary>
        static MacroResolver()
        {
            log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            _macroTranslator = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            _macroTranslator.Add("%AccessLevel%", "%AccessLevel%");
            _macroTranslator.Add("%DepartmentID%", "%DepartmentID%");
            _macroTranslator.Add("%ID%", "%ID%");
            _macroTranslator.Add("%Name%", "%Name%");
            _macroTranslator.Add("%OwnerID%", "%OwnerID%");
            _macroTranslator.Add("%SessionID%", "%SessionID%");
            _macroTranslator.Add("%", "%");
            _macroTranslator.Add("%TYPE%", "%TYPE%");
            _macroTranslator.Add("%UserID%", "%UserID%");
            _macroTranslator.Add("%UserIdWithRoles%", "%UserIdWithRoles%");
            _macroTranslator.Add("%YEAR%", "%YEAR%");
            _macroTranslator.Add("%DepartmentWithResponsible%", "%DepartmentWithResponsible%");
            _macroTranslator.Add("%UserIdWithVersion%", "%UserIdWithVersion%");
            _macroTranslator.Add("%ViewerEntry%", "%ViewerEntry%");
            _macroTranslator.Add("%PhysicalUserID%", "%PhysicalUserID%");
            _macroTranslator.Add("%RootUserID%", "%RootUserID%");
        }

        /// <summary>
        /// Registers the same tokens the translator knows, except the lone "%"; each is added once,
        /// because a second Add of the same key would throw ArgumentException.
        /// </summary>
        public MacroResolver(DataRequest request)
        {
            log.Debug("Конструктор MacroResolver(), вход");
            // The request is rejected up front, because every resolution path dereferences
            // _request and would otherwise fail later, mid-replacement.
            if (request == null)
            {
                log.Error("Невозможно создать MacroResolver для пустого запроса");
                throw new ServerException("Невозможно создать MacroResolver для пустого запроса", log);
            }

            this._request = request;
            this.AddSubstitution("%AccessLevel%");
            this.AddSubstitution("%DepartmentID%");
            this.AddSubstitution("%ID%");
            this.AddSubstitution("%Name%");
            this.AddSubstitution("%OwnerID%");
            this.AddSubstitution("%SessionID%");
            this.AddSubstitution("%TYPE%");
            this.AddSubstitution("%UserID%");
            this.AddSubstitution("%ViewerEntry%");
            this.AddSubstitution("%UserIdWithRoles%");
            this.AddSubstitution("%YEAR%");
            this.AddSubstitution("%DepartmentWithResponsible%");
            this.AddSubstitution("%UserIdWithVersion%");
            this.AddSubstitution("%PhysicalUserID%");
            this.AddSubstitution("%RootUserID%");
            log.Debug("Конструктор MacroResolver(), выход");
        }

        /// <summary>
        /// Matching ignores case, so "%year%" counts as a macro; null returns false rather than
        /// throwing from ContainsKey.
        /// </summary>
        public bool IsMacro(string testString)
        {
            return testString != null && _availableSubstitutions.ContainsKey(testString);
        }

        /// <summary>
        /// Rewrites the builder in place with plain-text values only, because no allocator is
        /// involved here. Null inputs are silently ignored.
        /// </summary>
        public void ReplaceAll(StringBuilder target, IValueWrapper wrapper)
        {
            log.Debug("Метод ReplaceAll, вход");
            if (wrapper == null || target == null)
            {
                return;
            }

            // The replacer works on a string snapshot of the builder. The callback ignores its
            // second argument, because text substitution does not depend on whether the macro
            // fills the whole string.
            var replacer = new MacroReplacer(
                target.ToString(),
                _availableSubstitutions,
                (x, y) => this.GetSubstitution(x, wrapper));
            // When Replace reports false, the builder is left exactly as it was.
            if (!replacer.Replace())
            {
                return;
            }

            // Clear then Append swaps the contents of the caller's own builder, so any reference
            // the caller holds sees the result.
            target.Clear();
            target.Append(replacer.Result);
        }

        /// <summary>
        /// Returns the input unchanged on null wrapper or target, or when nothing was replaced, so
        /// callers can always use the return value.
        /// </summary>
        public string ReplaceAll(string target, DataTypes targetType, IParameterAllocator allocator, IValueWrapper wrapper)
        {
            log.Debug("Метод ReplaceAll, вход");
            if (wrapper == null || target == null)
            {
                return target;
            }

            MacroReplacer replacer;
            // Without an allocator there is nowhere to put parameters, so macros fall back to
            // literal text, just as the StringBuilder overload does.
            if (allocator == null)
            {
                replacer = new MacroReplacer(
                    target,
                    _availableSubstitutions,
                    (x, y) => this.GetSubstitution(x, wrapper));
            }
            else
            {
                // Here the replacer's second callback argument is passed through as
                // isEntireString. That flag decides whether a value takes the target's type and
                // whether arrays are injected.
                replacer = new MacroReplacer(
                    target,
                    _availableSubstitutions,
                    (x, y) => this.GetParameterizedSubstitution(x, y, targetType, allocator, wrapper));
            }

            if (!replacer.Replace())
            {
                return target;
            }

            return replacer.Result.ToString();
        }

        /// <summary>
        /// Resolves a single macro rather than scanning a string. A null allocator selects the text
        /// form, and any other allocator selects the parameter form.
        /// </summary>
        public ResolvedMacro ResolveMacro(string macro, bool isEntireString, DataTypes targetType, IParameterAllocator allocator, IValueWrapper wrapper)
        {
            if (allocator == null)
            {
                return this.GetWrappedMacro(macro, wrapper);
            }

            return this.GetParamMacro(macro, isEntireString, targetType, allocator, wrapper);
        }

        private void AddSubstitution(string substitution)
        {
            this._availableSubstitutions.Add(substitution, substitution);
        }

        /// <summary>
        /// Adapter that lets MacroReplacer receive a string. Only the Text of the ResolvedMacro is
        /// used, whether that is a parameter name or literal text.
        /// </summary>
        private string GetParameterizedSubstitution(string pattern, bool isEntireString, DataTypes targetType, IParameterAllocator allocator, IValueWrapper wrapper)
        {
            log.DebugFormat("GetParameterizedSubstitution, вход. pattern=[{0}], entireString={1}, targetType={2}", pattern, isEntireString, targetType);
            var result = GetParamMacro(pattern, isEntireString, targetType, allocator, wrapper).Text;
            log.DebugFormat("GetParameterizedSubstitution, выход. {0}", result);

            return result;
        }

        private ResolvedMacro GetParamMacro(string pattern, bool isEntireString, DataTypes targetType, IParameterAllocator allocator, IValueWrapper wrapper)
        {
            string tranlated;
            // Normalises the casing so the case-sensitive switch below matches tokens written in
            // any case.
            if (_macroTranslator.TryGetValue(pattern, out tranlated))
            {
                pattern = tranlated;
            }

            const string STR_TYPE   = "%TYPE%";
            const string STR_VIEWER = "%ViewerEntry%";
            const string STR_YEAR   = "%YEAR%";

            const string STR_ACCESSLEVEL        = "%AccessLevel%";
            const string STR_DEPARTMENTID       = "%DepartmentID%";
            const string STR_USERID             = "%UserID%";
            const string STR_SESSIONID          = "%SessionID%";
            const string STR_USERIDWITHVERSION  = "%UserIdWithVersion%";
            const string STR_USERIDWITHROLES    = "%UserIdWithRoles%";
            const string STR_DEPARTMENTWITHRESP = "%DepartmentWithResponsible%";
            const string STR_PHYUSERID          = "%PhysicalUserID%";
            const string STR_ROOTUSERID         = "%RootUserID%";

            const string STR_DOCNAME    = "%Name%";
            const string STR_DOCID      = "%ID%";
            const string STR_DOCOWNERID = "%OwnerID%";

            switch (pattern)
            {
                case STR_TYPE:
                    // The entity type and the viewer entry are always bound as String parameters,
                    // whatever isEntireString says.
                    return ResolvedMacro.FromParameter(allocator.CreateParameter(DataTypes.String, _request.Query.Entity.Type));

                case STR_VIEWER:
                    return ResolvedMacro.FromParameter(allocator.CreateParameter(DataTypes.String, _request.userData.ViewerEntry));

                case STR_YEAR:
                    // Scalar numeric values go through RequestParameter, so their parameter type
                    // depends on whether the macro is the whole string.
                    return this.RequestParameter(allocator, targetType, isEntireString, DataTypes.Integer, DateTime.Today.Year);

                case STR_ACCESSLEVEL:
                    return this.RequestParameter(allocator, targetType, isEntireString, DataTypes.Integer, _request.userData.AccessLevel);

                case STR_DEPARTMENTID:
                    return this.RequestParameter(allocator, targetType, isEntireString, DataTypes.Integer, _request.userData.Department);

                case STR_USERID:
                    return this.RequestParameter(allocator, targetType, isEntireString, DataTypes.Integer, this._request.userData.ID);

                case STR_SESSIONID:
                    return this.RequestParameter(allocator, targetType, isEntireString, DataTypes.Integer, this._request.userData.SessionID);

                // These three values are collections, so they may become an injected array or fall
                // back to their textual form.
                case STR_USERIDWITHROLES:
                    return this.RequestValueArray<long>(pattern, allocator, wrapper, targetType, isEntireString, this._request.userData.UserIDWithRolesArray);
                case STR_USERIDWITHVERSION:
                    return this.RequestValueArray<long>(pattern, allocator, wrapper, targetType, isEntireString, this._request.userData.UserIDWithVersionArray);
                case STR_DEPARTMENTWITHRESP:
                    return this.RequestValueArray<long>(pattern, allocator, wrapper, targetType, isEntireString, this._request.userData.DepartmentWithResponsibleArray);
                case STR_PHYUSERID:
                    return this.RequestParameter(allocator, targetType, isEntireString, DataTypes.Integer, this._request.userData.PhysiсalUserID);

                case STR_ROOTUSERID:
                    return this.RequestParameter(allocator, targetType, isEntireString, DataTypes.Integer, this._request.userData.RootUserID);

                // The document-field tokens are never parameters; they resolve the same way as the
                // default case, as wrapped text.
                case STR_DOCNAME:
                case STR_DOCID:
                case STR_DOCOWNERID:
                    return this.GetWrappedMacro(pattern, wrapper);

                // An unknown token, including a lone "%", resolves to text. GetWrappedMacro then
                // returns it unchanged.
                default:
                    return this.GetWrappedMacro(pattern, wrapper);
            }
        }

        /// <summary>
        /// When the macro is the whole string, the parameter takes the caller's targetType, so
        /// "%UserID%" compared against a String column is bound as String. Otherwise the macro's
        /// own type, Integer here, is used.
        /// </summary>
        private ResolvedMacro RequestParameter(IParameterAllocator allocator, DataTypes targetType, bool isEntireString, DataTypes macroType, object value)
        {
            if (isEntireString)
            {
                return ResolvedMacro.FromParameter(allocator.CreateParameter(targetType, value));
            }

            return ResolvedMacro.FromParameter(allocator.CreateParameter(macroType, value));
        }

        private ResolvedMacro RequestValueArray<T>(
            string pattern,
            IParameterAllocator allocator,
            IValueWrapper wrapper,
            DataTypes targetType,
            bool isEntireString,
            ICollection<T> value) where T: struct
        {
            // A macro that fills the whole string yields the raw collection, together with its
            // text form as a fallback, instead of a parameter.
            if (isEntireString)
            {
                return ResolvedMacro.FromValue(value, this.GetWrappedMacro(pattern, wrapper).Text);
            }

            string parameterName;
            // InjectArray reports success and gives back the parameter name to put in the query;
            // when it declines, the value is emitted as text.
            if (allocator.InjectArray(targetType, value, out parameterName))
            {
                return ResolvedMacro.FromParameter(parameterName);
            }

            return this.GetWrappedMacro(pattern, wrapper);
        }

        /// <summary>
        /// Text-only callback used when there is no allocator; it logs and returns the Text of the
        /// wrapped macro.
        /// </summary>
        private string GetSubstitution(string pattern, IValueWrapper wrapper)
        {
            log.DebugFormat("GetSubstitution, вход. pattern=[{0}]", pattern);
            var result = GetWrappedMacro(pattern, wrapper).Text;
            log.DebugFormat("GetSubstitution, выход. result=[{0}] ", result);

            return result;
        }

        /// <summary>
        /// Produces the literal text for a macro. String values pass through the wrapper's
        /// WrapTyped and are marked as SQL; numbers and the prebuilt string forms become plain
        /// text.
        /// </summary>
        private ResolvedMacro GetWrappedMacro(string pattern, IValueWrapper wrapper)
        {
            string tranlated;
            if (_macroTranslator.TryGetValue(pattern, out tranlated))
            {
                pattern = tranlated;
            }

            // Starting from the pattern itself means that any token not handled below comes back
            // unchanged.
            string wrappedMacro = pattern;

            switch (pattern)
            {
                // Entity type and viewer entry are strings, so they need typed wrapping; they
                // return early because their text is already SQL.
                case "%TYPE%":
                    wrappedMacro = this._request.Query.Entity.Type;
                    wrappedMacro = wrapper.WrapTyped(wrappedMacro, DataTypes.String);
                    return ResolvedMacro.FromSql(wrappedMacro);

                case "%YEAR%":
                    // Formats the current year as four digits, so the text is "2024"-style digits
                    // rather than a parameter.
                    wrappedMacro = DateTime.Now.ToString("yyyy");
                    break;

                case "%AccessLevel%":
                    wrappedMacro = _request.userData.AccessLevel.ToString();
                    break;

                case "%UserIdWithRoles%":
                    // The array-valued user data also has a prebuilt string form, which is used
                    // directly without further wrapping.
                    wrappedMacro = this._request.userData.UserIDWithRoles;
                    break;

                case "%UserIdWithVersion%":
                    wrappedMacro = this._request.userData.UserIDWithVersion;
                    break;

                case "%DepartmentWithResponsible%":
                    wrappedMacro = this._request.userData.DepartmentWithResponsible;
                    break;

                case "%DepartmentID%":
                    wrappedMacro = _request.userData.Department.ToString();
                    break;

                case "%UserID%":
                    wrappedMacro = _request.userData.ID.ToString();
                    break;

                case "%PhysicalUserID%":
                    wrappedMacro = _request.userData.PhysiсalUserID.ToString();
                    break;

                case "%RootUserID%":
                    wrappedMacro = _request.userData.RootUserID.ToString();
                    break;

                case "%ViewerEntry%":
                    wrappedMacro = this._request.userData.ViewerEntry;
                    wrappedMacro = wrapper.WrapTyped(wrappedMacro, DataTypes.String);
                    return ResolvedMacro.FromSql(wrappedMacro);

                // The percent signs are replaced by the wrapper's DoubleQuote string. If that
                // string were a double quote, "%ID%" would become ID wrapped in double quotes.
                case "%Name%":
                case "%ID%":
                case "%OwnerID%":
                    wrappedMacro = pattern.Replace("%", wrapper.DoubleQuote);
                    break;

                case "%SessionID%":
                    wrappedMacro = _request.userData.SessionID.ToString();
                    break;
            }

            // Every case that breaks out of the switch lands here, and its value is returned as
            // plain text.
            return ResolvedMacro.FromText(wrappedMacro);
        }
    }
}
