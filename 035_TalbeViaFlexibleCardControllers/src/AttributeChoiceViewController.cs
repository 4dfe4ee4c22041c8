/*
 * Serves a value-choice view whose value is never written into a card object. The IValuesConverter
 * members pass the view, the list's category, the view's required flag and the manager's object
 * types on to ValuesConverter. The IController members only toggle the view's edit mode and
 * forward validation. Saving, refreshing and reading values by name throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using TalbeVia.BusinessObjects.AutoSearch;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.VisualControls.Interfaces.TypeConverters;

namespace TalbeVia.FlexibleCard.Controllers
{
    /// <summary>
    /// Контроллер элемента выбора значения, не привязанного к объекту карточки: даёт элементу
    /// значения из списков объектов через <see cref="ValuesConverter"/>.
    /// </summary>
    public class AttributeChoiceViewController : IController, IValuesConverter
    {
        private readonly IAttributeChoiceView _view;
        private readonly IObjectManager _objectManager;

        public AttributeChoiceViewController(IAttributeChoiceView view, IObjectManager objectManager)
        {
            _view = view;
            _objectManager = objectManager;
            // The current user and vocabularies are read from the object manager once, here; the
            // setters let callers replace them later.
            CurrentUser = objectManager.CurrentUser;
            VocabulariesList = objectManager.Vocabularies;
        }

        #region IValuesConverter

        public ValueMembersInfo GetListMembers(IObjectList list, string infoField)
        {
            return ValuesConverter.GetListMembers(list, infoField, _view);
        }

        public List<AttributeValue> FromObjectList(IObjectList list, ICustomFilter customFilter, string infoField)
        {
            // A custom filter builds the query from the list; without one, the list's own Where()
            // query is used.
            var query = customFilter != null ? customFilter.GetQuery(list) : list.Where();
            return ValuesConverter.FromObjectList(list, _view, query, list.ItemEntity.Category, _view.RequiredAttribute, _objectManager.ObjectTypes, infoField);
        }

        public void FromObjectListAsync(IObjectList list, ICustomFilter customFilter, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
        {
            // The asynchronous variant hands the filter itself to ValuesConverter and takes no
            // infoField; results arrive through asyncCallback together with asyncState.
            ValuesConverter.FromObjectListAsync(list, customFilter, _view, list.ItemEntity.Category, _view.RequiredAttribute, _objectManager.ObjectTypes, asyncCallback, asyncState);
        }

        public string ParseAdvancedText(string advancedText)
        {
            return AutoSearchAttributesHelper.RemoveAutoSearchAttributes(advancedText);
        }

        public bool IsTreeView()
        {
            // Without a SourceChild the answer is false, and ValuesConverter is not consulted.
            return _view.SourceChild != null && ValuesConverter.IsTreeView(_view, _view.SourceChild.Entity.Category);
        }

        #endregion

        #region IController

        public IViewableObject BusinessObject { get; set; }

        public ICurrentUser CurrentUser { get; set; }

        public IObjectListContainer VocabulariesList { get; set; }

        public bool Editable
        {
            get { return !_view.ReadOnly; }
        }

        /// <summary>
        /// Значение элемента не записывается в объект, поэтому изменений в объекте не бывает.
        /// </summary>
        public bool HasChanges
        {
            get { return false; }
        }

        public bool InEditMode
        {
            get { return _view.EditMode; }
        }

        public string CheckRequiredAttribute()
        {
            // An empty string means the check passed; a required view with a null physical value
            // returns its RequiredAttributeName instead.
            return _view.RequiredAttribute && _view.Value.PhysicalValue == null ? _view.RequiredAttributeName : string.Empty;
        }

        public bool ApplyChanges()
        {
            // Callers must not save through this controller; HasChanges is always false, so there
            // is never anything to apply.
            throw new NotSupportedException("The attribute choice controller holds no card object to save to.");
        }

        public void BeginEdit()
        {
            _view.EditMode = true;
        }

        public bool EndEdit(bool applyChanges)
        {
            // applyChanges is ignored: there is nothing to apply, so ending edit mode always
            // succeeds.
            _view.EditMode = false;
            return true;
        }

        public void Initialize(bool editMode)
        {
            _view.EditMode = editMode;
        }

        public void RefreshCard()
        {
            throw new NotSupportedException("The attribute choice controller holds no card to refresh.");
        }

        public object GetControllerValueByName(string Name)
        {
            throw new NotSupportedException("The attribute choice controller holds no card values.");
        }

        public bool ValidateData()
        {
            // Validation is left entirely to the view.
            return _view.ValidateData();
        }

        #endregion
    }
}
