using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.BusinessObjects.Base
{
    public partial class ParseDataSchema {
        /// <summary>
        /// Data sent for an object after its save: only the members found in the message are
        /// taken, the object's lists are not reset.
        /// </summary>
        public static ParseDataSchema BaseSaveDetail {
            get { return Get(ParseDataOptions.Merge); }
        }
    }
}
