using System;
using System.Text;

namespace TalbeVia.Repository
{
    /// <summary>
    /// Структура, описывающая расширенные типы данных информационной системы.
    /// </summary>
    public struct ExtendedDataType: IExtendedDataType
    {
        /// <summary>
        /// Базовый тип данных.
        /// </summary>
        public DataTypes DataType { get; private set; }

        /// <summary>
        /// Указывает, является базовый тип списком или простым скалярным значением.
        /// </summary>
        public bool IsList { get; private set; }

        /// <summary>
        /// Указывает, является ли тип данных значением 'void'
        /// (тип без данных, используется как возвращаемый функцией).
        /// </summary>
        public bool IsVoid { get; private set; }

        /// <summary>
        /// Возвращает тип данных с базовым типом Void.
        /// </summary>
        public static ExtendedDataType Void
        {
            get { return _void; }
        }

        /// <summary>
        /// Получает экземпляр с заданными параметрами.
        /// </summary>
        /// <param name="type">Базовый тип.</param>
        /// <param name="isList">Является ли тип списком.</param>
        public ExtendedDataType(DataTypes type, bool isList)
            : this()
        {
            DataType = type;
            IsList = isList;
        }

        /// <summary>
        /// Throws RepositoryException for text that TryParse rejects, including null and empty.
        /// </summary>
        public ExtendedDataType(string text)
            : this()
        {
            var dataType = Parse(text);
            DataType = dataType.DataType;
            IsList = dataType.IsList;
            IsVoid = dataType.IsVoid;
        }

        public static ExtendedDataType Parse(string text)
        {
            ExtendedDataType dataType;
            if (!TryParse(text, out dataType))
            {
                // The rejected text is placed in square brackets in the error message.
                throw new RepositoryException(log, 
                    "Некорректное значение для расширенного типа данных: [{0}]", text);
            }

            return dataType;
        }

        public static bool TryParse(string text, out ExtendedDataType dataType)
        {
            // On failure the out value is the default instance, with DataType at the enum default
            // and IsList and IsVoid false.
            dataType = new ExtendedDataType();

            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            // The VOID check comes before splitting, so "VOID" never reaches DataTypesConverter
            // and "VOID,LIST" is rejected unless the converter accepts "VOID". The match ignores
            // case.
            if (string.Compare(text, "VOID", true) == 0)
            {
                dataType = Void;
                return true;
            }

            // "TYPE" gives one part and "TYPE,LIST" gives two. Parts are not trimmed, so "TYPE,
            // LIST" fails the LIST comparison.
            var textParts = text.Split(',');
            if (textParts.Length > 2)
            {
                return false;
            }

            bool isList = false;
            if (textParts.Length == 2)
            {
                if (string.Compare(textParts[1], "LIST", true) != 0)
                {
                    return false;
                }

                isList = true;
            }

            DataTypes dt;
            if (!DataTypesConverter.TryParse(textParts[0], out dt))
            {
                return false;
            }

            dataType = new ExtendedDataType(dt, isList);
            return true;
        }

        /// <summary>
        /// Строковое представление расширенного типа данных.
        /// </summary>
        /// <returns>Строка, описывающая данный тип.</returns>
        public override string ToString()
        {
            // IsVoid is tested first because the Void instance keeps the default DataType and
            // IsList false, so without it Void would print as that base type.
            if (IsVoid)
            {
                return "VOID";
            }

            if (!IsList)
            {
                return DataTypesConverter.ToString(DataType);
            }

            // For a list the output is the converter's text plus ",LIST", which TryParse reads
            // back as a list.
            var sb = new StringBuilder(32);
            sb.Append(DataTypesConverter.ToString(DataType));
            sb.Append(',');
            sb.Append("LIST");

            return sb.ToString();
        }

        private ExtendedDataType(bool isViod)
            : this()
        {
            IsVoid = isViod;
        }

        private static log4net.ILog log =
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Void is built through the private constructor because the public constructors cannot set
        /// IsVoid to true.
        /// </summary>
        private static ExtendedDataType _void = new ExtendedDataType(true);
    }
}
