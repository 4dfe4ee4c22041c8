/*
 * Describes one table column: name, header caption, visibility, editor kind, input limit and sort
 * mode, optionally backed by a DataGridViewColumn. With a grid column attached, Name, Value and
 * Visible pass through to it, while the other settings stay in this object. ToString writes the
 * settings semicolon-separated in the order TryParse reads them back. Name changes only while
 * Editable, and MaxInputLength and SortMode change only for a matching EditorType.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TalbeVia.Common.Interfaces.Exceptions;
using log4net;

namespace TalbeVia.VisualControls.Interfaces
{
    public class AttributeColumn : IAttributeColumn
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private string _name = "";
        
        private string _value = "";
        private bool _editable = true;
        private bool _visible = true;
        private bool _required;
        /// <summary>
        /// When non-null, Name, Value and Visible read and write this column's Name, HeaderText and
        /// Visible, and the matching fields are left unused.
        /// </summary>
        private DataGridViewColumn _gridColumn;
        private ColumnEditorType _editorType;
        private int _maxInputLength;
        private DropDownSortMode _sortMode;


        /// <summary>
        /// Leaves name and caption empty, skipping the non-blank checks of the other constructors.
        /// </summary>
        public AttributeColumn()
        {
            
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="value">Значение заголовка колонки</param>
        /// <param name="name">Имя колонки</param>
        public AttributeColumn(string value, string name)
        {
            // Null, empty and whitespace-only arguments are all rejected and logged through the
            // class logger.
            if (string.IsNullOrWhiteSpace(value))
                throw new LoggedArgumentNullException("В конструктор передан недопустимый пустой параметр value.", log);

            if (string.IsNullOrWhiteSpace(name))
                throw new LoggedArgumentNullException("В конструктор передан недопустимый пустой параметр name.", log);
           
            _value = value;
            _name = name;
            _editable = true;
        }
        
        public AttributeColumn(string value, string name, bool visible) : this(value, name)
        {
            _visible = visible;
        }

        /// <summary>
        /// The given value and name are stored in the fields, but reads return the grid column's
        /// own Name and HeaderText.
        /// </summary>
        public AttributeColumn(string value, string name, DataGridViewColumn gridColumn) : this(value, name)
        {
            _gridColumn = gridColumn;
        }

        public string Name
        {
            get
            {
                if (_gridColumn != null)
                    return _gridColumn.Name;

                return _name;
            }
            set
            {
                // A non-editable column silently keeps its old name, including the grid column's.
                if (!Editable)
                    return;

                if (_gridColumn != null)
                    _gridColumn.Name = value;
                else
                    _name = value;
            }
        }

        public string Value
        {
            get
            {
                if (_gridColumn != null)
                    return _gridColumn.HeaderText;

                return _value;
            }
            set
            {
                if (_gridColumn != null)
                    _gridColumn.HeaderText = value;
                else
                    _value = value;
            }
        }

        public bool Visible
        {
            get
            {
                if (_gridColumn != null)
                    return _gridColumn.Visible;

                return _visible;
            }
            set
            {
                if (_gridColumn != null)
                    _gridColumn.Visible = value;
                else
                    _visible = value;
            }
        }

        public bool Required
        {
            get { return _required; }
            set { _required = value; }
        }

        [DefaultValue(0)]
        public int MaxInputLength
        {
            get { return _maxInputLength; }
            set
            {
                // A length assigned while the editor type is not Text is ignored, so EditorType
                // must be set first.
                if (EditorType != ColumnEditorType.Text) 
                    return;
                _maxInputLength = value;
            }
        }

        [DefaultValue(typeof (DropDownSortMode), "None")]
        public DropDownSortMode SortMode
        {
            get { return _sortMode; }
            set
            {
                // Likewise, the sort mode is kept only for DropDown editors.
                if (EditorType != ColumnEditorType.DropDown) 
                    return;
                _sortMode = value;
            }
        }

        [DefaultValue(typeof (ColumnEditorType), "Text")]
        public ColumnEditorType EditorType
        {
            get { return _editorType; }
            set { _editorType = value; }
        }

        public DataGridViewColumn GridColumn
        {
            get { return _gridColumn; }
            set { _gridColumn = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Editable
        {
            get { return _editable; }
            set { _editable = value; }
        }

        public override string ToString()
        {
            // Field order matches TryParse:
            // name;caption;visible;editorType;maxInputLength;required;sortMode.
            return string.Format("{0};{1};{2};{3};{4};{5};{6}", Name, Value, Visible, EditorType, MaxInputLength, Required, SortMode);
        }

        public static AttributeColumn Parse(string s)
        {
            if (s == null)
                throw new LoggedArgumentNullException("В метод Parse передан null", log);

            AttributeColumn result;
            // Any format failure reported by TryParse becomes a logged ValidationException
            // carrying the rejected string.
            if (!TryParse(s, out result))
                throw new ValidationException(log, "Переданная строка не соответствует формату: <name>;<caption>;[<visible>[;<editorType>[;<maxInputLength>[;<required>]]]]. {0}", s);
            return result;
        }

        /// <summary>
        /// Reads fields left to right and succeeds after any count from two to seven; a field that
        /// fails to parse returns false. For "id;Number;false;Text;20" there are five fields, so
        /// visible becomes false, the editor Text and the limit 20, and true is returned.
        /// </summary>
        private static bool TryParse(string s, out AttributeColumn result)
        {
            result = null;
            if (s == null)
                return false;

            var arr = s.Split(';');

            int l = arr.Length;
            if (l < 2) return false; // должно быть как минимум имя и заголовок

            // The caption is the second field and the name the first; if either is blank, the
            // constructor throws instead of TryParse returning false.
            result = new AttributeColumn(arr[1], arr[0]);
            if (l == 2) return true;

            bool visible;
            if (!bool.TryParse(arr[2], out visible)) return false;
            result.Visible = visible;
            if (l == 3) return true;

            ColumnEditorType editorType;
            if (!Enum.TryParse(arr[3], true, out editorType)) return false;
            // Set before the max length and sort mode because their setters ignore values that do
            // not fit the current editor type.
            result.EditorType = editorType;
            if (l == 4) return true;

            int maxInputLength;
            if (!int.TryParse(arr[4], out maxInputLength)) return false;
            result.MaxInputLength = maxInputLength;
            if (l == 5) return true;

            bool required;
            if (!bool.TryParse(arr[5], out required)) return false;
            result.Required = required;
            if (l == 6) return true;

            DropDownSortMode sortMode;
            if (!Enum.TryParse(arr[6], true, out sortMode)) return false;
            result.SortMode = sortMode;

            // All seven fields are applied, yet more than seven fields still yields false.
            return l == 7;
        }
    }
}
