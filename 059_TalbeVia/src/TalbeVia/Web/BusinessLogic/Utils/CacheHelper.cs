/*
 * Central cache settings. It builds string keys for folders, sessions, users and members, supplies
 * two expiration policies read once from app settings, and exposes the Enterprise Library cache
 * manager.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using Microsoft.Practices.EnterpriseLibrary.Caching.Expirations;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.Web.BusinessLogic.Utils
{
    public static class CacheHelper
    {
        /// <summary>
        /// Read once when the type loads, with 1 hour sliding and 12 hours absolute passed as
        /// fallbacks.
        /// </summary>
        private static readonly TimeSpan _defaultSlidingTimeout = AppSettingsHelper.GetAppSettingsTimeSpan("DefaultSlidingTimeout", TimeSpan.FromHours(1));
        private static readonly TimeSpan _defaultAbsoluteTimeout = AppSettingsHelper.GetAppSettingsTimeSpan("DefaultAbsoluteTimeout", TimeSpan.FromHours(12));

        /// <summary>
        /// The shorter policy, with fallbacks of 10 minutes sliding and 1 hour absolute.
        /// </summary>
        private static readonly TimeSpan _shortSlidingTimeout = AppSettingsHelper.GetAppSettingsTimeSpan("ShortSlidingTimeout", TimeSpan.FromMinutes(10));
        private static readonly TimeSpan _shortAbsoluteTimeout = AppSettingsHelper.GetAppSettingsTimeSpan("ShortAbsoluteTimeout", TimeSpan.FromHours(1));

        public static string GetFolderKey(int folderID)
        {
            // Each key kind has its own prefix: folder 42 gives "F42". A session key is U followed
            // by a Guid's hex digits, so it never starts with UI and cannot clash with a user-info
            // key such as "UI42".
            return String.Format("F{0}", folderID);
        }

        public static string GetUserKey(Guid sessionID)
        {
            return String.Format("U{0}", sessionID);
        }

        public static string GetUserInfoKey(int userID)
        {
            return String.Format("UI{0}", userID);
        }

        public static string GetMemberInfoKey(int objectId)
        {
            return String.Format("M{0}", objectId);
        }

        public static ICacheItemExpiration[] GetDefaultExpirations()
        {
            // A new array is built on each call. AbsoluteTime counts from the moment it is
            // created, and SlidingTime tracks its own item's last use, so these objects must not
            // be shared between cache entries.
            return new ICacheItemExpiration[] 
                    { new SlidingTime(_defaultSlidingTimeout),  
                      new AbsoluteTime(_defaultAbsoluteTimeout) };
        }

        public static ICacheItemExpiration[] GetShortExpirations()
        {
            return new ICacheItemExpiration[]
                { new SlidingTime(_shortSlidingTimeout),
                  new AbsoluteTime(_shortAbsoluteTimeout) };
        }

        public static ICacheManager CacheManager
        {
            // Asks the factory for the default configured cache manager on every access.
            get { return CacheFactory.GetCacheManager(); }
        }

    }
}
