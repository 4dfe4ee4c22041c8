/*
 * Carries wait-form settings and forwards commands to the form. PerformStep, CloseWaitForm,
 * EnableCancelButton and HideWaitForm each raise an internal event, which only code in this
 * assembly can subscribe to. Code in other assemblies can drive the form through these methods
 * without a reference to it.
 */
using System;

namespace TalbeVia.SmartControls
{
    public class WaitingFormParameters
    {
        #region Events

        internal event Action PerformStepEvent;
        internal event Action CloseWaitFormEvent;
        internal event Action<bool> EnableCancelBtnEvent;
        internal event Action<bool> HideWaitFormEvent;

        #endregion

        #region Properties

        public bool ShowCancelButton { get; set; }

        public string MainTextResource { get; set; }

        public string SubTextResource { get; set; }

        public bool IsEmptySubText { get; set; }

        public string FormCaption { get; set; }

        public bool FinitenessProgress { get; set; }

        public int MaxValue { get; set; }

        public Action CancelCallback { get; set; }

        #endregion

        #region Publics

        public void PerformStep()
        {
            // The delegate is copied to a local first, so an unsubscription on another thread
            // between the null check and the call cannot cause a NullReferenceException. With no
            // subscribers the call does nothing; the other three methods follow the same pattern.
            var d = PerformStepEvent;
            if (d != null) d();
        }

        public void CloseWaitForm()
        {
            var d = CloseWaitFormEvent;
            if (d != null) d();
        }

        public void EnableCancelButton(bool enable)
        {
            var d = EnableCancelBtnEvent;
            if (d != null) d(enable);
        }

        public void HideWaitForm(bool hide)
        {
            var d = HideWaitFormEvent;
            if (d != null) d(hide);
        }

        #endregion
    }
}
