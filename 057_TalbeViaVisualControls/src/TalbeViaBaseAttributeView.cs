using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using DevExpress.LookAndFeel.Helpers;
using DevExpress.XtraEditors;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.VisualControls.Interfaces.TypeConverters;
using TalbeVia.VisualControls.TypeEditors;
using TalbeVia.VisualControls.Utils;

namespace TalbeVia.VisualControls
{
    /// <summary>
    /// Base for controls that show one data member of a business object. Derived classes must
    /// override CanDisplayAttribute before a non-null Attribute can be set, and ChangeEditMode
    /// before EditMode can change, because the base versions throw.
    /// </summary>
    public class TalbeViaBaseAttributeView: XtraUserControl, IAttributeViewInternal
    {
        #region Poperty Definitions
        /// <summary>
        /// Managed to COM dispose for caches
        /// </summary>
        private DisposableList _toDispose;

        private IApplication _application;
        private IVisualControlsFactory _factory;

        #region Readonly Feature
        private bool editModeVal;

        private bool readOnlyVal;

        private bool sendIfReadOnlyVal;

        private string controllerTypeVal;

        private IDataMember attrRef = null;

        private bool requiredAttrVal;

        private string requiredAttrNameVal;

        private int maxLengthVal;

        private IViewableObject businessObject;

        /// <summary>
        /// The callback writes a restored image back through BackgroundImage on the control passed
        /// to SetBytes or SetString.
        /// </summary>
        private readonly ImageConverter imageSaver = new ImageConverter((c, i) => { c.BackgroundImage = i; });

        protected DisposableList BusinessObjectSubscriptions { get; private set; }

        #endregion
        #endregion

        public TalbeViaBaseAttributeView()
        {
            InitializeComponent();

            BusinessObjectSubscriptions = new DisposableList();
            // Registering the subscription list here means it is disposed along with the control.
            ToDispose.Add(BusinessObjectSubscriptions);
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            Appearance.BackColor = System.Drawing.Color.Transparent;
            Appearance.Options.UseBackColor = true;
            Name = "TalbeViaBaseAttributeView";

            ResumeLayout(false);
        }

        private bool webVisibility = true;

        public bool WebVisibility
        {
            get { return webVisibility; }
            set { webVisibility = value; }
        }

        #region IAttributeView Members

        public virtual bool ValidateData()
        {
            return true;
        }

        public virtual void SuspendValidation()
        {
            //do nothing
        }

        public virtual void ResumeValidation()
        {
            //do nothing
        }

        #region Properties

        [Editor(typeof(AttributeEditor), typeof(UITypeEditor))]
        [Category("Основные свойства")]
        [DisplayName("Реквизит")]
        public virtual IDataMember Attribute
        {
            get
            {
                return attrRef;
            }
            // A null value always clears the member. A member the control cannot display is
            // ignored, and the previous value stays. A member that cannot be edited forces the
            // control into read-only mode.
            set
            {
                if (value == null)
                {
                    attrRef = null;
                    return;
                }
                if (!CanDisplayAttribute(value))
                {
                    return;
                }
                attrRef = value;
                if (!CanEditAttribute(attrRef))
                {
                    ReadOnly = true;
                }
            }
        }

        /// <summary>
        /// Получаем имя сущности ивнтроспекции, которой принадлежит реквизит
        /// </summary>
        /// <returns></returns>
        public string GetAttributeEntityName()
        {
            // Checks run in this order, so an object that implements several of these interfaces
            // takes the first match. Any other kind of member throws.
            if (Attribute is IChild)
            {
                return ((IChild)Attribute).Entity.Name;
            }

            if (Attribute is IReferenceAttribute)
            {
                return ((IReferenceAttribute)Attribute).Entity.Name;
            }

            if (Attribute is ILinkedAttribute)
            {
                return ((ILinkedAttribute)Attribute).SourceReference.Entity.Name;
            }

            if (Attribute is IDetailAttribute)
            {
                return ((IDetailAttribute)Attribute).SourceChild.Entity.Name;
            }

            throw new NotImplementedException();
        }


