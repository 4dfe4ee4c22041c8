/*
 * Holds one step of a config path, an element name and an optional key; each setter also records
 * that its value was given.
 */
namespace TalbeVia.Tools.ConfigDiff
{
    public class NodeKeyValue
    {
        private string xName;
        private string xKey;
        private bool xNameSpecified;
        /// <summary>
        /// Path matching reads this flag to decide whether the key is compared, so an explicitly
        /// set empty key still has to match.
        /// </summary>
        private bool xKeySpecified;

        public NodeKeyValue()
        {
            xName = string.Empty;
            xKey = string.Empty;
            xNameSpecified = false;
            xKeySpecified = false;
        }

        public string XName
        {
            get { return xName; }
            set
            {
                xName = value;
                xNameSpecified = true;
            }
        }

        public string XKey
        {
            get { return xKey; }
            set
            {
                xKey = value;
                xKeySpecified = true;
            }
        }

        public bool XNameSpecified
        {
            get { return xNameSpecified; }
        }

        public bool XKeySpecified
        {
            get { return xKeySpecified; }
        }
    }      
}
