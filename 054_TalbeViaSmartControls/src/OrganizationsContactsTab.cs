/*
 * Shows an organization's linked persons in a grid and lets the user pick an unlinked person,
 * create a new one or open one on its card, keeping the organization's CITIZENS list in step with
 * each person's OrgID. The constructor binds the grid to that list and looks up the person
 * vocabulary used for creation. The buttons then work through OpenCard or a selection dialog.
 * OpenCard waits for the card's FormClosed event to update the list, comparing the person's OrgID
 * and ID before and after editing. A checkbox switches a StateID row filter, which is first
 * applied on the grid's first change event.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using TalbeVia.VisualControls.Interfaces;
using log4net;

namespace TalbeVia.SmartControls
{
	///<summary>
	///Контрол для страницы организации веб-карточки, содержащий список физических лиц.
	///</summary>
	public class OrganizationsContactsTab : LocalizableControl
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private ObjectListSupplier _organization;
		/// <summary>
		/// The organization's CITIZENS list shown in the grid; when a card closes, its content
		/// table is edited directly.
		/// </summary>
		private IModifiableList _contacts;
		private IModifiableList _sourceContacts;

		private System.ComponentModel.IContainer components;
		private DevExpress.XtraEditors.SimpleButton _buttonAdd;
		private DevExpress.XtraEditors.SimpleButton _buttonCreate;
		private DevExpress.XtraEditors.SimpleButton _buttonOpen;
		private CheckBox cbShowCloseObj;
		private ObjectListGridView _citizensGridView;

		///<summary>
		///Конструктор.
		///</summary>
		public OrganizationsContactsTab()
		{
			InitializeComponent();

			InitializeControls();
		}

		///<summary>
		///Конструктор.
		///<param name="organization">Организация.</param>
		///</summary>
		public OrganizationsContactsTab(IBusinessObject organization)
			: this()
		{
			// Any business object that is not an ObjectListSupplier, null included, is rejected
			// with a logged exception.
			_organization = organization as ObjectListSupplier;
			if (_organization == null)
			{
				throw new LoggedArgumentException("Передан параметр не того типа, который ожидался. Ожидается IObjectListContainer.", log);
			}

			// Subscribed before the grid is bound and refreshed below; the handler removes itself
			// after its first call.
			_citizensGridView.GridChanged += OnCitizensGridViewGridChanged;

			_contacts = _organization["CITIZENS"] as IModifiableList;

			var sourceListNames = VocabulariesLists.Instance.GetVocabulriesNamesByEntityNames(new[] { "CITIZEN" });
			// The source vocabulary is taken only when exactly one name matches; with zero or
			// several, _sourceContacts stays null and the Create button does nothing.
			if (sourceListNames.Count == 1)
			{
				_sourceContacts = VocabulariesLists.Instance[sourceListNames[0]] as IModifiableList;
			}

			_citizensGridView.DisplayedObject = _contacts;
			_citizensGridView.NoElementsStub.Name = "lblNoElements";
			_citizensGridView.RefreshData();
		}

		///<summary>
		///Инициализация строковых ресурсов.
		///</summary>
		private void InitializeControls()
		{
			cbShowCloseObj.Text = "Отображать закрытые физические лица";

			InitializeButton(_buttonAdd, "btnAddOrganizationContacts", "Выбрать физическое лицо");
			InitializeButton(_buttonCreate, "btnCreateOrganizationContacts", "Создать физическое лицо");
			InitializeButton(_buttonOpen, "btnOpenOrganizationContacts", "Открыть физическое лицо");
		}

		/// <summary>
		/// Gives each tool button the same flat, transparent look, an image looked up by
		/// resourceName in the FormsGroup resources, and the given tooltip.
		/// </summary>
		private void InitializeButton(DevExpress.XtraEditors.SimpleButton button, String resourceName, String toolTip)
		{
			button.BackgroundImageLayout = ImageLayout.Center;
			button.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
			button.Appearance.BackColor = System.Drawing.Color.Transparent;
			button.Appearance.Options.UseBackColor = true;
			button.BackgroundImage = TalbeViaResourceManager.Instance.GetImage("FormsGroup", resourceName, 16);
			button.ToolTip = toolTip;
		}

		/// Открывает на форме редактирования
		private void OpenCard(IStorable citizen)
		{
			if (citizen == null)
			{
				return;
			}

			// Cards open only through the window manager of the hosting vocabulary-entry form;
			// hosted anywhere else, opening does nothing.
			var vocEntryCard = ParentForm as IVocabularyEntryCard;
			if (vocEntryCard == null)
			{
				return;
			}

			// The ID is saved before editing so the row can still be found afterwards, even if
			// saving gives the person a new ID.
			Guid oldID = citizen.Attributes.GetGuid("ID");

			var form = vocEntryCard.WindowManagerRef.OpenCard(citizen);
			// The list is reconciled only after the card closes, because editing may change OrgID
			// or ID; if neither changed and the row exists, nothing happens.
			form.FormClosed += (sender, args) =>
			{
				Guid orgID = citizen.Attributes.GetGuid("OrgID");
				DataRow hasRow = null;
				DataTable contentTable = _contacts._GetContent();
				hasRow = contentTable.Rows.FindEx(oldID);
				bool exists = hasRow != null;
				Guid newID = citizen.Attributes.GetGuid("ID");

				// Example: a person carrying this organization's OrgID with no row yet is added on
				// close; a person whose OrgID now differs loses its row.
				if (orgID == _organization.UID && !exists)
				{
					_organization.AddToList("CITIZENS", citizen);
				}
				else if (orgID != _organization.UID && exists)
					contentTable.Rows.Remove(hasRow);
				else if (newID != oldID && exists && orgID == _organization.UID)
				{
					// If saving gave the person a new ID, the row under the old ID is removed and
					// the object is added again.
					contentTable.Rows.Remove(hasRow);
					_organization.AddToList("CITIZENS", citizen);
				}
			};
		}

		/// Накладывает фильтр на список физ. лиц
		private void ApplyGridFilter()
		{
			// When checked, only rows with StateID 5 are shown; when unchecked, every other row is
			// shown.
			String constraint;
			// закрытие
			if (cbShowCloseObj.Checked)
				constraint = "StateID = 5";
			else
				constraint = "StateID <> 5";
			_citizensGridView.RowFilter = constraint;
			_citizensGridView.RefreshData();
		}

		private void OnCitizensGridViewGridChanged(object sender, EventArgs e)
		{
			// After this first call, the filter changes only when the checkbox does.
			_citizensGridView.GridChanged -= OnCitizensGridViewGridChanged;
			ApplyGridFilter();
		}

		private void OnButtonOpenClick(object sender, EventArgs e)
		{
			// A missing selection, or one that is not IStorable, becomes null, and OpenCard
			// ignores it.
			OpenCard(_citizensGridView.SelectedObject as IStorable);
		}

		private void OnButtonCreateClick(object sender, EventArgs e)
		{
			IBusinessObject newMan = null;
			if (_sourceContacts == null)
			{
				return;
			}
			try
			{
				// Access rights may refuse creation; the user then sees the errNoRightsVocCreate
				// message and no card opens.
				newMan = _sourceContacts.CreateNewObject();
			}
			catch (AccessDeniedException)
			{
				ResourceMessageBox.ShowError(this, "errNoRightsVocCreate");
				return;
			}

			// атирбут организации
			newMan.Attributes["OrgID"] = _organization.UID;
			// OrgID is set before the card opens, so on close the FormClosed check sees this
			// organization with no row and adds the person to the list.
			OpenCard(newMan as IStorable);
		}

		private void OnButtonAddClick(object sender, EventArgs e)
		{
			var vocEntryCard = ParentForm as IVocabularyEntryCard;
			if (vocEntryCard == null)
			{
				return;
			}

			IObjectListBase citizenVocabulary = VocabulariesLists.Instance["CITIZENS"];
			IAttribute orgAttr = citizenVocabulary.ItemEntity.GetAttribute("OrgID");
			// Restricts the selection dialog to persons whose OrgID is null, so only persons not
			// yet linked to an organization can be chosen.
			AttributeConstraint constraint = new AttributeConstraint(ConstraintOperations.IsNull, orgAttr, null, false, false);

			// форма выбора объекта из справочника
			using (var form = vocEntryCard.OpenSelectObjectsForm("CITIZEN", constraint))
			{
				if (((Form)form).ShowDialog(this) == DialogResult.OK)
				{
					// Only the first selected key is used, even if the dialog returned several.
					var citizen = ObjectManager.Instance.GetBusinessObject(new CompoundKey(form.SelectedReceivers.Keys.First()["ID"]), "CITIZEN");
					citizen.LoadGeneric(TalbeVia.CommonTypes.ServerTypes.GroupAttributes.NameFullSurnameAll);

					// Checked again after loading, so a person linked elsewhere since the dialog
					// opened is left alone. The list gains the person only when Store reports
					// success.
					if (citizen.Attributes.GetGuid("OrgID") == Guid.Empty)
					{
						citizen.Attributes["OrgID"] = _organization.UID;
						if (((IStorable)citizen).Store() == StoreResult.Succeed)
							_organization.AddToList("CITIZENS", citizen);
					}
				}
			}
		}

		private void OnShowCloseObjCheckedChanged(object sender, EventArgs e)
		{
			ApplyGridFilter();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Places three 26x23 buttons in a column at x 686 (y 29, 60, 91) beside a grid that fills
		/// the rest of the tab and stretches with it.
		/// </summary>
		private void InitializeComponent()
		{
			_buttonAdd = new DevExpress.XtraEditors.SimpleButton();
			_buttonCreate = new DevExpress.XtraEditors.SimpleButton();
			_buttonOpen = new DevExpress.XtraEditors.SimpleButton();
			_citizensGridView = new ObjectListGridView();
			cbShowCloseObj = new CheckBox();
			SuspendLayout();
			// 
			// _buttonAdd
			// 
			_buttonAdd.Location = new System.Drawing.Point(686, 29);
			_buttonAdd.Name = "_buttonAdd";
			_buttonAdd.Size = new System.Drawing.Size(26, 23);
			_buttonAdd.TabIndex = 0;
			_buttonAdd.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			_buttonAdd.Click += OnButtonAddClick;
			// 
			// _buttonCreate
			// 
			_buttonCreate.Location = new System.Drawing.Point(686, 60);
			_buttonCreate.Name = "_buttonCreate";
			_buttonCreate.Size = new System.Drawing.Size(26, 23);
			_buttonCreate.TabIndex = 0;
			_buttonCreate.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			_buttonCreate.Click += OnButtonCreateClick;
			// 
			// _buttonOpen
			// 
			_buttonOpen.Location = new System.Drawing.Point(686, 91);
			_buttonOpen.Name = "_buttonOpen";
			_buttonOpen.Size = new System.Drawing.Size(26, 23);
			_buttonOpen.TabIndex = 0;
			_buttonOpen.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			_buttonOpen.Click += OnButtonOpenClick;
			// 
			// _citizensGridView
			// 
			_citizensGridView.Location = new System.Drawing.Point(5, 26);
			_citizensGridView.Name = "_citizensGridView";
			_citizensGridView.Size = new System.Drawing.Size(676, 429);
			_citizensGridView.DisabledGroupBox = true;
			_citizensGridView.AllowGrouping = false;
			_citizensGridView.StatusBarVisible = false;
			_citizensGridView.NeedApplyFilters = true;
			_citizensGridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			_citizensGridView.HasBlank = true;
			_citizensGridView.TabIndex = 1;
			// 
			// cbShowCloseObj
			// 
			cbShowCloseObj.Location = new System.Drawing.Point(8, 7);
			cbShowCloseObj.Name = "cbShowCloseObj";
			cbShowCloseObj.Text = "cbShowCloseObj";
			cbShowCloseObj.AutoSize = true;
			cbShowCloseObj.CheckedChanged += OnShowCloseObjCheckedChanged;
			// 
			// OrganizationsContactsTab
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(_buttonAdd);
			Controls.Add(_buttonCreate);
			Controls.Add(_buttonOpen);
			Controls.Add(_citizensGridView);
			Controls.Add(cbShowCloseObj);
			Name = "OrganizationsContactsTab";
			Size = new System.Drawing.Size(720, 460);
			Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			ResumeLayout(false);
		}
	}
}
