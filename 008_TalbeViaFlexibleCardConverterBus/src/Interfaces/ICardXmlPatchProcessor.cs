/*
 * Applies patches to one card's XML text and returns the patched text.
 */
namespace TalbeVia.FlexibleCardConverter.BusinessLogic.Interfaces
{
    public interface ICardXmlPatchProcessor
    {
        string ApplyPatches(string cardXml);
    }
}
