using System;
using System.Windows.Forms;

namespace TalbeVia.GuiBase
{
    /// <summary>
    /// Контролирует отображение сообщения процесса аутентификации.
    /// </summary>
    public interface IAuthenticationLogger
    {
        /// <summary>
        /// Устанавливает текст или заголовок для splash-сообщения, отображаемого на стартовой форме.
        /// </summary>
        /// <param name="resourceName">Имя строкового ресурса.</param>
        void SetSplashText(string resourceName);

        /// <summary>
        /// Overloads take resource names, not display text; the ones with args fill in a formatted
        /// message.
        /// </summary>
        void ShowError(string resourceName);
        void ShowError(string captionResourceName, string messageResourceName);
        void ShowException(Exception e);
        /// <summary>
        /// Shows error MessageBox with custom message.
        /// </summary>
        void ShowError(string resourceName, params object[] args);
        void ShowWarningOK(string captionResourceName, string resourceName);
        DialogResult ShowQuestion(string resourceName, params object[] args);

        /// <summary>
        /// Given the days left on the licence, returns how the notice should be displayed.
        /// </summary>
        MessageDisplayModes ShowLicenceExpiration(int daysLeft);
        void ShowException(string captionText, string text, string textDetails, Exception e);
    }
}
