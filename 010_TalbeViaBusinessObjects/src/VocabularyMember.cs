/*
 * A system member-list row whose entity name comes from the row's own EntityName column instead of
 * a fixed name, and which always asks for recursive loading.
 */
using System.Data;

using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.BusinessObjects
{
    [EntityName("SYSTEMMEMBERLIST")]

    public class VocabularyMember : ViewableObject
    {
        private string entityNameVal;

        public override string EntityName
        {
            get
            {
                return entityNameVal;
            }
        }

        public VocabularyMember(DataRow objectData)
            : base(objectData, false)
        {
            // The field is set before Initialize() runs, so anything Initialize reads through
            // EntityName sees the value from the row.
            entityNameVal = CommonUtils.ConvertTo<string>(objectData["EntityName"]);

            Initialize();
        }

        protected override void AdjustRequestOptions(IRequestBuilder requestBuilder)
        {
            requestBuilder.Options |= RequestOptions.RecursiveLoad;
        }
    }
}
