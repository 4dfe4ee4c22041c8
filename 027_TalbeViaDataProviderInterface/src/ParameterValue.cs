/*
 * A mutable record of one method parameter for ISqlVendorHelper.CompleteMethodCall: its order,
 * type, input value, text and a has-value flag.
 */
using TalbeVia.Repository;

namespace TalbeVia.DataProvider.Interface
{
    public sealed class ParameterValue
    {
        public int Order { get; set; }

        public DataTypes Type { get; set; }

        public object InValue { get; set; }

        public string Text { get; set; }

        public bool HasValue { get; set; }
    }
}
