/*
 * Holds command properties as a name-to-string dictionary. Typed setters turn values into strings,
 * and typed getters parse them back, returning null when the name is absent or its stored value is
 * null.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace TalbeVia.DocumentServer.Client.Utils
{
    public class CommandProperties
    {
        protected internal Dictionary<string, string> Props = new Dictionary<string, string>();

        /// <summary>
        /// For numDigits 3 this builds the format "{0:0.000}", so 1.5 becomes "1.500" under a
        /// culture with a dot separator; the separator follows the current culture, as does
        /// Double.Parse in the getter.
        /// </summary>
        private string FormatDoubleValue(double value, int numDigits)
        {
            if (numDigits < 1) throw new ArgumentException("Количество знаков после запятой не должно быть меньше 1");
            var buf = new StringBuilder("{0:0.");
            for (int i = 0; i < numDigits; i++) buf.Append('0');
            buf.Append('}');
            string result = String.Format(buf.ToString(), value);
            return result;
        }

        public void SetStringValue(string name, string value)
        {
            Props[name] = value;
        }

        /// <summary>
        /// Stored as an OLE Automation date, a double counting days, written with 15 decimal
        /// places.
        /// </summary>
        public void SetDateTimeValue(string name, DateTime value)
        {
            double val = value.ToOADate();
            SetDoubleValue(name, val);
        }

        public void SetDoubleValue(string name, double value)
        {
            string val = FormatDoubleValue(value, 15);
            SetStringValue(name, val);
        }

        public void SetBoolValue(string name, bool value)
        {
            Props[name] = value ? "True" : "False";
        }

        public void SetIntValue(string name, int value)
        {
            Props[name] = value.ToString();
        }

        public string GetStringValue(string name)
        {
            string result = null;
            Props.TryGetValue(name, out result);
            return result;
        }

        /// <summary>
        /// Parsing uses Boolean.Parse, Double.Parse or Int32.Parse, so a value that is present but
        /// malformed throws FormatException rather than returning null; the same holds for the
        /// double and int getters.
        /// </summary>
        public bool? GetBoolValue(string name)
        {
            string stringValue = null;
            Props.TryGetValue(name, out stringValue);
            return stringValue != null ? (bool?)Boolean.Parse(Props[name]) : null;
        }

        public double? GetDoubleValue(string name)
        {
            string stringValue = null;
            Props.TryGetValue(name, out stringValue);
            return stringValue != null ? (double?)Double.Parse(Props[name]) : null;
        }

        public int? GetIntValue(string name)
        {
            string stringValue = null;
            Props.TryGetValue(name, out stringValue);
            return stringValue != null ? (int?)Int32.Parse(Props[name]) : null;
        }
    }
}
