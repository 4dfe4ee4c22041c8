/*
 * A process-wide singleton maps group names to ResourceManager objects. Groups are bound either by
 * AddResourceAssembly or, on first lookup, from the configuration section named after the group.
 * Every getter goes through GetObject, which resolves the group, reads the raw object and turns a
 * missing resource file into null. The typed getters then convert that object to a string, an
 * image, a bitmap, an icon or a cursor. The dictionary is guarded by a lock on itself, so groups
 * can be bound and looked up from several threads.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using TalbeVia.Common.Client.Plugins;
using log4net;

namespace TalbeVia.GuiBase
{
    /// <summary>
    /// Строковые и графические ресурсы интерфейса, разложенные по группам (FormsGroup, MessagesGroup...).
    /// Каждая группа читается из своей сборки ресурсов: её задаёт AddResourceAssembly или секция
    /// конфигурации с именем группы и ключами ResourceAssembly и ResourceFile.
    /// Отсутствующий ресурс даёт null (для строк - значение по умолчанию, если оно передано).
    /// </summary>
    public sealed class TalbeViaResourceManager : IResourceManager
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The instance is created together with the type, so Instance never returns null, and the
        /// private constructor keeps it the only instance.
        /// </summary>
        private static readonly TalbeViaResourceManager _instance = new TalbeViaResourceManager();

        /// <summary>
        /// Group names are compared ordinally, so "Forms" and "forms" are different groups. A null
        /// value marks a group whose assembly could not be loaded or that had no configuration
        /// section.
        /// </summary>
        private readonly Dictionary<string, ResourceManager> _groups = new Dictionary<string, ResourceManager>(StringComparer.Ordinal);

        private TalbeViaResourceManager()
        {
        }

        public static TalbeViaResourceManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Binds the group to the resource file of the given assembly; false if the assembly cannot be loaded.
        /// </summary>
        public bool AddResourceAssembly(string groupName, string resourceAssemblyName, string resourceFileName)
        {
            ResourceManager manager = CreateManager(resourceAssemblyName, resourceFileName);
            // Any earlier binding of the same group is replaced, including a null cached by a
            // failed configuration lookup.
            lock (_groups)
                _groups[groupName] = manager;
            return manager != null;
        }

        public string GetString(string groupName, string resourceName)
        {
            object value = GetObject(groupName, resourceName);
            // A resource that exists but is not a string, such as an image, also yields null.
            return value as string;
        }

        public string GetString(string groupName, string resourceName, string defaultValue)
        {
            // An empty resource string is returned as it is; only an absent resource falls back to
            // defaultValue.
            return GetString(groupName, resourceName) ?? defaultValue;
        }

        /// <summary>
        /// The resource string used as a format for args; null if the resource is absent.
        /// </summary>
        public string GetString(string groupName, string resourceName, params object[] args)
        {
            string format = GetString(groupName, resourceName);
            // string.Format throws FormatException when the resource text refers to a placeholder
            // beyond args, for example "{1}" with a single argument.
            return format == null ? null : string.Format(format, args);
        }

        public Image GetImage(string groupName, string resourceName, Size imageSize)
        {
            object value = GetObject(groupName, resourceName);
            Icon icon = value as Icon;
            // The Icon constructor picks the image in the icon closest to the requested size
            // before it is converted to a bitmap.
            if (icon != null)
                return new Icon(icon, imageSize).ToBitmap();
            Image image = value as Image;
            // An image that already has the requested size is returned as the stored object.
            // Otherwise a scaled copy is made; for example, a 32x32 resource requested at 16
            // becomes a new 16x16 Bitmap.
            if (image == null || image.Size == imageSize)
                return image;
            return new Bitmap(image, imageSize);
        }

        public Image GetImage(string groupName, string resourceName, int imageSize)
        {
            return GetImage(groupName, resourceName, new Size(imageSize, imageSize));
        }

        public Bitmap GetBitmap(string groupName, string resourceName)
        {
            object value = GetObject(groupName, resourceName);
            Icon icon = value as Icon;
            if (icon != null)
                return icon.ToBitmap();
            Image image = value as Image;
            // An image that is not a Bitmap, such as a metafile, is drawn into a new Bitmap.
            return image == null ? null : image as Bitmap ?? new Bitmap(image);
        }

        public Bitmap GetBitmap(string groupName, string resourceName, Size imageSize)
        {
            return (Bitmap)GetImage(groupName, resourceName, imageSize);
        }

        public Icon GetIcon(string groupName, string resourceName)
        {
            return GetObject(groupName, resourceName) as Icon;
        }

        /// <summary>
        /// Cursors are kept in the resources as the bytes of a .cur file.
        /// </summary>
        public Cursor GetCursor(string groupName, string resourceName)
        {
            byte[] data = GetObject(groupName, resourceName) as byte[];
            if (data == null)
                return null;
            using (var stream = new MemoryStream(data))
                return new Cursor(stream);
        }

        private object GetObject(string groupName, string resourceName)
        {
            // A null name returns null before any group is resolved, so no configuration is read
            // for it.
            if (resourceName == null)
                return null;
            ResourceManager manager = GetGroup(groupName);
            if (manager == null)
                return null;
            try
            {
                // ResourceManager.GetObject looks in the current UI culture and falls back to the
                // neutral resources; it returns null for an unknown name.
                return manager.GetObject(resourceName);
            }
            catch (MissingManifestResourceException ex)
            {
                // This exception is thrown when the group's resource file is not in the assembly.
                // It is not cached, so it is logged again on every lookup in that group.
                log.Warn("Нет ресурсов группы " + groupName, ex);
                return null;
            }
        }

        private ResourceManager GetGroup(string groupName)
        {
            lock (_groups)
            {
                ResourceManager manager;
                // The first lookup of an unbound group reads configuration once. The result is
                // stored even when it is null, so a group without a section stays null until
                // AddResourceAssembly binds it.
                if (!_groups.TryGetValue(groupName, out manager))
                {
                    var section = ConfigurationManager.GetSection(groupName) as NameValueCollection;
                    if (section != null)
                        manager = CreateManager(section[ResourcesConstants.ResourceAssembly], section[ResourcesConstants.ResourceFile]);
                    _groups.Add(groupName, manager);
                }
                return manager;
            }
        }

        private static ResourceManager CreateManager(string resourceAssemblyName, string resourceFileName)
        {
            try
            {
                // Any failure here, including a null or unknown assembly name, is caught and
                // logged, and the group gets null.
                Assembly assembly = Assembly.Load(resourceAssemblyName);
                // The constructor does not check that the resource file exists; a missing file
                // shows up later, in GetObject, as MissingManifestResourceException.
                return new ResourceManager(resourceFileName, assembly);
            }
            catch (Exception ex)
            {
                log.Error("Не удалось загрузить сборку ресурсов " + resourceAssemblyName, ex);
                return null;
            }
        }
    }
}
