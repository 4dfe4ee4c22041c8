/*
 * Decides whether a list (a child collection of an entity) may be served from the list cache, and
 * builds the set of cacheable children for a repository. The per-request CanBeCached returns null
 * for paged requests, non-listing load modes, extra members, ad hoc constraints, old or
 * unversioned clients, unknown types and children disabled by their preload mode. Otherwise it
 * keys the entry by child, container id and mode. BuildAllowedChildList applies similar preload
 * rules to every entity and keeps only children that CanBeCached(child) accepts. That check
 * rejects '%' macros or unrecognised constraint kinds on the child, its entity or the entity's
 * ancestors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Repository.Interfaces;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Constraints;

namespace TalbeVia.Server.Processing.ListCache
{
    public class ListCacheUtils
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Read once when the class is first initialised, and defaults to true when the setting is
        /// absent.
        /// </summary>
        private static bool listCacheEnabled = AppSettingsHelper.GetAppSettingsBool("ListCacheEnabled", true);

        private static readonly Version minimalCacheVersions = new Version(3, 1, 1, 6);

        /// <summary>
        /// Enabling/disabling of list cache
        /// </summary>
        public static bool ListCacheEnabled { get { return listCacheEnabled; } }

        public static void RegisterListProvider(IObjectContainer container)
        {
            var provider = new ListCacheProvider(container);
            container.DataManager.Cache.SetListDataProvider(provider);
        }

        /// <summary>
        /// Checks whether list can be cached.
        /// </summary>
        /// <returns>List Id for cache, null if cache is not enabled</returns>
        public static CachedListId CanBeCached(IRepository currentRepository, CompoundKey containerId, string containerType,
            string listName, int skip, int count, GroupAttributes listMode, string[] additionalMembers,
            string listConstraint, IUserData user)
        {
            // The cache key holds no skip or count, so a stored entry could not tell pages apart.
            // Any positive paging therefore bypasses the cache.
            if (skip > 0 || count > 0)
                return null;

            if (!IsValidLoadMode(listMode))
                return null;

            if (additionalMembers != null && additionalMembers.Length > 0)
                return null;

            if (!string.IsNullOrEmpty(listConstraint))
                return null;

            // A client that reports no version is treated like an old one.
            if (user.ClientVersion == null || user.ClientVersion < minimalCacheVersions)
                return null;

            var entity = currentRepository.GetEntity(containerType);
            if (entity == null)
            {
                log.WarnFormat("CanBeCached. Неизвестный тип контейнера [{0}]", containerType);
                return null;
            }
            var child = entity.GetChild(listName);
            if (child == null)
            {
                log.WarnFormat("CanBeCached. Неизвестный список [{0}]", listName);
                return null;
            }
            if (IsChildDisabled(entity, child))
                return null;
            
            // for vocabularies all vocabulary list are identical
            if (entity.Name == "VOCABULARIESLIST")
                return new CachedListId(child, 0L, listMode);

            return new CachedListId(child, containerId.ConvertToLong(), listMode);
        }

        /// <summary>
        /// Является ли режим выборки подходящим для кеширования результата
        /// </summary>
        public static bool IsValidLoadMode(GroupAttributes listMode)
        {
            return _validLoadModes.Contains(listMode);
        }

        /// <summary>
        /// VOCABULARIESLIST children are excluded only when Suppressed. Other entities must derive
        /// from OBJECT, and their child's preload mode must be neither Suppress nor None.
        /// </summary>
        private static bool IsChildDisabled(IEntity enity, IChild child)
        {
            if (enity.Name != "VOCABULARIESLIST")
            {
                if (!enity.IsSuccessorOf("OBJECT"))
                    return true;
                if (child.Preload == PreloadMode.Suppress ||
                    child.Preload == PreloadMode.None)
                    return true;
            }
            else if (child.Preload == PreloadMode.Suppress)
                return true;
            return false;
        }

        public static IList<IChild> BuildAllowedChildList(IRepository repository)
        {
            // 1000 is only an initial capacity, and the list grows past it as needed.
            var children = new List<IChild>(1000);
            foreach (var entity in repository.Entities)
            {
                // Only VOCABULARIESLIST passes includeByDefault, which lets its children with
                // PreloadMode.None through. Unlike IsChildDisabled, this walk does not require
                // OBJECT ancestry.
                ProcessChildren(entity, children, entity.Name == "VOCABULARIESLIST");
            }
            return children;
        }

        private static void ProcessChildren(IEntity entity, List<IChild> children, bool includeByDefault)
        {
            foreach (var child in entity.AllChilds)
            {
                if (child.Preload == PreloadMode.Suppress)
                    continue;

                if (!includeByDefault && child.Preload == PreloadMode.None)
                    continue;

                if (CanBeCached(child))
                    children.Add(child);
            }
        }

        public static bool CanBeCached(IChild child)
        {
            if (child == null)
                return false;

            if (HasUserMacros(child.Constraint))
                return false;
            // A child is cacheable only when neither its own constraint nor its entity, with that
            // entity's ancestors, carries a user macro.
            return !HasUserMacros(child.Entity);
        }

        public static bool HasUserMacros(IEntity entity)
        {
            if (entity == null)
                return false;

            if (HasUserMacros(entity.Constraint))
                return true;

            if (HasUserMacros(entity.RightConstraint))
                return true;

            if (entity.Parents == null)
                return false;

            // This recurses up the parent chain, so a macro in any ancestor's Constraint or
            // RightConstraint marks the entity.
            return entity.Parents.Any(ent => HasUserMacros(ent));
        }

        public static bool HasUserMacros(IConstraint constraint)
        {
            if (constraint == null)
                return false;
            // This is a reference comparison against the shared empty instance.
            if (constraint == Constraint.EmptyConstraint)
                return false;
            if (constraint is IAttributeConstraint)
            {
                var memberConstraint = (IAttributeConstraint) constraint;
                if (memberConstraint.Value == null)
                    return false;

                // Only string values are scanned, and any '%' counts; "A%B" is one example.
                // Numbers and other non-string values never count.
                var str = memberConstraint.Value as string;
                if (str != null && str.Contains("%"))
                    return true;
            }
            else if (constraint is IGroupConstraint)
            {
                var groupConstraint = (IGroupConstraint)constraint;

                // A group has macros if any sub-constraint does. An empty group falls through to
                // false.
                foreach (var subConstraint in groupConstraint.SubConstraints)
                {
                    if (HasUserMacros(subConstraint))
                        return true;
                }
            }
            else if (constraint is INotConstraint)
            {
                var notConstraint = (INotConstraint)constraint;
                return HasUserMacros(notConstraint.SubConstraint);
            }
            else
            {
                // This constraint type is disabled in the cache
                log.DebugFormat("HasUserMacros. Disabled by default: {0}", constraint);
                // Unrecognised kinds count as having macros, so lists filtered by them are never
                // cached.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Допустимые режимы выборки: листинг, РК, старое РК и новое РК
        /// </summary>
        private static readonly GroupAttributes[] _validLoadModes = new[]
                                                                      {
                                                                          GroupAttributes.PageListing,
                                                                          GroupAttributes.PageListingWithoutArch,
                                                                          GroupAttributes.PageListingForRC,
                                                                          GroupAttributes.PageListingWithAllArchs,
                                                                      };
    }
}
