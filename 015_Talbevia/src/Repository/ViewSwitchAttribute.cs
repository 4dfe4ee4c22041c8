/*
 * Provides a view attribute whose value is looked up from another simple attribute of the same
 * entity through a switch table. AddSwitchPair collects raw string pairs. UpdateData then finds
 * the switch field, makes it the only dependency, and converts each pair into a typed key (switch
 * field's type) and a typed value (this attribute's type). Translate maps a source value through
 * that typed table, falling back to the default value, then to null when allowed, otherwise
 * throwing. Pairs added after the last UpdateData are not seen by Translate until UpdateData runs
 * again.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using TalbeVia.Repository.Interfaces;
using DefinitionTypes = TalbeVia.Repository;
using log4net;
using CommonTools = TalbeVia.Common.Interfaces.CommonTypes.Utils.CommonTools;

namespace TalbeVia.Repository
{
    internal class ViewSwitchAttribute :
        ViewAttribute,
        IViewSwitchAttribute
    {
        #region Дополнительные поля

        private string _swtichFieldStr;
        private ISimpleDataMember _switchField;
        private object _defaultValue;
        private string _strDefaultValue;
        /// <summary>
        /// Typed copy of _strTranslateDictionary, empty until UpdateData rebuilds it.
        /// </summary>
        private Dictionary<object, object> _translateDictionary = new Dictionary<object, object>();
        private Dictionary<string, string> _strTranslateDictionary = new Dictionary<string, string>();
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion Дополнительные поля

        #region Дополнительные методы, конструкторы...

        #region Конструкторы

        public ViewSwitchAttribute(Entity owner, String name,
            DefinitionTypes.DataTypes type,
            String switchField,
            String defaultValue,
            String group,
            String column,
            Int32 visibleIndex, Int32 defaultWidth, String caption)
            : base(owner, name, type, group, column, visibleIndex, defaultWidth, caption)
        {
            _swtichFieldStr = switchField;
            _strDefaultValue = defaultValue;
            // The default is converted once here with the type argument; a null default means no
            // fallback, and a failed conversion throws RepositoryException.
            _defaultValue = (defaultValue != null) ? ConvertToValue(defaultValue, type) : null;
        }

        #endregion Конструкторы


        #region Использование методов

        internal override void UpdateData(IRepository repository, Boolean forServer)
        {
            _switchField = Owner.GetAttribute(_swtichFieldStr);

            if (_switchField == null)
            {
                throw new RepositoryException(log, "Не найден базовый атрибут: entity={0}, attrName={1}", Owner.Name, _swtichFieldStr);
            }

            // Only simple attributes may drive the switch; linked, detail and reference attributes
            // are rejected.
            if (_switchField is ILinkedAttribute || _switchField is IDetailAttribute || _switchField is IReferenceAttribute)
            {
                throw new RepositoryException(log, "Поддерживаются только простые атрибуты: entity={0}, attrName={1}", Owner.Name, _swtichFieldStr);
            }

            // Clearing first keeps repeated UpdateData calls from leaving stale entries, so the
            // switch field is the single dependency.
            dependOnAttributes.Clear();
            dependOnAttributes.Add(_switchField.Name, _switchField);

            _translateDictionary.Clear();

            // Two string keys that convert to equal values make Dictionary.Add throw, even though
            // AddSwitchPair accepted them as distinct strings.
            foreach (var itm in _strTranslateDictionary)
            {
                var key = ConvertToValue(itm.Key, _switchField.Type);
                var value = ConvertToValue(itm.Value, this.Type);
                _translateDictionary.Add(key, value);
            }

            // Runs last, after this attribute's dependencies and table are ready.
            base.UpdateData(repository, forServer);
        }

        private object ConvertToValue(string value, DefinitionTypes.DataTypes type)
        {
            // Any conversion error is rethrown as RepositoryException with the original exception
            // as inner.
            var netType = DataTypesConverter.ToType(type);
            try
            {
                return CommonTools.ConvertTo(value, netType);
            }
            catch (Exception ex)
            {
                string msg = string.Format("Не удалось преобразовать дефолтное значение к типу атрибута: value={0}, type={1}",
                    value, type);
                throw new RepositoryException(msg, ex, log);
            }
        }


        internal void AddSwitchPair(string data, string value)
        {

            // Keys must be non-null and unique as strings; the value may be null.
            if (data == null) throw new RepositoryException(log, "Значение не может быть null");
            if (this._strTranslateDictionary.ContainsKey(data)) throw new RepositoryException(log, "Значение уже присутсвует: data={0}", data);

            this._strTranslateDictionary.Add(data, value);
        }

        #endregion Использование методов




        #endregion Дополнительные методы, конструкторы...


        #region Реализация IViewSwitchAttribute

        /// <summary>
        /// Returns the live string table, not a copy.
        /// </summary>
        internal Dictionary<string, string> SwitchTable
        {
            get { return _strTranslateDictionary; }
        }

        internal ISimpleDataMember SwitchField
        {
            get { return _switchField; }
        }

        internal string DefaultValue
        {
            get { return _strDefaultValue; }
        }

        /// <summary>
        /// Lookup uses object equality on boxed values, so a source value whose runtime type
        /// differs from the converted key type does not match. Example: table {"1" → "A"}, switch
        /// field Integer, this attribute String: if the source value has the same runtime type as
        /// the converted key, Translate(1) gives "A", and Translate(2) gives the default, else null
        /// with allowNull, else throws.
        /// </summary>
        public object Translate(object sourceValue, bool allowNull)
        {
            // For a null source the default takes priority even when allowNull is true.
            if (sourceValue == null)
            {
                if (_defaultValue != null)
                {
                    return _defaultValue;
                }

                if (allowNull)
                {
                    return null;
                }
                else
                {
                    throw new SwitchTranslationException(log, "Значение не может быть null");
                }
            }
            object value;

            if (_translateDictionary.TryGetValue(sourceValue, out value) == true)
            {
                return value;
            }

            if (_defaultValue != null)
            {
                return _defaultValue;
            }

            if (allowNull)
            {
                return null;
            }

            throw new SwitchTranslationException(log, "Нет соответствия запрошенному значению и значение по умолчанию отсутствует: data={0}", sourceValue);
        }

        #endregion Реализация IViewSwitchAttribute
    }
}
