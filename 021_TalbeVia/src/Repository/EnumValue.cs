/*
 * Holds a number, its string value and a resource name, all fixed in the constructor and exposed
 * read-only.
 */
namespace TalbeVia.Repository
{
    public class EnumValue
    {
        private readonly int _number;
        private readonly string _stringValue;
        private readonly string _resName;

        public EnumValue(int number, string stringValue, string resName)
        {
            _number = number;
            _stringValue = stringValue;
            _resName = resName;
        }

        /// <summary>
        /// Returns the number as text rather than as an int, e.g. 5 gives "5".
        /// </summary>
        public string IntValue
        {
            get { return _number.ToString(); }
        }

        public string StringValue
        {
            get { return _stringValue; }
        }

        public string ResName
        {
            get { return _resName; }
        }
    }
}
