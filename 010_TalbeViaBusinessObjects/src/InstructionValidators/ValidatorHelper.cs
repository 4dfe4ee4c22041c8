/*
 * Wraps the user-facing dialogs and checks that instruction validators need. Receiver access
 * problems are shown, or asked about, through the injected dialog. Plain messages and questions go
 * through BusinessLayerContext with the owner window. Both access-dialog paths first build a
 * two-column DataTable in FillTableToShow, where each receiver type title is looked up as a
 * resource keyed by the prefix plus the type string. Security state and confidentiality checks are
 * passed straight to the security context and Document.
 */
using System;
using TalbeVia.BusinessObjects.Instructions;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.ApiInterfaces;
using Talbevia.Client.CommonTypes;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Client.Interfaces;
using TalbeVia.Client.Plugins.Interfaces;
using System.Data;
using TalbeVia.CommonTypes.SubjectTypes;
using TalbeVia.GuiBase;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text;

namespace TalbeVia.BusinessObjects.InstructionValidators
{
    class ValidatorHelper : IValidatorHelper
    {
        /// <summary>
        /// Prepended to a receiver type string to form its title's resource key, so type "X" is
        /// looked up under "RecieverX".
        /// </summary>
        private const string RecieverPrefix = "Reciever";

        /// <summary>
        /// May be null; then the table-based ShowError does nothing and AskQuestionToAdd returns
        /// true without asking anyone.
        /// </summary>
        private readonly ICustomDialog _dialog;
        private readonly IWindowInfo _owner;

        public ValidatorHelper(ICustomDialog dialog, IWindowInfo owner)
        {
            _dialog = dialog;
            _owner = owner;
        }

        public void ShowError(IEnumerable<SubjectInfo> inaccessibleUsers, Dictionary<SubjectInfo, SubjectInfo> usersContainers)
        {
            ShowError(inaccessibleUsers, usersContainers, null);
        }

        public void ShowError(IEnumerable<SubjectInfo> inaccessibleUsers, Dictionary<SubjectInfo, SubjectInfo> usersContainers, string text)
        {
            if (_dialog != null)
                _dialog.ShowReceiverAccessDialog(CustomDialogTypes.DialogType.AccessListMessage, FillTableToShow(inaccessibleUsers, usersContainers), text);
        }

        public void ShowError(string message)
        {
            var result = new Interfaces.OperationResult(MessageType.Error, message);
            BusinessLayerContext.ShowUserMessage(_owner, result);
        }

        public bool AskQuestionToAdd(IEnumerable<SubjectInfo> inaccessibleUsers, Dictionary<SubjectInfo, SubjectInfo> usersContainers)
        {
            if (_dialog == null)
                return true;
            // Only a Yes result counts as consent; any other dialog result makes the method return
            // false.
            var result = _dialog.ShowReceiverAccessDialog(CustomDialogTypes.DialogType.AccessListQuestion, FillTableToShow(inaccessibleUsers, usersContainers), null);
            return result == DialogResult.Yes;
        }

        public bool AskQuestion(string question)
        {
            var result = new Interfaces.OperationResult(MessageType.Question, question);
            return BusinessLayerContext.AskUser(_owner, result);
        }

        public void ShowInaccessibleRecieverTypes(IEnumerable<string> recieverTypes)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string type in recieverTypes)
            {
                // Each title is followed by ", ", even an empty one for a type with no resource.
                // With titles A and B the builder holds "A, B, " until the trim below cuts it to
                // "A, B". An empty sequence leaves an empty list in the message.
                sb.AppendFormat("{0}, ", GetTypeTitle(type));
            }
            
            //Remove last ", "
            if (sb.Length > 2)
                sb.Length -= 2;

            // The resource string is used as a format pattern, with the joined titles filling
            // placeholder {0}.
            string fmsg = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "wrnUnaccessiblereciverTypes");
            string msg = string.Format(fmsg, sb);

            var result = new Interfaces.OperationResult(MessageType.Warning, msg);
            BusinessLayerContext.ShowUserMessage(_owner, result);
        }

        public bool SecurityEnabled()
        {
            return TalbeVia.Security.Client.SecurityContext.Current.Enabled;
        }

        public ICollection<int> CheckUsersForConfidential(ICollection<int> users)
        {
            return BusinessObjects.Document.CheckUsersForConfidential(users);
        }

        private DataTable FillTableToShow(IEnumerable<SubjectInfo> inaccessibleUsers, Dictionary<SubjectInfo, SubjectInfo> usersContainers)
        {
            DataTable dt = new DataTable();
            
            var strEmp = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "UserHeader");
            
            var strPositionWindow = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "ReceiverType");
            
            // The localized header strings serve both as column names and as the keys used to fill
            // each row, so both uses must come from these same lookups.
            dt.Columns.Add(new DataColumn(strEmp, typeof(string)));
            dt.Columns.Add(new DataColumn(strPositionWindow, typeof(string)));

            foreach (var user in inaccessibleUsers)
            {
                DataRow row = dt.NewRow();
                row[strEmp] = user.FullName;

                var recieverType = GetTypeTitle(user.Type);
                // A user found in usersContainers is described by its container instead. For
                // example, container type title T and name N give "T (N)"; otherwise the user's
                // own type title is shown.
                if (usersContainers.ContainsKey(user))
                {
                    var container = usersContainers[user];
                    recieverType = string.Format("{0} ({1})", GetTypeTitle(container.Type), container.FullName);
                }

                row[strPositionWindow] = recieverType;
                dt.Rows.Add(row);
            }

            // Marks every added row as unchanged before the table is handed to the dialog.
            dt.AcceptChanges();

            return dt;
        }

        private string GetTypeTitle(string type)
        {
            return TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", RecieverPrefix + type, string.Empty);
        }
    }
}
