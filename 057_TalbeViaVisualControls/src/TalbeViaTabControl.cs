/*
 * Subclasses the DevExpress XtraTabControl so that its page collection is a
 * TalbeViaTabPageCollection, whose CreatePage produces TalbeViaTabPage objects; pages created by
 * that collection therefore carry the custom type. The control also exposes itself through Control
 * and a constant empty ControllerType, both hidden from the designer. It re-declares TabPages and
 * SelectedTabPage only to set their designer serialization: page contents are written out, while
 * the selection is not persisted.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using DevExpress.XtraTab;
using DevExpress.XtraTab.Buttons;
using DevExpress.XtraTab.ViewInfo;

namespace TalbeVia.VisualControls
{
    // Слегка модифицированный XtraTabControl
    // Нужно для того, чтобы создавать вкладки пользователя
    public partial class TalbeViaTabControl : DevExpress.XtraTab.XtraTabControl
    {
        public TalbeViaTabControl()
        {
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Основные свойства")]
        [Browsable(false)]
        [DisplayName("Элемент управления")]
        public System.Windows.Forms.Control Control
        {
            // Returns the tab control itself.
            get { return this; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string ControllerType
        {
            // Always an empty string; the setter discards assignments.
            get { return ""; }
            set { }
        }

        /// <summary>
        /// This is why the subclass exists: a custom collection makes pages created through the
        /// collection, including in the designer, into TalbeViaTabPage instances.
        /// </summary>
        protected override XtraTabPageCollection CreateTabCollection()
        {
            return new TalbeViaTabPageCollection(this);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("Behavior")]
        [Description("Provides access to the tab control's page collection.")]
        public override XtraTabPageCollection TabPages
        {
            // Content serialization makes the designer emit code for each page in the collection
            // rather than a single property assignment.
            get { return base.TabPages; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override XtraTabPage SelectedTabPage
        {
            get
            {
                // Hidden from serialization, so the selected page is not saved by the designer;
                // get and set pass through to the base.
                return base.SelectedTabPage;
            }
            set
            {
                base.SelectedTabPage = value;
            }
        }
    }


    [System.ComponentModel.ListBindable(false)]
    public class TalbeViaTabPageCollection : XtraTabPageCollection
    {
        public TalbeViaTabPageCollection(XtraTabControl tabControl)
            : base(tabControl)
        {
        }

        /// <summary>
        /// Called by the base collection whenever it creates a page itself, so those pages become
        /// TalbeViaTabPage.
        /// </summary>
        protected override XtraTabPage CreatePage()
        {
            return new TalbeViaTabPage();
        }

        public void AddRange(TalbeViaTabPage[] pages)
        {
            // Adds pages one by one through Add, in array order; a null array throws when
            // enumerated.
            foreach (TalbeViaTabPage page in pages)
            {
                Add(page);
            }
        }
    }


    /// <summary>
    /// Adds no members; it exists so pages have a distinct type that the collection above produces.
    /// </summary>
    public class TalbeViaTabPage : XtraTabPage
    {
        public TalbeViaTabPage()
        { }
    }
}
