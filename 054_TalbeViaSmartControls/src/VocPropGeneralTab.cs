/*
 * Fills a read-only general-properties panel for a vocabulary: type caption and icon, entry count,
 * whether its object type allows versions, URL, ID and comment. A caller must set the attribute
 * collection through CollectionAttribute before DisplayData runs. Without that collection,
 * DisplayData only defers to the base display. The entry count and version flag come from the
 * vocabulary lists keyed by the collection's "Name" value.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using FastReport;
using FastReport.Utils;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.VisualControls.Utils;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.GuiBase;
using TalbeVia.BusinessObjects.Local;
using Timer = System.Timers.Timer;

namespace TalbeVia.SmartControls
{
	public partial class VocPropGeneralTab : ProcessorView
	{
		private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		private ViewConstants.PropertiesObject objectType;
		private IAttributeCollection data;

		public ViewConstants.PropertiesObject TypeOfObject
		{
			set { objectType = value; }
		}
		public IAttributeCollection CollectionAttribute
		{
			set { data = value; }
		}

		protected override string LoadMode
		{
			get { return "AllAttributes"; }
		}

		protected override LoadSchema LoadSchema
		{
			get { return new LoadSchema(CommonTypes.ServerTypes.GroupAttributes.All, null, null); }
		}

		protected override Control DataControl
		{
			get { return pnlHolder; }
		}

		public VocPropGeneralTab()
		{
			InitializeComponent();
		}

		protected override void DisplayData()
		{
			// Objects that are not business objects leave the panel as it is.
			if (!(DisplayedObject is IBusinessObject))
			{
				return;
			}
			IDocumentViewDocument o = DisplayedObject;
			// With no attribute collection nothing here can be filled, so only the base display
			// runs.
			if (data == null)
			{
				base.DisplayData();
				return;
			}
			if (o is VocabularyTreeNode)
			{
				lblObjectType.Text = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", "Vocabulary");
				imgType.Image =
					TalbeViaResourceManager.Instance.GetImage("FormsGroup", "icon_vocabulary", new Size(32, 32));
			}
			// The caption is appended in quotes to the label's current text rather than replacing
			// it.
			lblObjectType.Text = lblObjectType.Text + "\"" + data.GetString("Caption") + "\"";
			IObjectList vocab = VocabulariesLists.Instance[data.GetString("Name")];
			if (vocab != null)
			{
				// When the vocabulary table has an "Actual" column, only rows marked '+' are
				// counted (10 rows with 7 marked gives 7). Otherwise every row counts.
				if (vocab._GetContent().Columns.Contains("Actual"))
				{
					txtContains.Text = vocab._GetContent().Select("Actual = '+' ").Length.ToString();
				}
				else
				{
					txtContains.Text = vocab._GetContent().Rows.Count.ToString();
				}
			}
			// The version row shows only when the option is exactly "+". The vocabulary's entity
			// type name is looked up in OBJECTTYPES, and a "VersionAllow" of "+" chooses the
			// UseVersion text. No matching row chooses NotUseVersion, and a missing vocabulary
			// leaves the text untouched.
			if (Options.GetValue("AllowVocabularyVersions") == "+")
			{
				IObjectList objTypes = VocabulariesLists.Instance["OBJECTTYPES"];
				if (vocab != null)
				{
					var filteredTypes =
						objTypes._GetContent().Select("Name= '" + vocab.ItemEntity.Type.ToString() + "'");
					bool value = false;
					if (filteredTypes.Length > 0)
					{
						value = filteredTypes[0]["VersionAllow"].ToString() == "+";
					}
					txtUseVersion.Text = value ? TalbeViaResourceManager.Instance.GetString("FormsGroup", "UseVersion") : TalbeViaResourceManager.Instance.GetString("FormsGroup", "NotUseVersion");
				}
			}
			else
			{
				pnlVersionInfoContainer.Visible = false;
			}
			ubUrl.InitializeByBusinessObject(DisplayedObject as IBusinessObject);
			txtIdentifier.Text = data.GetLong("ID").ToString();
			txtComment.Text = data.GetString("Comments");
			// The base display runs last, after every field has been filled.
			base.DisplayData();
		}
	}
}
