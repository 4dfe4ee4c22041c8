/*
 * Holds the settings handed to query code through IQueryHints. Every member is an auto-property,
 * so a new instance has SerialNumber set to zero and every flag set to false, which means no hint
 * is requested until a caller sets one.
 */
using TalbeVia.Server.DataLayer.Interfaces;

namespace TalbeVia.Server.DataLayer
{
    public sealed class QueryHints : IQueryHints
    {
        #region Реализация IQueryHints

        /// <summary>
        /// The value is stored exactly as set, with no range check.
        /// </summary>
        public int SerialNumber { get; set; }

        public bool NonParameterized { get; set; }

        public bool UpdateKeys { get; set; }

        public bool SkipRightConstraintsCheck { get; set; }

        public bool SkipRightConstraintsApply { get; set; }

        public bool SkipRangeCheck { get; set; }

        public bool ForceRightConstraints { get; set; }

        public bool ForceRangeCheck { get; set; }

        public bool ReadViaTempTable { get; set; }

        public bool SkipObjectConstraint { get; set; }

        public bool TranslateCallResultToID { get; set; }

        public bool SkipReceiversListCheck { get; set; }

        public bool SkipFullTextSearch { get; set; }

        public bool SkipSqlFilterVerification { get; set; }

        public bool CountDistinct { get; set; }

        public bool ForceStrictInheritance { get; set; }

        #endregion
    }
}
