/*
 * Packs an ExecIntervalType and a fixed-dates flag into one integer id and unpacks it again. Each
 * property getter decodes the whole id. Each setter first reads the other property and then
 * re-encodes both, so changing one value keeps the other.
 */
namespace TalbeVia.Client.Core.Utils
{
    public struct ExecIntervalTypeBuilder
    {
        /// <summary>
        /// A default instance holds 0, which reads back as WeekdaysOnly without fixed dates.
        /// </summary>
        private int _execIntervalTypeId;

        public ExecIntervalTypeBuilder(int execIntervalTypeId)
        {
            _execIntervalTypeId = execIntervalTypeId;
        }

        public int ExecIntervalTypeId
        {
            get { return _execIntervalTypeId; }
        }

        public ExecIntervalType ExecIntervalType
        {
            get
            {
                ExecIntervalType execIntervalType;
                bool fixedExecDatesSpecified;
                DecodeExecIntervalAttribute(_execIntervalTypeId, out execIntervalType, out fixedExecDatesSpecified);
                return execIntervalType;
            } 
            set
            {
                var fixedExecDatesSpecified = FixedDatesSpecified;
                _execIntervalTypeId = EncodeExecIntervalAttribute(value, fixedExecDatesSpecified);
            }
        }

        public bool FixedDatesSpecified
        {
            get
            {
                ExecIntervalType execIntervalType;
                bool fixedExecDatesSpecified;
                DecodeExecIntervalAttribute(_execIntervalTypeId, out execIntervalType, out fixedExecDatesSpecified);
                return fixedExecDatesSpecified;
            } 
            set
            {
                var execIntervalType = ExecIntervalType;
                _execIntervalTypeId = EncodeExecIntervalAttribute(execIntervalType, value);
            }
        }

        private static int EncodeExecIntervalAttribute(ExecIntervalType type, bool fixedExecDatesSpecified)
        {
            // Mapping: WeekdaysOnly is 0 or 2, CalendarDates is 1 or 3, and any other type is 4 or
            // int.MinValue; the second value of each pair means fixed dates are set. Example: id 1
            // with FixedDatesSpecified set to true becomes 3.
            switch (type)
            {
                case ExecIntervalType.CalendarDates:
                    return fixedExecDatesSpecified ? 3 : 1;
                case ExecIntervalType.WeekdaysOnly:
                    return fixedExecDatesSpecified ? 2 : 0;
                default:
                    return fixedExecDatesSpecified ? int.MinValue : 4;
            }
        }

        private static void DecodeExecIntervalAttribute(
            int code, out ExecIntervalType type, out bool fixedExecDatesSpecified)
        {
            // Every type other than the two named ones is stored as 4 or int.MinValue, so it reads
            // back as Default.
            if (code == int.MinValue)
            {
                type = ExecIntervalType.Default;
                fixedExecDatesSpecified = true;
            }
            else if (code == 4)
            {
                type = ExecIntervalType.Default;
                fixedExecDatesSpecified = false;
            }
            else
            {
                // Every code other than 1, 3, 4 and int.MinValue decodes to WeekdaysOnly.
                // Setting Default without fixed dates is handled above and reads back as Default.
                type = (code == 1 || code == 3) ? ExecIntervalType.CalendarDates : ExecIntervalType.WeekdaysOnly;
                fixedExecDatesSpecified = (code == 2 || code == 3);
            }
        }
    }
}
