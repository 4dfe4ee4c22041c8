using System.Data;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Does not derive from EventArgs; isBold is the only writable field, so handlers report their
    /// decision by setting it while row and objectType stay fixed.
    /// </summary>
    public class ValidateBoldEventArgs
    {
        /// <summary>
        /// Будет ли ячейка выделена жирным шрифтом.
        /// </summary>
        public bool isBold;

        /// <summary>
        /// Данные по строке.
        /// </summary>
        public readonly DataRow row;

        /// <summary>
        /// Тип объекта.
        /// </summary>
        public readonly string objectType;

        public ValidateBoldEventArgs(bool isBold, DataRow row, string objectType)
        {
            this.isBold = isBold;
            this.row = row;
            this.objectType = objectType;
        }
    }
}
