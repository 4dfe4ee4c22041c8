/*
 * Document form that can switch to the tab for a given mail id.
 */
namespace TalbeVia.Common.Client.Interfaces.FlexibleCardApi
{
    public interface IDocumentForm : IForm
    {
        bool SelectInstructionTab(long selectMailId);
    }
}
