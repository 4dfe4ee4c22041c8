/*
 * Shows the attributes of a displayed business object in a flexible card, specialising the base
 * card container for documents. The overrides give the base container its use case, repository
 * entity, load mode and card, and CreateCard falls back to the generic document card when the base
 * finds none. CreateLoadRequest starts loading all attributes of a lockable object and asks for an
 * edit lock unless the document is archived or logically deleted. IsLoaded then counts such an
 * object as loaded only while IsMyLock is true. SetReadOnly can be called on the built card to
 * make it non-editable.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using TalbeVia.BusinessObjects;
using TalbeVia.GuiBase;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.VisualControls;
using DevExpress.XtraBars;
using TalbeVia.VisualControls.Interfaces;
using log4net;
using DevExpress.XtraEditors;
using TalbeVia.CommonTypes;
using TalbeVia.VisualControls.GraphicalTerminology;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.ListForms;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.GuiBase.Utils;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Repository;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.Common.Client.Plugins;
using TalbeVia.FlexibleCard.UIBase;
using TalbeVia.FlexibleCard.Loader;

namespace TalbeVia.SmartControls
{
    public class FlexiblePropertiesContainer : FlexibleCardContainer
    {
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returned by UseCase, so assigning another value changes which card layout is requested
        /// from the loader.
        /// </summary>
        public string DocumentCase = "VipDocument";
        public string VipDocumentProject = "ReadOnly";

        #region Constructors

        public FlexiblePropertiesContainer()
        {
            log.Debug("Конструктор, вход");
            log.Debug("Конструктор, выход");
        }

        public FlexiblePropertiesContainer(IBusinessLayerContext context, ICardLoader loader, IResourceMessageBox resourceMessageBox)
            : base(context, loader, resourceMessageBox)
        {
            log.Debug("Конструктор, вход");
            log.Debug("Конструктор, выход");
        }

        #endregion Constructors

        protected override string UseCase
        {
            get { return DocumentCase; }
        }

        /// <summary>
        /// Resolves the entity from the current repository by the displayed object's ObjectType;
        /// yields null when the displayed object is not a business object or there is no session
        /// context.
        /// </summary>
        protected override TalbeVia.Repository.IEntity Entity
        {
            get
            {
                IBusinessObject bo = this.DisplayedObject as IBusinessObject;
                if (bo == null || this.SessionContext == null)
                    return null;

                return SessionContext.RepositoryManager.CurrentRepository.GetEntity(bo.ObjectType);
            }
        }

        protected override string LoadMode
        {
            get { return "AllAttributes"; }
        }

        protected override TalbeVia.VisualControls.Interfaces.IFlexibleCard CreateCard()
        {
            // When the base container yields no card for the object's own entity, the generic
            // DOCUMENT entity is tried with the same use case and document mode.
            var card = base.CreateCard();
            if (card == null)
            {
                var entity = SessionContext.RepositoryManager.CurrentRepository.GetEntity("DOCUMENT");
                log.InfoFormat("Пробуем карточку для {0}", entity);
                return CardLoader.CreateCard(entity, UseCase, _documentMode);
            }

            return card;
        }

        public override string MenuCategoryName
        {
            get { return "categoryDocument"; }
        }

        /// <summary>
        /// For lockable objects the base load state alone is not enough: an object loaded without
        /// its lock being ours (IsMyLock false) is reported as not loaded. Objects that are not
        /// lockable use the base result unchanged.
        /// </summary>
        protected override bool IsLoaded
        {
            get
            {
                ILockable lockable = this.DisplayedObject as ILockable;
                if (lockable == null)
                    return base.IsLoaded;

                return (base.IsLoaded && (lockable.IsMyLock));
            }
        }

        /// <summary>
        /// Returns null both when the displayed object is not lockable and when BeginLoad throws;
        /// the exception is only logged as a warning, so callers must handle a null request.
        /// </summary>
        protected override IAsyncResultEx CreateLoadRequest()
        {
            log.Debug("Метод CreateLoadRequest");
            ILockable lockable = DisplayedObject as ILockable;
            if (lockable != null)
            {
                IAsyncResultEx rc;
                try
                {
                    // Lockable objects that are not documents always request the lock; for
                    // documents, an archived or logically deleted one (either flag true) is loaded
                    // without asking for it.
                    bool askLock = true;
                    if (this.DisplayedObject is IDocument)
                    {
                        var doc = (IDocument)this.DisplayedObject;

                        // Запрашиваем изменение для всех документов, кроме архивных
                        askLock = !doc.IsArchived && !doc.IsLogicalDeleted;
                    }

                    rc = lockable.BeginLoad(LoadMode, askLock);
                }
                catch (Exception ex)
                {
                    log.Warn("Не удалось создать запрос на чтение данных. исключение: ", ex);
                    rc = null;
                }
                return rc;
            }
            else
            {
                log.Warn("ссылка на отображаемый бизнес объект пуста");
                return null;
            }
        }

        IBar barDocument;

        public override void InitializeBars(IBarManagerSafe manager)
        {
            base.InitializeBars(manager);
        }

        public override void FireBarNeeded()
        {
            this.FireBarNeeded(barDocument);
        }

        public override void FireBarNotNeeded()
        {
            this.FireBarNotNeeded(barDocument);
        }

        #region Public Methods

        /// <summary>
        /// Starts at the card's root control; with no card built the recursive walk returns at once
        /// and nothing changes.
        /// </summary>
        public void SetReadOnly()
        {
            SetReadOnlyRecursively(this.CardControl);
        }

        /// <summary>
        /// Рекурсивно отменяем возможность редактирования атрибутов
        /// </summary>
        private void SetReadOnlyRecursively(Control control)
        {
            if (control == null)
                return;
            //отмена редактирования атрибутов
            TalbeViaBaseAttributeView talbeViaView = control as TalbeViaBaseAttributeView;
            // Attribute views become read-only, but the walk still descends into their child
            // controls.
            if (talbeViaView != null)
                talbeViaView.ReadOnly = true;

            //задизабливание кнопоков
            TalbeViaButton btn = control as TalbeViaButton;
            // Every button except one whose DialogResult is Cancel is disabled and its children
            // are not visited; Cancel buttons stay enabled and their children are still walked.
            if (btn != null && btn.DialogResult != System.Windows.Forms.DialogResult.Cancel)
            {
                btn.Enabled = false;
                return;
            }
            foreach (Control ctrl in control.Controls)
            {
                SetReadOnlyRecursively(ctrl);
            }
        }

        #endregion Public Methods
    }
}
