/*
 * Turns the "users" configuration section into per-user row limits and applies them to user data
 * objects. UserConfigurationSection and UserConfigElement map the section's XML, and
 * UserOverwrites.Instance parses it lazily on first access through ParseConfig and
 * ParseConfiguration. That parse yields a dictionary keyed by user id. AdjustUserData then looks a
 * user up by physical or logical id, as IdsType selects, and writes the configured limits onto the
 * user, or -1 for both when there is no entry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Xml.XPath;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Configuration;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces;
using TalbeVia.Server.DataLayer;
using TalbeVia.DiskTools.Configuration;
using log4net;

namespace TalbeVia.Server.PrivateConfiguration
{
    /// <summary>
    /// Holds the XML attribute and element names, kept as constants so the ConfigurationProperty
    /// and ConfigurationCollection attributes below can use them.
    /// </summary>
    public class UserConfigurationConstants
    {
		public const string PropertyNameIdsType = "ids";
		public const string PropertyNameId = "id";
		public const string PropertyNameMaxRowsInDocList = "maxDocRows";
		public const string PropertyNameMaxRowsInMailList = "maxMailRows";

		public const string AddUserItemName = "user";
		public const string ClearCollectionItemsName = "clear";
		public const string RemoveCollectionItemName = "remove";
	}

	public class UserConfigurationSection : ConfigurationSection
	{
        /// <summary>
        /// When the "ids" attribute is absent, the physical id is the key, and the converter
        /// accepts the enum name in any letter case.
        /// </summary>
        [ConfigurationProperty(UserConfigurationConstants.PropertyNameIdsType, IsRequired = false, DefaultValue = UserIdsType.Physical)]
        [TypeConverter(typeof(CaseInsensitiveEnumConfigConverter<UserIdsType>))]
		public UserIdsType IdsType
		{
			get
			{
				return (UserIdsType)this[UserConfigurationConstants.PropertyNameIdsType];
			}
			set
			{
                this[UserConfigurationConstants.PropertyNameIdsType] = value;
			}
		}

		/// <summary>
		/// An empty name with IsDefaultCollection puts the user elements directly under the section
		/// element. AddRemoveClearMap lets the XML also use clear and remove elements.
		/// </summary>
		[ConfigurationProperty("", IsDefaultCollection = true, IsRequired = false)]
		[ConfigurationCollection(typeof(GenericConfigCollection<UserConfigElement>),
            AddItemName = UserConfigurationConstants.AddUserItemName, 
			ClearItemsName = UserConfigurationConstants.ClearCollectionItemsName,
			RemoveItemName = UserConfigurationConstants.RemoveCollectionItemName,
			CollectionType = ConfigurationElementCollectionType.AddRemoveClearMap)]

		public GenericConfigCollection<UserConfigElement> Users
		{
			get
			{
				return (GenericConfigCollection<UserConfigElement>)this[""];
			}
		}

	}

    public class UserConfigElement : ConfigurationElement
	{
		/// <summary>
		/// This is the collection key and is required, so an element without it fails when the
		/// configuration is loaded.
		/// </summary>
		[ConfigurationProperty(UserConfigurationConstants.PropertyNameId, IsRequired = true, IsKey = true)]
		public Int64 Id
		{
			get
			{
				return (Int64)(this[UserConfigurationConstants.PropertyNameId]);
			}
			set
			{
                this[UserConfigurationConstants.PropertyNameId] = value;
			}
		}

		/// <summary>
		/// The -1 default is the same value AdjustUserData writes for users with no entry.
		/// </summary>
		[ConfigurationProperty(UserConfigurationConstants.PropertyNameMaxRowsInDocList, IsRequired = false, DefaultValue = -1)]
        public Int32 MaxRowsInDocList
        {
            get
            {
                return (Int32)(this[UserConfigurationConstants.PropertyNameMaxRowsInDocList]);
            }
            set
            {
                this[UserConfigurationConstants.PropertyNameMaxRowsInDocList] = value;
            }
        }

		[ConfigurationProperty(UserConfigurationConstants.PropertyNameMaxRowsInMailList, IsRequired = false, DefaultValue = -1)]
		public Int32 MaxRowsInMailList
		{
			get
			{
				return (Int32)(this[UserConfigurationConstants.PropertyNameMaxRowsInMailList]);
			}
			set
            {
                this[UserConfigurationConstants.PropertyNameMaxRowsInMailList] = value;
			}
        }
	} 


    /// <summary>
    /// Holds the two limits for one configured user; they are set once in the constructor and have
    /// no setters.
    /// </summary>
    public class UserOptions
    {
        private int _maxDocs ;
        private int _maxMails ;
        public UserOptions(int maxDocs, int maxMails)
        {
            _maxDocs = maxDocs ;
            _maxMails = maxMails;
        }

        public int MaxDocs
        {
            get
            {
                return _maxDocs;
            }
        }

        public int MaxMails
        {
            get
            {
                return _maxMails;
            }
        }
    }

    public class UserOverwrites
    {
        private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// With PublicationOnly, several threads may run ParseConfig at once, but only one result
        /// is kept. An exception is not cached, so a later access parses again.
        /// </summary>
        private static readonly Lazy<UserOverwrites> _instance = new Lazy<UserOverwrites>(ParseConfig, LazyThreadSafetyMode.PublicationOnly);

        public static UserOverwrites Instance
        {
            get
            {
                return _instance.Value;
            }
        }

        private UserIdsType _idType;

        private IDictionary<long, UserOptions> _users = new Dictionary<long, UserOptions>();
        /// <summary>
        /// Users hands out this wrapper built over _users, not _users itself.
        /// </summary>
        private IDictionary<long, UserOptions> _roUsers;

        public UserOverwrites(UserIdsType idType)
        {
            _roUsers = new TalbeVia.CommonTypes.Utils.ReadOnlyDictionary<long, UserOptions>(_users);
            _idType = idType;
        }

        public UserIdsType IdsType
        {
            get
            {
                return _idType;
            }
        }

        public IDictionary<long, UserOptions> Users
        {
            get
            {
                return _roUsers;
            }
        }

        /// <summary>
        /// A repeated id only logs a warning, and the last entry replaces the earlier one.
        /// </summary>
        internal void AddUserData(long id, int maxDocs, int maxMails)
        {
            if (_users.ContainsKey(id))
            {
                log.WarnFormat("AddUserData. id={0} already in collection", id);
            }
            log.DebugFormat("AddUserData. id={0}, maxDocs={1}, maxMails={2}", id, maxDocs, maxMails);
            _users[id] = new UserOptions(maxDocs, maxMails);
        }

        internal static UserOverwrites ParseConfiguration(UserConfigurationSection section)
        {
            // A missing section gives an empty map keyed by physical id, which matches the
            // section's default for "ids".
            if (section == null)
            {
                return new UserOverwrites(UserIdsType.Physical);
            }

            UserOverwrites ret = new UserOverwrites(section.IdsType);
                        
            GenericConfigCollection<UserConfigElement> users = section.Users;
            if (users == null)
            {
                return ret;
            }
            
            foreach (UserConfigElement userElement in users)
            {
                ret.AddUserData(userElement.Id, userElement.MaxRowsInDocList, userElement.MaxRowsInMailList);
            }

            return ret;
        }

        private static UserOverwrites ParseConfig()
        {
            // ConfigurationManager.GetSection returns null when there is no "users" section, and
            // that null is handled by ParseConfiguration. A section of another type makes the cast
            // throw instead.
            UserConfigurationSection userSection = (UserConfigurationSection)ConfigurationManager.GetSection("users");
            return ParseConfiguration(userSection);
        }

        public void AdjustUserData(IUserData userData)
        {
            if (userData == null)
            {
                return;
            }

            UserOptions userOptions;
            // The id type picks which field is the key. For example, with Physical and an entry
            // with id 5, a user whose PhysiсalUserID is 5 gets that entry's limits, whatever its
            // ID is.
            if (IdsType == UserIdsType.Physical)
            {
                _users.TryGetValue(userData.PhysiсalUserID, out userOptions);
            }
            else
            {
                _users.TryGetValue(userData.ID, out userOptions);
            }

            // An unlisted user has both limits overwritten with -1, so any values it carried
            // before this call are replaced.
            if (userOptions == null)
            {
                userData.MaxRowsInDocList = userData.MaxRowsInMailList = -1;
                return;
            }

            userData.MaxRowsInDocList = userOptions.MaxDocs;
            userData.MaxRowsInMailList = userOptions.MaxMails;
        }
    }
}
