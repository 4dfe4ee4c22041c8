/*
 * Builds a read-only preload configuration once, at construction, from two repository entities,
 * VOCABULARIESLIST and CURRENTUSER. It holds a rate for each list of both entities and, keyed by
 * the two Guids, the nested lists to load under each list. For every child, the effective preload
 * mode is the child's own Preload, unless appSettings.GetListMode returns something other than
 * Default, which then wins. AdjustList turns a set of children plus a table of default rates into
 * the rate dictionaries. GetNestedLists walks the same children again and hands each chosen child
 * to AddNestedLists to collect its sub-lists, with list names matched ignoring case throughout.
 */
using System;
using System.Collections.Generic;
using TalbeVia.Repository.Interfaces;
using TalbeVia.Security.Client.Interfaces;
using TalbeVia.Repository;
using TalbeVia.Client.Offline;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.BusinessObjects.BackgroundTasks
{
    public class DataSourceConfig
    {
        private Guid _vocabulariesId;
        private Guid _currentUserId;

        //по умолчанию 1
        private readonly IDictionary<string, int> _vocabularyListRates;
        //по умолчанию 1
        private readonly IDictionary<string, int> _currentUserListRates;
        //у гуида VocabulariesId и загруженных по ключу CurrentUserId могут быть вложенные списки
        private readonly IDictionary<Guid, IDictionary<string, IList<string>>> _nestedLists;


        /// <summary>
        /// builds the AppConfigSettings from the same repository the lists are read from.
        /// </summary>
        public DataSourceConfig(Guid vocabulariesId, Guid currentUserId, IRepository currentRepository)
            : this(vocabulariesId, currentUserId, currentRepository, new AppConfigSettings(currentRepository))
        {
        }
        
        /// <summary>
        /// the two ids must be assigned before GetNestedLists runs, because it uses them as the
        /// keys of the nested-list dictionary.
        /// </summary>
        internal DataSourceConfig(Guid vocabulariesId, Guid currentUserId, IRepository currentRepository, AppConfigSettings appSettings)
        {
            _vocabulariesId = vocabulariesId;
            _currentUserId = currentUserId;
            var voc = GetVocabularyListRates(currentRepository, appSettings);
            _vocabularyListRates = new ReadOnlyDictionary<string, int>(voc);
            var cur = GetCurrentUserRates(currentRepository, appSettings);
            _currentUserListRates = new ReadOnlyDictionary<string, int>(cur);
            var nested = GetNestedLists(currentRepository, appSettings);
            _nestedLists = new ReadOnlyDictionary<Guid, IDictionary<string, IList<string>>>(nested);
        }

        public IDictionary<string, int> VocabularyListRates
        {
            get { return _vocabularyListRates; }
        }

        public IDictionary<string, int> CurrentUserListRates
        {
            get { return _currentUserListRates; }
        }

        //список для определенного id. далее список вложенных списков
        public IDictionary<Guid, IDictionary<string, IList<string>>> NestedLists
        {
            get { return _nestedLists; }
        }


    

        
        private Dictionary<string, int> GetVocabularyListRates(IRepository currentRepository, AppConfigSettings appSettings)
        {
            // default rates for lists that are kept even when their effective mode is Default; a
            // name missing here gets rate 1, and only when its mode is set explicitly (see
            // AdjustList).
            Dictionary<string, int> result = new Dictionary<string, int>(128, StringComparer.OrdinalIgnoreCase);
            result.Add("SENDINGUSERSGROUPS", 10);
            result.Add("SENDINGUSERSGROUPSCOMMON", 10);
            result.Add("SENDINGUSERSGROUPUSER", 10);

            result.Add("SENDINGDEPSGROUPS", 10);
            result.Add("SENDINGDEPSGROUPSCOMMON", 10);
            result.Add("SENDINGDEPSGROUPSDEP", 10);

            result.Add("SENDINGORGANIZATIONSGROUPS", 10);
            result.Add("SENDINGORGANIZATIONSGROUPSCOMMON", 10);

            result.Add("SENDINGPARTNERGROUPS", 10);
            result.Add("SENDINGPARTNERGROUPSCOMMON", 10);
            result.Add("SENDINGPARTNERGROUPPARTNERS", 10);

            result.Add("SENDINGORGGROUPORGPRIVATE", 10);

            result.Add("OPERTYPERIGHTS", 5);

            result.Add("CALENDARDATES", 2);
            result.Add("CITIZENS", 2);
            result.Add("FILESTATUSES", 2);
            result.Add("MESSAGERESOLUTIONS", 1);
            result.Add("REPORTRESOLUTIONS", 1);

            // the counter gives the last six lists consecutive rates, from
            // INSTRUCTIONRECEIVERTYPES 101 through USERS 106.
            int i = 100;
            result.Add("INSTRUCTIONRECEIVERTYPES", ++i);
            result.Add("INSTRUCTIONTYPES", ++i);
            result.Add("MEMBERS", ++i);
            result.Add("DEPARTMENTS", ++i);
            result.Add("ROLES", ++i);
            result.Add("USERS", ++i);

            IEntity supplier = currentRepository.GetEntity("VOCABULARIESLIST");
            return AdjustList(supplier, result, appSettings);
        }


        private Dictionary<string, int> GetCurrentUserRates(IRepository currentRepository, AppConfigSettings appSettings)
        {
            // with no default rates, AdjustList keeps only CURRENTUSER children whose effective
            // mode is neither Not nor Default, each with rate 1.
            Dictionary<string, int> result = new Dictionary<string, int>(128, StringComparer.OrdinalIgnoreCase);

            IEntity supplier = currentRepository.GetEntity("CURRENTUSER");
            return AdjustList(supplier, result, appSettings);
        }

        
        private Dictionary<Guid, IDictionary<string, IList<string>>> GetNestedLists(IRepository currentRepository, AppConfigSettings appSettings)
        {
            Dictionary<Guid, IDictionary<string, IList<string>>> result = new Dictionary<Guid, IDictionary<string, IList<string>>>();
            Dictionary<string, IList<string>> mainNestedLists = new Dictionary<string, IList<string>>(128, StringComparer.OrdinalIgnoreCase);
            IEntity supplier = currentRepository.GetEntity("VOCABULARIESLIST");
            // a vocabulary list in Default mode gets nested lists only if it appears here, and
            // then only its named sub-list is taken while in Default mode, e.g. DEPARTMENTS yields
            // USERS.
            Dictionary<string, string> defaultNestedLists = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "DEPARTMENTS", "USERS" },
                { "ROLES", "USERS" },
                { "INSTRUCTIONTYPES", "LISTRECEIVERS" }
            };
            
            foreach (IChild child in supplier.AllChilds)
            {
                string nestedListName;
                // leaves nestedListName null when the child has no default entry.
                defaultNestedLists.TryGetValue(child.Name, out nestedListName);
                PreloadMode preload = child.Preload;
                PreloadMode listMode = appSettings.GetListMode(supplier, child);
                if (listMode != PreloadMode.Default)
                    preload = listMode;

                // Not and Forbidden drop the list; Default is kept only when a default nested list
                // name exists.
                if (preload == PreloadMode.Not || preload == PreloadMode.Forbidden)
                    continue;
                else if (preload == PreloadMode.Default && nestedListName == null)
                    continue;

                AddNestedLists(mainNestedLists, child, nestedListName, appSettings);
            }
            // a Guid gets an entry only when at least one list produced sub-lists, so NestedLists
            // may hold neither, one or both ids.
            if (mainNestedLists.Count > 0)
                result[_vocabulariesId] = new ReadOnlyDictionary<string, IList<string>>(mainNestedLists);
            
            // the current user's lists follow a stricter rule: only an effective Yes counts, and
            // no default sub-list is passed.
            mainNestedLists = new Dictionary<string, IList<string>>(128, StringComparer.OrdinalIgnoreCase);
            supplier = currentRepository.GetEntity("CURRENTUSER");
            foreach (IChild child in supplier.AllChilds)
            {
                PreloadMode preload = child.Preload;
                PreloadMode listMode = appSettings.GetListMode(supplier, child);
                if (listMode != PreloadMode.Default)
                    preload = listMode;

                if (preload != PreloadMode.Yes)
                    continue;
                
                AddNestedLists(mainNestedLists, child, null, appSettings);
            }
            if (mainNestedLists.Count > 0)
                result[_currentUserId] = new ReadOnlyDictionary<string, IList<string>>(mainNestedLists);

            return result;
        }

        
        /// <summary>
        /// effective mode Not drops a child; otherwise a known name takes its default rate whatever
        /// the mode, and an unknown name gets rate 1 unless its mode is Default. E.g. USERS in
        /// Default mode gets 106, an unknown list set to Yes gets 1, and the same unknown list in
        /// Default mode is left out; Forbidden is not excluded here.
        /// </summary>
        private static Dictionary<string, int> AdjustList(IEntity supplier, Dictionary<string, int> defaultRates, AppConfigSettings appSettings)
        {
            Dictionary<string, int> result = new Dictionary<string, int>(128, StringComparer.OrdinalIgnoreCase);
            foreach (IChild child in supplier.AllChilds)
            {
                PreloadMode preload = child.Preload;
                PreloadMode listMode = appSettings.GetListMode(supplier, child);
                if (listMode != PreloadMode.Default)
                    preload = listMode;

                if (preload == PreloadMode.Not)
                    continue;

                int rate;
                if (!defaultRates.TryGetValue(child.Name, out rate))
                {
                    if (preload == PreloadMode.Default)
                        continue;
                    rate = 1;
                }
                // Add throws if two children share a name, compared ignoring case.
                result.Add(child.Name, rate);
            }
            return result;
        }

        /// <summary>
        /// collects the names of child.Entity's own children to preload under child.Name. Effective
        /// mode Not is skipped, and Default passes only when the name equals defaultNestedListName
        /// ignoring case, so with a null default name only explicitly set modes pass. E.g. for
        /// ROLES, a Default USERS child is taken and any other Default child is not.
        /// </summary>
        private static void AddNestedLists(Dictionary<string, IList<string>> result, IChild child, string defaultNestedListName, AppConfigSettings appSettings)
        {
            if (child == null)
                return;
            List<string> list = new List<string>();
            IEntity childEntity = child.Entity;
            foreach (IChild nested in childEntity.AllChilds)
            {
                PreloadMode preload = nested.Preload;
                PreloadMode listMode = appSettings.GetListMode(childEntity, nested);
                if (listMode != PreloadMode.Default)
                    preload = listMode;

                if (preload == PreloadMode.Not)
                    continue;
                else if (preload == PreloadMode.Default && !string.Equals(nested.Name, defaultNestedListName, StringComparison.OrdinalIgnoreCase))
                    continue;

                list.Add(nested.Name);
            }
            // a list with no chosen sub-lists is left out rather than stored empty; Add throws on
            // a repeated child name.
            if (list.Count > 0)
                result.Add(child.Name, list.AsReadOnly());
        }
    }
}
