/*
 * Contract for the client's application context: exposes the WinForms context and main form,
 * switches service or normal mode, cancels authentication, starts the host and updates user data.
 */
using System.Windows.Forms;

namespace TalbeVia.Client
{
    public interface IApplicationContext
    {
        ApplicationContext WinFormsContext { get; }

        Form MainForm { get; set; }

        void GoServiceMode();
        void GoNormalMode();

        void CancelAuth();

        void RunHost(string login, string pass, string url, bool isWinAuth);
        void RunHost();

        void UpdateUserData(string login, bool isWindowsAuthentication);
    }
}
