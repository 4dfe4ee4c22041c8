/*
 * Describes how incoming data is parsed: a default action, plus per-list actions keyed by list
 * name, optionally carrying the ids and list name of objects being refreshed. One shared immutable
 * schema per ParseDataOptions value is built when the type loads. Get, the implicit conversion and
 * Adjust hand out these shared schemas, and Adjust also wraps other IParseDataSchema
 * implementations. GetListOptions resolves the action for one list by trying the exact name, then
 * the empty-name entry, and finally a read/write or read-only default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.BusinessObjects.Base {
    public partial class ParseDataSchema : IRuntimeParseDataSchema {
        /// <summary>
        /// Shared by every schema that has no child actions, so those schemas do not allocate a
        /// dictionary of their own.
        /// </summary>
        private static readonly IDictionary<string, ParseDataOptions> _empty =
            new ReadOnlyDictionary<string, ParseDataOptions>(new Dictionary<string, ParseDataOptions>());

        private ParseDataOptions _defaultAction;
        private readonly IDictionary<string, ParseDataOptions> _options;
        private static readonly IRuntimeParseDataSchema _defaultSchema;
        /// <summary>
        /// Field initializers run before the static constructor, so this table is already filled
        /// when _defaultSchema is read from it.
        /// </summary>
        private static readonly IDictionary<ParseDataOptions, ParseDataSchema> _translate =
            GetDefaultSchemas();

        #region "Refresh State"
        private CompoundKey[] _refreshedIds;
        private string _refreshedListName;
        #endregion 

        public ParseDataSchema(
            ParseDataOptions defaultAction,
            string listName,
            ParseDataOptions listOptions)
            : this(defaultAction, MakeOptions(listName, listOptions), true, null, null) {
        } // eof ctor

        /// <summary>
        /// Refresh-mode constructor: the list name is used both as the only child-action key and as
        /// the refreshed list name.
        /// </summary>
        public ParseDataSchema(
            ParseDataOptions defaultAction,
            string listName,
            ParseDataOptions listOptions,
            CompoundKey[] ids)
            : this(
                defaultAction,
                MakeOptions(listName, listOptions),
                true,
                ids, listName) {
        } // eof ctor

        public ParseDataSchema(
            ParseDataOptions defaultAction,
            IDictionary<string, ParseDataOptions> options)
            : this(defaultAction, options, false, null, null) {
        } // eof ctor
 

        public ParseDataOptions DefaultAction {
            get { return _defaultAction; }
        }

        public IDictionary<string, ParseDataOptions> ChildActions {
            get { return _options; }
        }

        #region "Refreshed Object State"

        public CompoundKey[] RefreshedObjectIds {
            get { return _refreshedIds; }
        }

        public string RefreshedListName {
            get { return _refreshedListName; }
        }

        public bool IsObjectRefreshMode {
            get { return RefreshedObjectIds != null && RefreshedObjectIds.Length > 0; }
        }

        #endregion

        /// <summary>
        /// A runtime schema is returned unchanged. Null maps to the cached Undefined schema. A
        /// schema without child actions maps to the cached schema for its default action. Any other
        /// schema has its child actions copied into a new case-insensitive, read-only schema.
        /// </summary>
        public static IRuntimeParseDataSchema Adjust(IParseDataSchema options) {
            if (options is IRuntimeParseDataSchema) {
                return (IRuntimeParseDataSchema)options;
            }
            if (options == null) { return _defaultSchema; }
            if (options.ChildActions == null) { return Get(options.DefaultAction); }
            return new ParseDataSchema(options.DefaultAction, options.ChildActions);
        } // eof Adjust()

        /// <summary>
        /// The dictionary indexer throws for a value that is not a defined ParseDataOptions member,
        /// because the table holds only the values returned by Enum.GetValues.
        /// </summary>
        public static ParseDataSchema Get(ParseDataOptions action) {
            return _translate[action];
        } // eof Get

        public static implicit operator ParseDataSchema(ParseDataOptions options) {
            return Get(options);
        }

        static ParseDataSchema() {
            _defaultSchema = Get(ParseDataOptions.Undefined);
        }

        private ParseDataSchema(
            ParseDataOptions defaultAction)
            : this(defaultAction, _empty, true, null, null) {
        } // eof ctor

        private ParseDataSchema(
            ParseDataOptions defaultAction,
            IDictionary<string, ParseDataOptions> options,
            bool ready, CompoundKey[] refreshedIds, string refreshedListName) {
            this._refreshedListName = refreshedListName;
            // An empty array leaves the field null, so IsObjectRefreshMode reports false for it
            // just as it does for null.
            if(refreshedIds != null && refreshedIds.Length > 0) {
                this._refreshedIds = refreshedIds;
            }
            this._defaultAction = defaultAction;
            // When ready is true, the dictionary was built by this class as read-only and
            // case-insensitive, so it is kept as is. Other dictionaries are put into a new
            // case-insensitive dictionary through SetAll and then wrapped as read-only.
            if (ready) {
                _options = options;
            } else {
                if (options == null || options.Count == 0) {
                    _options = _empty;
                } else {
                    var tmp =
                       new Dictionary<string, ParseDataOptions>(options.Count, StringComparer.OrdinalIgnoreCase);

                    tmp.SetAll(options);
                    _options = new ReadOnlyDictionary<string, ParseDataOptions>(tmp);
                }
            }
        } // eof ctor()

        private static IDictionary<ParseDataOptions, ParseDataSchema> GetDefaultSchemas() {
            var result = 
                new Dictionary<ParseDataOptions,ParseDataSchema>();
            foreach(ParseDataOptions opt in 
                Enum.GetValues(typeof(ParseDataOptions))) {
                result[opt] = new ParseDataSchema(opt);
            } // eof foreach
            return result;
        } // eof GetDefaultSchemas


        private static IDictionary<string, ParseDataOptions> MakeOptions(
            string listName,
            ParseDataOptions listOptions) {
            return new ReadOnlyDictionary<string, ParseDataOptions>(
                new Dictionary<string, ParseDataOptions>(1, StringComparer.OrdinalIgnoreCase) {
                    {listName, listOptions}
                });
        }

        public static ParseDataOptions GetListOptions(
            IRuntimeParseDataSchema options,
            string listName,
            bool isObjectData) {

            var defaultAction = options.DefaultAction;;
            ParseDataOptions nextAction;
            // Example: ChildActions {"": ReadOnly}, list "Items", isObjectData true. The name
            // misses, so the empty-name entry gives ReadOnly. With isObjectData false, the default
            // action is kept instead.
            if (options.ChildActions.TryGetValue(listName, out nextAction)) {
                defaultAction = nextAction;
            } else if (isObjectData 
                    && options.ChildActions.TryGetValue(string.Empty, out nextAction)) {
                    defaultAction = nextAction;
            }
            // Undefined is resolved by kind of data. For example, with DefaultAction Undefined and
            // no matching entry, object data gets ReadWrite and any other data gets ReadOnly.
            if (defaultAction == ParseDataOptions.Undefined) {
                return isObjectData
                    ? ParseDataOptions.ReadWrite
                    : ParseDataOptions.ReadOnly;
            }   
            return defaultAction;
        } // eof GetListOptions
    } // eof class ParseDataSchema
} // eof namespace TalbeVia.BusinessObjects.Base
