/*
 * Turns the "preload" name-value config section into a map from an (owner entity, child list) pair
 * to a PreloadMode, and answers lookups against that map. The public constructor reads the section
 * itself, while the internal one takes ready key/value pairs. ParseList resolves each
 * dot-separated key to an owner entity, and FillLists walks the remaining names through child
 * entities to record modes. GetListMode returns Default for any pair that was not recorded.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using log4net;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Repository.Interfaces;

namespace TalbeVia.BusinessObjects.BackgroundTasks
{
	/// <summary>
	/// Параметры используемые при старте фонового процесса получаемые из конфиг файла.
	/// </summary>
	internal class AppConfigSettings
	{
		private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Built once in the constructor and never reassigned; it is empty rather than null when
		/// there is no config.
		/// </summary>
		private IDictionary<Tuple<IEntity, IChild>, PreloadMode> _lists;

		/// <summary>
		/// ReadConfig returns null when the section is absent, which the other constructor turns
		/// into an empty map.
		/// </summary>
		public AppConfigSettings(IRepository repository) : this(repository, ReadConfig())
		{
		}

		internal AppConfigSettings(IRepository repository, IDictionary<string, string> configValues)
		{
			if (configValues != null)
			{
				_lists = ParseList(repository, configValues);
			}
			else
			{
				_lists = new Dictionary<Tuple<IEntity, IChild>, PreloadMode>();
			}
		}

		internal static Dictionary<Tuple<IEntity,IChild>, PreloadMode> ParseList(IRepository repository, IDictionary<string,string> configValues)
		{
			Dictionary<Tuple<IEntity,IChild>, PreloadMode> result = new Dictionary<Tuple<IEntity, IChild>,PreloadMode >();
			// These two entities are fallback owners, used when the first key segment is not
			// itself an entity name.
			IEntity vocabulariesListEntity = repository.GetEntity("VOCABULARIESLIST");
			IEntity currentUserEntity = repository.GetEntity("CURRENTUSER");

			foreach (KeyValuePair<string,string> item in configValues)
			{
				// An empty value means ListEntries.
				PreloadMode itemMode = PreloadMode.ListEntries;

				if (!string.IsNullOrEmpty(item.Value))
				{
					// The parse ignores case; an unparsable value drops the whole entry.
					if (!EnumHelper.TryParse<PreloadMode>(item.Value, true, out itemMode))
					{
						log.WarnFormat("ParseList. Invalid preloadMode [{0}] for [{1}]. Skipped.", item.Value, item.Key);
						continue;
					}
				}

				// An explicit Default is dropped because GetListMode already returns Default for
				// any pair not in the map.
				if (itemMode == PreloadMode.Default)
				{
					log.InfoFormat("ParseList. Default preloadMode for [{0}]. Entry is skipped.", item.Key);
					continue;
				}

				string[] entryNames = item.Key.Split(new char[] { '.' });
				if (entryNames.Length == 0)
				{
					log.WarnFormat("ParseList. Empty list name. Skipped");
					continue;
				}

				// The owner is looked up in order: an entity named by the first segment, then a
				// child of VOCABULARIESLIST, then a child of CURRENTUSER. For "X.Y" with entity X
				// the path is ["Y"]; for "Y.Z" with Y under VOCABULARIESLIST the path is
				// ["Y","Z"].
				IEntity currentEntity = repository.GetEntity(entryNames[0]);
				if (currentEntity != null)
				{
					// A bare entity name names no list.
					if (entryNames.Length == 1)
					{
						log.WarnFormat("ParseList. Empty lists name. Skipped");
						continue;
					}
					FillLists(currentEntity, itemMode, entryNames.Skip(1).ToArray(), item.Key, result);
				}
				else if (vocabulariesListEntity.GetChild(entryNames[0]) != null)
				{
					FillLists(vocabulariesListEntity, itemMode, entryNames, item.Key, result);
				}
				else if (currentUserEntity.GetChild(entryNames[0]) != null)
				{
					FillLists(currentUserEntity, itemMode, entryNames, item.Key, result);
				}
				else
				{
					log.InfoFormat("ParseList. Owner for list [{0}] in [{1}] is not found. Entry is skipped.", entryNames[0], item.Key);
				}
			}
			return result;
		}


		/// <summary>
		/// Установить режим для листов, перечисленных в sourceList
		/// </summary>
        private static void FillLists(IEntity supplier, PreloadMode mode, string[] entries, string sourceListName, Dictionary<Tuple<IEntity, IChild>, PreloadMode> target)
        {
            List<IChild> children = new List<IChild>();
            IEntity currentEntity = supplier;
            // Each found child's Entity becomes the owner for the next name; the walk stops at the
            // first missing name and keeps the prefix found so far.
            for (int j = 0; j < entries.Length; j++)
            {
                var currentChild = currentEntity.GetChild(entries[j]);
                if (currentChild == null)
                {
                    log.InfoFormat("ParseList. Child [{0}] is not found for [{1}]", entries[j], sourceListName);
                    break;
                }
                children.Add(currentChild);
                currentEntity = currentChild.Entity;
            }
            if (children.Count == 0)
            {
                log.InfoFormat("ParseList. Child is not found for [{0}]", sourceListName);
                return;
            }

            currentEntity = supplier;
            // This resolves the entity that owns the last found child.
            if (children.Count > 1) currentEntity = children[children.Count - 2].Entity;

            var lastChild = children[children.Count - 1];
            log.InfoFormat("ParseList. Set preloadMode={0} for {1}.{2}", mode, currentEntity, lastChild.Name);

            switch (mode)
            {
                // Only the final pair is recorded; intermediate lists stay unmarked.
                case PreloadMode.ListEntryValues:
                    target[Tuple.Create(currentEntity, lastChild)] = mode;
                    break;

                case PreloadMode.ListEntries:
                case PreloadMode.ListEntryProperties:
                    // For a path A.B.C in ListEntries mode, (supplier,A) and (A.Entity,B) get
                    // ListEntryProperties and (B.Entity,C) gets ListEntries; a later config entry
                    // overwrites the same pair.
                    for (int j = 0; j < children.Count - 1; j++)
                    {
                        var parentEntity = supplier;
                        if (j > 0) parentEntity = children[j - 1].Entity;
                        target[Tuple.Create(parentEntity, children[j])] = PreloadMode.ListEntryProperties;
                    }
                    target[Tuple.Create(currentEntity, lastChild)] = mode;
                    break;

                // Any other mode records nothing.
                default:
                    break;
            }
        }

        private static IDictionary<string, string> ReadConfig()
        {
            NameValueCollection section = NameValueSettingsHelper.GetSection("preload");
            if (section != null)
            {
                // Each key in the section maps to its value as returned by Get.
                var options = section.Cast<string>().ToDictionary(k => k, k => section.Get(k));
                return options;
            }
            return null;
        }

        /// <summary>
        /// Определяет режим загрузки для коллекции
        /// </summary>
		public PreloadMode GetListMode(IEntity enitity, IChild child)
        {
            PreloadMode result;
            // The lookup matches by Tuple equality, which compares both components with their own
            // Equals.
            if (_lists.TryGetValue(Tuple.Create(enitity, child), out result))
                return result;
            return PreloadMode.Default;
        }
    }
}