        [Category("Основные свойства")]
        [DisplayName("Значение")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual AttributeValue Value
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public virtual void Initialize(bool editMode)
        {
            //do nothing
        }

        [Category("Основные свойства")]
        [DisplayName("Элемент управления")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Control Control
        {
            get { return this; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Основные свойства")]
        [Browsable(false)]
        public virtual IAttributeControllerFactory ControllerType
        {
            get
            {
                return ControllerFactory.Current.AttributeChoiceViewController;
            }

            set
            {
                //do nothing
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual IController Controller { get; set; }

        #endregion

        #region IAttributeControlProps Members
        
        [Browsable(false)]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IViewableObject BusinessObject
        {
            get
            {
                return businessObject;
            }
            set
            {
                businessObject = value;
            }
        }

        [Browsable(false)]
        [DisplayName("Режим редактирования")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Основные свойства")]
        public virtual bool EditMode
        {
            get
            {
                return editModeVal;
            }
            set
            {
                // A read-only control never leaves its current edit state through this setter.
                if (ReadOnly)
                    return;

                editModeVal = value;
                ChangeEditMode(value);
            }
        }

        [Category("Основные свойства")]
        [DisplayName("Только чтение")]
        public virtual bool ReadOnly
        {
            get
            {
                return readOnlyVal;
            }
            set
            {
                // Order matters here. EditMode is cleared before readOnlyVal is set, and
                // readOnlyVal is reset before EditMode is set, because the EditMode setter returns
                // early while ReadOnly is true. A non-editable Attribute keeps the control
                // read-only even when false is assigned.
                if (value || (Attribute != null && !CanEditAttribute(Attribute)))
                {
                    log.DebugFormat("ReadOnly,set: value {0}, attribute {1}", value, Attribute);

                    EditMode = false;
                    readOnlyVal = true;
                    return;
                }

                readOnlyVal = false;
                EditMode = true;
            }
        }

        [Category("Основные свойства")]
        [DisplayName("Отправлять данные в режиме Readonly")]
        [DefaultValue(false)]
        public virtual bool SendIfReadOnly
        {
            get
            {
                return sendIfReadOnlyVal;
            }
            set
            {
                sendIfReadOnlyVal = value;
            }
        }

        [Category("Основные свойства")]
        [DisplayName("Обязательный атрибут")]
        public virtual bool RequiredAttribute
        {
            get
            {
                return requiredAttrVal;
            }
            set
            {
                requiredAttrVal = value;
            }
        }

        [DisplayName("Название обязательного атрибута")]
        [Category("Основные свойства")]
        public virtual string RequiredAttributeName
        {
            get
            {
                // Falls back to the caption, or to the name when the caption is "". The result is
                // cached, so a later change of Attribute does not refresh it unless the value is
                // reset to null or "".
                if (string.IsNullOrEmpty(requiredAttrNameVal) && Attribute != null)
                {
                    requiredAttrNameVal = (Attribute.Caption != "") ? Attribute.Caption : Attribute.Name;
                }
                return requiredAttrNameVal;
            }
            set
            {
                requiredAttrNameVal = value;
            }
        }

        [Category("Основные свойства")]
        [DisplayName("Максимальная длина")]
        public virtual int MaxLength
        {
            get
            {
                // Zero or negative means not set, and the attribute's own Length is taken and
                // cached instead. For example, 0 with an attribute of Length 50 gives 50.
                if ((maxLengthVal <= 0) && (Attribute is IAttribute))
                {
                    maxLengthVal = (Attribute as IAttribute).Length;
                }
                return maxLengthVal;
            }
            set
            {
                maxLengthVal = value;
            }
        }

        protected virtual void ChangeEditMode(bool edit)
        {
            throw new NotImplementedException();
        }

        protected virtual bool CanDisplayAttribute(IDataMember attr)
        {
            throw new NotImplementedException();
        }

        protected virtual bool CanEditAttribute(IDataMember attr)
        {
            // Linked attributes are treated as never editable, which makes such controls
            // read-only.
            return (!(attr is LinkedAttribute));
        }

        [Browsable(false)]
        public override ContainerUserLookAndFeel LookAndFeel
        {
            get
            {
                return base.LookAndFeel;
            }
        }

        #endregion

        #endregion

        #region Additional properties

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual IFlexibleCardView ParentFlexibleCard
        {
            get
            {
                Control parent = this;
                // The search starts at this control itself. It returns null when no ancestor is a
                // flexible card, for example before the control is placed on a form.
                while (!(parent is IFlexibleCardView))
                {
                    if (parent.Parent == null)
                    {
                        return null;
                    }
                    parent = parent.Parent;
                }
                return parent as IFlexibleCardView;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IApplication Application
        {
            get
            {
                // Only a non-null result is cached. A read made before the control is attached
                // returns null, and the lookup is tried again on the next read.
                if (_application == null)
                {
                    _application = ParentFlexibleCard == null ? null : ParentFlexibleCard.CardContainer.FormContainer.Application;
                }
                return _application;
            }
            set
            {
                _application = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected internal IVisualControlsFactory ControlsFactory
        {
            get
            {
                // Without an explicit factory, the shared one is used. Assigning null restores
                // that fallback.
                return _factory ?? VisualControlsFactory.Factory;
            }
            set
            {
                _factory = value;
            }
        }

        protected void ShowError(string message)
        {
            // Without a card container the message only goes to the log, and the user does not see
            // it.
            if (ParentFlexibleCardContainer != null)
            {
                ParentFlexibleCardContainer.ShowError(message);
            }
            else
            {
                log.ErrorFormat("ShowError: container==null, this {0}, Attribute {1}, Name {2}, message {3}", this, Attribute, Name, message);
            }
        }

        private IViewContainerInternal ParentFlexibleCardContainer
        {
            get
            {
                var card = ParentFlexibleCard;
                if (card == null)
                {
                    return null;
                }
                return (card.CardContainer as IViewContainerInternal);
            }
        }

        public bool CheckMemberRight(int rightID)
        {
            // Rights are denied (false) whenever there is no card or current user to ask.
            if (ParentFlexibleCard == null || ParentFlexibleCard.CurrentUser == null)
            {
                log.WarnFormat("Невозможно проверить права пользователя! Идентификатор права: [{0}]", rightID);
                return false;
            }
            return ParentFlexibleCard.CurrentUser.HasMemberRight(rightID);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override System.Drawing.Image BackgroundImage
        {
            get { return base.BackgroundImage; }
            set
            {
                base.BackgroundImage = value;
                // Keeps the serialized byte and string forms in step with the image that is shown.
                imageSaver.OnSetImage(value);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public byte[] SaveBackGroundImage
        {
            get
            {
                return imageSaver.GetBytes();
            }
            set
            {
                imageSaver.SetBytes(this, value);
            }
        }

        public string[] SaveBackGroundImageString
        {
            get
            {
                return imageSaver.GetString();
            }
            set
            {
                imageSaver.SetString(this, value);
            }
        }
        #endregion

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public DisposableList ToDispose
        {
            get
            {
                // Created on first use so the constructor can register items through it.
                if (_toDispose == null)
                    _toDispose = new DisposableList();

                return _toDispose;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only an explicit Dispose releases the registered items; finalization leaves them
            // alone.
            if (disposing)
            {
                if (_toDispose != null)
                    _toDispose.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Устанавливат значение поля для любого типа так, чтобы не ломать динамическую привязку типов.
        /// Из-за того, что при создании экземпляра для атрибутов в глобальном кэше (dll), сборка атрибута подгружается
        /// из сборки локального кэша приложения  
        /// </summary>
        /// <param name="propertyName">Имя свойства атрибута PropertyDescriptor</param>
        /// <param name="attributeType">Тип атрибута PropertyDescriptor</param>
        /// <param name="attributeField">Имя поля, которому устанавливается значение</param>
        /// <param name="value">Устанавливаемое значения</param>
        protected void SetAttributeFieldValue(string propertyName, System.Type attributeType, string attributeField, object value)
        {
            // Blank names or a missing type are silently ignored.
            if (string.IsNullOrEmpty(propertyName) || attributeType == null || string.IsNullOrEmpty(attributeField))
            {
                return;
            }

            if (!attributeType.IsSubclassOf(typeof(System.Attribute)))
            {
                log.WarnFormat("Параметр attributeType не является типом Attribute");
                return;
            }

            // Looks the property up on the runtime type, so derived controls affect their own
            // descriptors. The change is made on the attribute instance that TypeDescriptor
            // returns for that type.
            System.ComponentModel.PropertyDescriptor category = TypeDescriptor.GetProperties(GetType())[propertyName];
            System.Attribute attribute = category.Attributes[attributeType];
            // Only non-public instance fields declared on the attribute's own type are found.
            // Private fields of base attribute classes are not returned by this lookup.
            FieldInfo attributeInfo = attribute.GetType().GetField(
                attributeField, BindingFlags.Instance | BindingFlags.NonPublic);
            if (attributeInfo == null)
            {
                log.WarnFormat("Не получено поле аттрибута '{0}'", attributeField);
                return;
            }

            attributeInfo.SetValue(attribute, value);
        }

        public override string ToString()
        {
            // For example, a control named "txtCode" of type TalbeViaTextView gives
            // "txtCode/TalbeViaTextView".
            return string.Format("{0}/{1}", Name, GetType().Name);
        }

        private static readonly log4net.ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
