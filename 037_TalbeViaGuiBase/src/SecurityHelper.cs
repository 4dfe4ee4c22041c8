/*
 * Turns a SecurityClientException into a user-facing message and can also show it. GetErrorResult
 * picks a message type and a resource key from the exception's ErrorCode, and for some codes adds
 * detail text and format arguments. The ShowError overloads all lead into the three-argument
 * version. That version builds the result and then chooses between a plain resource message box
 * and a details dialog.
 */
using System.Text;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.Security.Client;
using TalbeVia.Security.Client.Interfaces;

namespace TalbeVia.GuiBase
{
    public static class SecurityHelper
    {
        /// <summary>
        /// Jezeli dowolny operation zakonczy sie wyjatkiem SecurityClientException, 
        /// to funkcja ta zwraca stosownie utworzony OperationResult.
        /// </summary>
        /// <remarks>
        /// <p>Resources better to not contain any message params in order to show the natural message.</p>
        /// </remarks>
        public static OperationResult GetErrorResult(this SecurityClientException se, string defaultMessage)
        {
            // Every path of the switch, including default, assigns result, so SetResult(se) below
            // always has an object to work on.
            OperationResult result;

            switch (se.ErrorCode)
            {
                case SecurityResult.SS_RES_DISABLED:
                    // Only a null defaultMessage falls back to the key here; an empty string is
                    // kept as the message. The default branch differs: it treats an empty string
                    // like null and uses se.Message.
                    result = new OperationResult(MessageType.MessageReadonly, defaultMessage ?? "errSecurityDisabled");
                    break;

                case SecurityResult.SS_RES_CONTEXT_DYNALOAD:
                case SecurityResult.SS_RES_CERT_REPOSITORY_NOT_FOUND:
                case SecurityResult.SS_RES_CONTAINER_NOT_FOUND:
                    // Several codes share one key, and the exception message is stored as extra
                    // result text.
                    result = new OperationResult(MessageType.MessageReadonly, "errSecurityContainerNotFound");
                    result.SetResult(se.Message);
                    break;

                case SecurityResult.SS_RES_MAX_PASSWORD_TRY_EXCEEDED:
                    result = new OperationResult(MessageType.MessageReadonly, "errSecurityMaxPasswordTryExceeded");
                    break;

                case SecurityResult.SS_RES_CANCELED:
                    result = new OperationResult(MessageType.MessageReadOnlyInformation, "errSecurityCanceled");
                    break;

                case SecurityResult.SS_RES_NO_ACTIVE_KEY:
                case SecurityResult.SS_RES_CONTEXT_NO_KEY:
                    result = new OperationResult(MessageType.MessageReadonly, "errSecurityNoActiveKey");
                    result.SetResult(se.Message);
                    break;

                case SecurityResult.UserNoActiveKeyPrivate:
                    if (se.UserDetails == null)
                    {
                        result = new OperationResult(MessageType.MessageReadonly, "errSecurityNoActivePrivateKey");
                        result.SetResult(se.Message);
                    }
                    else
                    {
                        result = new OperationResult(MessageType.MessageReadonly, "errSecurityUsersNoActivePrivateKey");
                        var details = new StringBuilder();
                        var usernames = new System.Collections.Generic.List<string>();
                        // Each entry becomes one detail line, user name then value. For entries
                        // user1→A and user2→B, the details read "user1: A" and "user2: B" on
                        // separate lines, and the single format argument is "user1, user2".
                        foreach (var item in se.UserDetails)
                        {
                            string username = item.Key;
                            details.AppendLine(string.Format("{0}: {1}", username, item.Value));
                            usernames.Add(username);
                        }
                        result.SetResult(details.ToString());
                        result.AdditionalText = new object[] { string.Join(", ", usernames) };
                    }
                    break;

                case SecurityResult.SS_RES_CONTEXT_WRONG_USER_ID:
                    // The format arguments are the container's file name without its directory and
                    // the current user's name. Both are read from SecurityContext.Current at this
                    // moment.
                    result = new OperationResult(MessageType.MessageReadonly, "errSecurityContextWrongUserID") { AdditionalText = new object[] { 
                      System.IO.Path.GetFileName(SecurityContext.Current.Container), SecurityContext.Current.CurrentUserInfo.Name } };
                    break;

                case SecurityResult.SS_RES_RECURSION:
                    result = new OperationResult(MessageType.MessageReadonly, "errSecurityRecursion");
                    break;

                default:
                    result = new OperationResult(MessageType.MessageReadonly, 
                        string.IsNullOrEmpty(defaultMessage) ? se.Message : defaultMessage);
                    break;
            }

            // The exception itself is attached to every result, after the case-specific text.
            result.SetResult(se);
            return result;
        }

        /// <summary>
        /// Uses the window held by the IWindowInfo as the owner of the message.
        /// </summary>
        public static void ShowError(this SecurityClientException se, IWindowInfo windowInfo)
        {
            ShowError(se, windowInfo.Window, null);
        }

        /// <summary>
        /// Shows the message in the given window, with no default message.
        /// </summary>
        public static void ShowError(this SecurityClientException se, IWin32Window window)
        {
            ShowError(se, window, null);
        }

        /// <summary>
        /// Jezeli dowolny operation zakonczy sie wyjatkiem SecurityClientException, 
        /// to funkcja ta wyswietla stosowny komunikat.
        /// </summary>
        public static void ShowError(this SecurityClientException se, IWin32Window window, string defaultMessage)
        {
            // GetErrorResult yields only MessageReadonly or MessageReadOnlyInformation, so one of
            // the two branches below runs for every error code.
            OperationResult opr = se.GetErrorResult(defaultMessage);
            switch (opr.InfoType)
            {
                case MessageType.MessageReadonly:
                    {
                        var details = opr.GetResult<string>();
                        // Without detail text, the resource message box formats the key. With
                        // detail text, a modal DetailsMessageBox shows the looked-up message, the
                        // details and the exception.
                        if (string.IsNullOrEmpty(details))
                        {
                            ResourceMessageBox.ShowErrorFormat(window, opr.Message, opr.AdditionalText);
                        }
                        else
                        {
                            string message = TalbeViaResourceManager.Instance.GetString("MessagesGroup",
                                                                                       opr.Message, opr.AdditionalText ?? new object[] { });
                            // The using disposes the dialog once ShowDialog returns.
                            using (var dialog = new DetailsMessageBox("captionStandard", message, details, MessageBoxIcon.Error, se, true))
                                dialog.ShowDialog(window);
                        }
                    }
                    break;

                case MessageType.MessageReadOnlyInformation:
                    // Reached only for SS_RES_CANCELED, which is shown as information rather than
                    // as an error.
                    ResourceMessageBox.ShowInfoFormat(window, opr.Message, opr.AdditionalText);
                    break;
            }
        }
    }
}
