/*
 * Holds seven descriptive values for one attribute: caption, data type, format, index, name,
 * visibility and width. All are set once by the constructor into readonly fields and exposed only
 * through getters, so an instance never changes after it is built.
 */
using System;

namespace TalbeVia.BusinessObjects.Interfaces
{
    public class AttributeInfo
    {
        private readonly string _caption;
        private readonly Type _dataType;
        private readonly string _format;
        private readonly int _index;
        private readonly string _name;
        private readonly bool _visible;
        private readonly int _width;

        public string Caption
        {
            get { return _caption; }
        }

        public Type DataType
        {
            get { return _dataType; }
        }

        public string Format
        {
            get { return _format; }
        }

        public int Index
        {
            get { return _index; }
        }

        public string Name
        {
            get { return _name; }
        }

        public bool Visible
        {
            get { return _visible; }
        }

        public int Width
        {
            get { return _width; }
        }

        /// <summary>
        /// Stores each argument as given, with no checks, so null strings or type and any index or
        /// width are kept. Caption, format and name are all strings, so a caller who swaps their
        /// order still compiles but gets mixed-up values.
        /// </summary>
        public AttributeInfo(string caption, Type dataType, string format, int index, string name, bool visible, int width)
        {
            _caption = caption;
            _dataType = dataType;
            _format = format;
            _index = index;
            _name = name;
            _visible = visible;
            _width = width;
        }
    }
}
