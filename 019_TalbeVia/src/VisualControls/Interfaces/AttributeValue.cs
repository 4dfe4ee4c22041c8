using System;

namespace TalbeVia.VisualControls.Interfaces
{
    /// <summary>
    /// Возвращаемое значение при вызове GetValue и SetValue. Используется поскольку в аттрибуте и в контроле могут храниться различные величины.
    /// Предназначено для усложнения стуктуры в последующих версиях (в частности для повышения производительности). Задействуйте его полное потенциал.
    /// </summary>
    public struct AttributeValue
    {
        /// <summary>
        /// Значение, записанное в атрибуте
        /// </summary>
        public readonly object PhysicalValue;

        /// <summary>
        /// Значение, записанное в контроле
        /// </summary>
        public readonly object DisplayableValue;

        /// <summary>
        /// Альтернативный текст, записанный в контроле
        /// </summary>
        public readonly string AdvancedText;

        /// <summary>
        /// Конструтор
        /// </summary>
        /// <param name="value">Значения, записанные в контроле и в атрибуте совпадают</param>
        public AttributeValue(object value)
        {
            // The same object serves as both the stored and the displayed value.
            PhysicalValue = value;
            DisplayableValue = value;
            // A null value gives an empty string, so AdvancedText is never null from this
            // constructor.
            AdvancedText = DisplayableValue != null ? DisplayableValue.ToString() : String.Empty;
        }

        /// <summary>
        /// Конструтор
        /// </summary>
        /// <param name="physVal">Физическое значение, записанное в аттрибуте</param>
        /// <param name="displVal">Отображаемое на атрибуте значение значение</param>
        public AttributeValue(object physVal, object displVal)
        {
            PhysicalValue = physVal;
            DisplayableValue = displVal;
            AdvancedText = DisplayableValue != null ? DisplayableValue.ToString() : String.Empty;
        }

        /// <summary>
        /// Конструтор
        /// </summary>
        /// <param name="physVal">Физическое значение, записанное в аттрибуте</param>
        /// <param name="displVal">Отображаемое на атрибуте значение значение</param>
        /// <param name="advancedText">Текст, который кроме всего прочего не записывается в кэш</param>
        public AttributeValue(object physVal, object displVal, string advancedText)
        {
            PhysicalValue = physVal;
            DisplayableValue = displVal;
            // Stored as given, so a null advancedText stays null, unlike in the other
            // constructors.
            AdvancedText = advancedText;
        }

        /// <summary>
        /// Возвращает <see cref="System.String">String</see>, представляющую текущий объект.
        /// </summary>
        /// <returns>
        /// „описание объекта“.
        /// </returns>
        public override string ToString()
        {
            // Uses the displayed value, not AdvancedText, e.g. (5, "five", "x") prints "five".
            if (DisplayableValue == null) return String.Empty;

            return DisplayableValue.ToString();
        }

        /// <summary>
        /// Определает равество двух AttribureValue
        /// </summary>
        /// <param name="obj">Сравниваемый объект</param>
        /// <returns>Признак равенства физических значений</returns>
        public override bool Equals(object obj)
        {
            // Only PhysicalValue is compared; values that differ only in display or text are
            // equal.
            if (obj is AttributeValue)
            {
                AttributeValue val = (AttributeValue)obj;
                if (PhysicalValue == null) return val.PhysicalValue == null;
                return PhysicalValue.Equals(val.PhysicalValue);
            }
            return false;
        }

        /// <summary>
        /// Получает хэш-код для текущего объекта.
        /// </summary>
        /// <returns>
        /// Хэш-код для текущего объекта.
        /// </returns>
        public override int GetHashCode()
        {
            // Hashes only PhysicalValue so that it matches Equals; null gives 0.
            if (PhysicalValue == null) return 0;
            return PhysicalValue.GetHashCode();
        }
    }
}
