using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.VisualControls
{
    /// <summary>
    /// Базовый класс элементов ввода названия с автопоиском: создает механизм автопоиска для поля ввода,
    /// по Enter распознает введенный текст и запоминает, изменен ли текст пользователем.
    /// </summary>
    public abstract class TalbeViaBaseAttributeInput : TalbeViaBaseAttributeChoice
    {
        private IAutoSearch _autoSearchEngine;
        private bool _useAutoSearchAttributes;
        private bool _autosearch = true;
        private bool _isRecognizeNames = true;
        private int _explicitSetCount;
        private List<AttributeValue> _values = new List<AttributeValue>();

        /// <summary>
        /// Максимальное число элементов в списке автопоиска.
        /// </summary>
        public int FoundListMaxItems { get; set; }

        /// <summary>
        /// Текст изменен пользователем и еще не распознан.
        /// </summary>
        public bool ChangedByUserInput { get; set; }

        /// <summary>
        /// Механизм автопоиска поля ввода; создается при инициализации в режиме редактирования.
        /// </summary>
        public IAutoSearch AutoSearchEngine
        {
            get { return _autoSearchEngine; }
        }

        /// <summary>
        /// Автопоиск при вводе включен (по умолчанию); выключенный автопоиск не создается при инициализации.
        /// </summary>
        public bool Autosearch
        {
            get { return _autosearch; }
            set { _autosearch = value; }
        }

        /// <summary>
        /// Режим сравнения текста при автопоиске.
        /// </summary>
        public AutoSearchMode AutoSearchMode { get; set; }

        /// <summary>
        /// Распознавать введенный текст по Enter (по умолчанию включено).
        /// </summary>
        public bool IsRecognizeNames
        {
            get { return _isRecognizeNames; }
            set { _isRecognizeNames = value; }
        }

        public virtual bool UseAutoSearchAttributes
        {
            get { return _useAutoSearchAttributes; }
            set { _useAutoSearchAttributes = value; }
        }

        /// <summary>
        /// Значение задается программно (не вводом пользователя), пока открыт ExplicitSetOnly.
        /// </summary>
        protected bool IsExplicitSet
        {
            get { return _explicitSetCount > 0; }
        }

        protected abstract IInputControl InputControl { get; }

        /// <summary>
        /// Ввод в поле заблокирован (например, пока открыт диалог выбора).
        /// </summary>
        protected bool InputLocked
        {
            get { return InputControl.InputLocked; }
            set { InputControl.InputLocked = value; }
        }

        protected abstract bool InputEnabled { get; }

        protected virtual bool SearchTextMultiSelect
        {
            get { return false; }
        }

        protected abstract string GetValue();

        protected abstract void SetValue(long value);

        protected abstract void SelectAllText();

        public override void Initialize(bool editMode)
        {
            base.Initialize(editMode);
            if (editMode && InputEnabled && _autosearch && ParentFlexibleCard != null)
            {
                InitAutoSearch();
            }
        }

        /// <summary>
        /// The values are kept for recognition of typed names.
        /// </summary>
        public override void SetAvailableValues(IEnumerable<AttributeValue> values)
        {
            base.SetAvailableValues(values);
            _values = values == null ? new List<AttributeValue>() : values.ToList();
        }

        public virtual void SetAvailableValuesForCustomVocabulary(IObjectList objectList)
        {
            SetAvailableValues(objectList, null);
        }

        protected virtual string[] GetAutoSearchEntityNames()
        {
            return new[] { GetAttributeEntityName() };
        }

        /// <summary>
        /// The engine is created once, for the entities of GetAutoSearchEntityNames.
        /// </summary>
        protected virtual void InitAutoSearch()
        {
            if (_autoSearchEngine != null)
            {
                return;
            }
            _autoSearchEngine = CommonUtils.Cast<IViewContainerInternal>(ParentFlexibleCard.CardContainer)
                .CreateAutoSearch(InputControl.GetControl(), GetAutoSearchEntityNames(), FoundListMaxItems);
            if (_autoSearchEngine != null)
            {
                _autoSearchEngine.PopupItemSelected += _autoSearchEngine_ItemSelected;
                InputControl.KeyDown += InputControl_KeyDown;
            }
        }

        /// <summary>
        /// The chosen item is taken as the value; the text no longer needs recognition.
        /// </summary>
        protected virtual void _autoSearchEngine_ItemSelected(object sender, AutoSearchSelectionEventArgs e)
        {
            ChangedByUserInput = false;
        }

        /// <summary>
        /// Enter with the popup closed starts recognition of the typed text; an unrecognised text
        /// stays selected for correction.
        /// </summary>
        private void InputControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Return || !_isRecognizeNames || (_autoSearchEngine != null && _autoSearchEngine.PopupIsOpen))
            {
                return;
            }
            if (!RecognizeNames())
            {
                SelectAllText();
            }
        }

        /// <summary>
        /// Resolves the typed text: an empty or unchanged text is accepted; otherwise the single
        /// available value with that name is taken.
        /// </summary>
        internal protected virtual bool RecognizeNames()
        {
            var text = GetValue();
            if (!ChangedByUserInput || string.IsNullOrWhiteSpace(text))
            {
                return true;
            }
            long found = 0;
            var count = 0;
            foreach (var value in _values)
            {
                if (value.DisplayableValue != null && string.Equals(value.DisplayableValue.ToString().Trim(), text.Trim(), StringComparison.CurrentCultureIgnoreCase))
                {
                    found = Convert.ToInt64(value.PhysicalValue);
                    count++;
                }
            }
            if (count != 1)
            {
                return false;
            }
            SetValue(found);
            ChangedByUserInput = false;
            return true;
        }

        /// <summary>
        /// Scope in which the control's value is set by code, not typed by the user.
        /// </summary>
        protected sealed class ExplicitSetOnly : IDisposable
        {
            private readonly TalbeViaBaseAttributeInput _owner;

            public ExplicitSetOnly(TalbeViaBaseAttributeInput owner)
            {
                _owner = owner;
                _owner._explicitSetCount++;
            }

            public void Dispose()
            {
                _owner._explicitSetCount--;
            }
        }
    }
}
