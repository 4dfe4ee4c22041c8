using System.Configuration;

namespace TalbeVia.GuiBase
{
    /// <summary>
    /// Klasa obslugi sekcji appsetting
    /// </summary>
    public class SettingsKeysSectionHandler : NameValueSectionHandler
    {
        /// <summary>
        /// Item which contains the key
        /// </summary>
        protected override string KeyAttributeName
        {
            // Each entry's key is read from its nodeName attribute, not the usual key attribute.
            get
            {
                return "nodeName";
            }
        }

        /// <summary>
        /// Item which contains the value
        /// </summary>
        protected override string ValueAttributeName
        {
            // Each entry's value is read from its keyName attribute, not the usual value
            // attribute.
            get
            {
                return "keyName";
            }
        }
    }
}
