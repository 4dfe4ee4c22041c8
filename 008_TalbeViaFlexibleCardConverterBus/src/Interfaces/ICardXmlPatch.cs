/*
 * One patch: takes card XML text and returns the changed text.
 */
namespace TalbeVia.FlexibleCardConverter.BusinessLogic.Interfaces
{
    public interface ICardXmlPatch
    {
        string Apply(string xml);
    }
}
