/*
 * Reads grid and view layout settings from a configuration section as raw strings. Each property
 * is bound by its ConfigurationProperty attribute to an attribute name, and its getter returns the
 * loaded value for that name cast to String. No property has a setter, so values come only from
 * the configuration source. The indexer reads any property by its key.
 */
using System;
using System.Configuration;

namespace TalbeVia.GuiBase
{
    public sealed class UserSettingsHelper : ConfigurationSection
    {
        [ConfigurationProperty("Name")]
        public String Name
        {
            get
            {
                return (String)base["Name"];
            }
        }

        [ConfigurationProperty("WidthsColumns")]
        public String WidthsColumns
        {
            get
            {
                return (String) base["WidthsColumns"];
            }
        }

        [ConfigurationProperty("AutoFilterRowColumns")]
        public String AutoFilterRowColumns
        {
            get
            {
                return (String)base["AutoFilterRowColumns"];
            }
        }

        [ConfigurationProperty("VisibleColumns")]
        public String VisibleColumns
        {
            get
            {
                return (String)base["VisibleColumns"];
            }
        }

        [ConfigurationProperty("GroupingColumns")]
        public String GroupingColumns
        {
            get
            {
                return (String)base["GroupingColumns"];
            }
        }


        [ConfigurationProperty("LockingColumns")]
        public String LockingColumns
        {
            get
            {
                return (String)base["LockingColumns"];
            }
        }

        [ConfigurationProperty("SortingColumns")]
        public String SortingColumns
        {
            get
            {
                return (String)base["SortingColumns"];
            }
        }

        /// <summary>
        /// The stored key differs from the property name here, so indexer callers must pass
        /// barSubItemPreview, not SubItemPreviewMode.
        /// </summary>
        [ConfigurationProperty("barSubItemPreview")]
        public String SubItemPreviewMode
        {
            get
            {
                return (String)base["barSubItemPreview"];
            }
        }

        [ConfigurationProperty("ShowPreviewMenu")]
        public String ShowPreviewMenu
        {
            get
            {
                return (String) base["ShowPreviewMenu"];
            }
        }

        [ConfigurationProperty("TreeNodeSortView")]
        public String TreeNodeSortView
        {
            get
            {
                return (String)base["TreeNodeSortView"];
            }
        }

        /// <summary>
        /// Inside this indexer, Name is the parameter, which hides the Name property; the lookup
        /// uses the caller's key, not the section's Name value.
        /// </summary>
        public String this[String Name] {
            get { return (String)base[Name]; }
        } 
    }
}
