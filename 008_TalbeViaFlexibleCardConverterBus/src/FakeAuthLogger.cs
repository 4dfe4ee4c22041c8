/*
 * Fills both authentication-logger interfaces with methods that do nothing, so splash text,
 * errors, warnings and exceptions sent to it are dropped without being shown.
 */
using System.Windows.Forms;
using TalbeVia.GuiBase;

namespace TalbeVia.FlexibleCardConverter.BusinessLogic
{
    using System;
    using Designer.Interfaces;

    public class FakeAuthLogger : IAuthenticationLogger, TalbeVia.GuiBase.IAuthenticationLogger
    {
        #region IAuthenticationLogger Members

        public void SetSplashMessage(String message)
        {

        }

        public void SetSplashText(String resourceName)
        {

        }

        public void ShowError(String resourceName)
        {
            
        }

        public void ShowError(String captionResourceName, String messageResourceName)
        {
            
        }

        public void ShowException(Exception e) {}

        public void ShowError(String resourceName, params Object[] args)
        {
            
        }

        public void ShowWarningOK(string captionResourceName, string resourceName)
        {

        }

        /// <summary>
        /// Unlike the message methods, this one throws, so a caller that asks a question through
        /// this logger fails instead of getting an answer.
        /// </summary>
        public DialogResult ShowQuestion(string resourceName, params object[] args)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Also throws, so a licence-expiration check routed here gets no display mode.
        /// </summary>
        public TalbeVia.GuiBase.MessageDisplayModes ShowLicenceExpiration(int daysLeft)
        {
            throw new NotImplementedException();
        }

        public void ShowException(string captionText, string text, string textDetails, Exception e) { }

        #endregion
    }
}
