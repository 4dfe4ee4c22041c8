/*
 * Lets callers suspend validation and later resume it.
 */
namespace TalbeVia.VisualControls.Interfaces
{
    public interface IValidationSupport
    {
        void SuspendValidation();

        void ResumeValidation();
    }
}
