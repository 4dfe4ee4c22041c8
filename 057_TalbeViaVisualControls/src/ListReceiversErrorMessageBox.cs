/*
 * Shows a fixed-size dialog listing receivers that a message is not sent to, each with a localized
 * type name. The constructor turns each given business object into a DeniedReceiverInfo from its
 * Name and ObjectName attributes and keeps the result in DeniedReceivers. The Load handler then
 * localizes the caption, button, label, icon and column headers and binds that list to the grid's
 * binding source, so the list must be assigned before the form is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalbeVia.GuiBase;

namespace TalbeVia.VisualControls
{
    public partial class ListReceiversErrorMessageBox : LocalizableForm
    {
        /// <summary>
        /// Row type for the grid; its property names Receiver and ReceiverType match the FieldName
        /// of the two grid columns, so renaming either property breaks the binding.
        /// </summary>
        public class DeniedReceiverInfo
        {

            //Қабул қилувчиларнинг турлари ва уларнинг
            //мос номлари
            protected static Dictionary<string, string> ReceiverTypes;


            /// <summary>
            /// Runs once, before the type is first used, so the localized names come from whatever
            /// culture the resource manager uses at that moment; keys are upper-case and must be
            /// unique, because Dictionary.Add throws on a duplicate key.
            /// </summary>
            static DeniedReceiverInfo()
            {
                ReceiverTypes = new Dictionary<string, string>();
                ReceiverTypes.Add("USER", GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "UserTypeName"));
                ReceiverTypes.Add("ROLE", GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "RoleTypeName"));
                ReceiverTypes.Add("DEPARTMENT", GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "DepartmentTypeName"));
                ReceiverTypes.Add("CITIZEN", GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "CitizenTypeName"));
                ReceiverTypes.Add("ORGANIZATION", GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "OrganizationTypeName"));
                ReceiverTypes.Add("SENDINGGROUPORGPARTNER", GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "OrganizationDeliveryGroup"));
                ReceiverTypes.Add("PRIVATESENDINGGROUPORGPARTNER", GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "PrivateOrganizationsGroup"));
                ReceiverTypes.Add("SENDINGGROUPPARTNER", GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "CitizensGroup"));
                ReceiverTypes.Add("PRIVATESENDINGGROUPPARTNER", GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "PrivateCitizensGroup"));
                ReceiverTypes.Add("SENDINGGROUPDEPARTMENT", GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "DepartmentsGroup"));
                ReceiverTypes.Add("PRIVATESENDINGGROUPDEPARTMENT", GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "PrivateDepartmentsGroup"));
                ReceiverTypes.Add("GROUPUSER", GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "UserDeliveryGroup"));
                ReceiverTypes.Add("PERSONALGROUPUSER", GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "PrivateUsersGroup"));
            }

            public string Receiver { get; set; }

            //Қабул қилувчилар типларининг номлари
            private string _receiverType { get; set; }

            public string ReceiverType
            {
                get 
                {
                    return _receiverType;
                }
                set 
                { 
                    // Stores the display name, not the code: setting "role" upper-cases to ROLE
                    // and stores the localized role name, while an unknown code stores the
                    // TypeNotFound text instead. The value must not be null, since ToUpper is
                    // called on it, and the getter never gives back the original code.
                    _receiverType = ReceiverTypes.Keys.Contains(value.ToUpper()) ? 
                        ReceiverTypes[value.ToUpper()] : GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "TypeNotFound");
                }
            }
        }

        /// <summary>
        /// Клиентга юборилмайдиган ёки юбориш хуқуқи бўлмаган қабул
        /// қилувчилар ҳақида хабар берувчи ойна
        /// </summary>
        /// <param name="receivers">Қабул қилувчилар рўйхати</param>
        /// <param name="oddReceiversIds">Юборилмайдиганлари рўйхати</param>
        public ListReceiversErrorMessageBox(List<BusinessObjects.Interfaces.IRecieverInfo> receivers, List<BusinessObjects.Interfaces.IBusinessObject> oddReceiversIds)
        {
            //Иниализируем всё на форме
            InitializeComponent();
            InitializeForm();
            // When the object list is null, DeniedReceivers stays null and that null is what the
            // Load handler later binds.
            if (oddReceiversIds != null) DeniedReceivers = (from r in oddReceiversIds select
                                                                new DeniedReceiverInfo
                                                                {
                                                                    Receiver = r.Attributes.GetString("Name"),
                                                                    ReceiverType = r.Attributes.GetString("ObjectName")
                                                                }).ToList();

        }

        /// <summary>
        /// Юбориш мумкин бўлмаган ёки руҳсат берилмаган қабул
        /// қилувчилар рўйхати
        /// </summary>
        protected List<DeniedReceiverInfo> DeniedReceivers;

        //выбор языка при загрузке формы
        private void ListReceiversErrorMessageBoxLoad(object sender, EventArgs e)
        {
            //Иниализируем всё на форме
            Text = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "captionSendingMessage");
            simpleButtonOk.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "btnOK");
            lblMessage.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("MessagesGroup", "wrnListDeniedReceivers");
            picWarning.Image = GuiBase.TalbeViaResourceManager.Instance.GetImage("FormsGroup", "Warning", 32);
            colReceiver.Caption = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "colReceiver");
            colReceiverType.Caption = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "colReceiverType");
            // Replaces the design-time DataSource of typeof(DeniedReceiverInfo), which only
            // supplied the column schema; ResetBindings(false) makes the grid reread the rows,
            // with false meaning the schema itself has not changed.
            bsDeniedReceivers.DataSource = DeniedReceivers;
            bsDeniedReceivers.ResetBindings(false);
        }
    }
}
