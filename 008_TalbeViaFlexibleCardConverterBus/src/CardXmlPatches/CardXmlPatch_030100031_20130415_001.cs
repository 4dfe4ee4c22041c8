using TalbeVia.FlexibleCardConverter.BusinessLogic.Interfaces;

namespace TalbeVia.FlexibleCardConverter.BusinessLogic.CardXmlPatches
{
    /// <summary>
    /// Example patch for BUG 30100031
    /// Now patch may be always empty
    /// </summary>
    public class CardXmlPatch_030100031_20130415_001 : ICardXmlPatch
    {
        public string Apply(string xml)
        {
            // Returns the input unchanged, so applying this patch never alters a card.
            return xml;
        }
    }
}
