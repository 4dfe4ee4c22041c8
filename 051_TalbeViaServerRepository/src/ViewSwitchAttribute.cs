using System;
using System.Collections.Generic;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.DTO;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Server.Repository.Interfaces;
using log4net;

namespace TalbeVia.Server.Repository
{
    /// <summary>
    /// данные об атрибуте подделения
    /// </summary>
    internal class ViewSwitchAttribute : ViewAttribute, IViewSwitchAttribute
    {
        private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// имя атрибута значения которого используются для выбора трансляции
        /// </summary>
        private string _swtichFieldStr;


        private ISimpleDataMember _switchField;

        /// <summary>
        /// соответствие данных - значений
        /// </summary>
        private Dictionary<object, object> _translateDictionary = new Dictionary<object, object>();

        /// <summary>
        /// соответствие данных - значений
        /// </summary>
        private Dictionary<string, string> _strTranslateDictionary = new Dictionary<string, string>();

        /// <summary>
        /// значение по умолчанию
        /// </summary>
        private object _defaultValue;

        private string _strDefaultValue;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="name">имя атрибута</param>
        /// <param name="type">тип атрибута</param>
        /// <param name="group">группа атрибута</param>
        /// <param name="column">колонка атрибута</param>
        /// <param name="table">таблица атрибута</param>
        /// <param name="visibleIndex">индекс колонки атрибута</param>
        /// <param name="defaultWidth">ширина колонки</param>
        /// <param name="caption">описатель колонки</param>
        public ViewSwitchAttribute(Entity owner,
            string name,
            DataTypes type,
            string switchField,
            string defaultValue,
            string group,
            string column,
            string table,
            int visibleIndex,
            int defaultWidth,
            string caption)
            : base(owner, name, type, group, column, table, visibleIndex, defaultWidth, caption)
        {
            _swtichFieldStr = switchField;

            _strDefaultValue = defaultValue;
            // A null default means there is none, so Translate falls back to allowNull or throws.
            // A default that cannot be converted makes the constructor throw RepositoryException.
            _defaultValue = defaultValue != null ? ConvertToValue(defaultValue, type) : null;

        }

        /// <summary>
        /// This must run once all of the owner's attributes exist, because the switch field is
        /// looked up by name. Each call clears and rebuilds the dependency list and the typed
        /// table, so the same string pairs always give the same result.
        /// </summary>
        internal override bool UpdateData(IServerRepository repository)
        {
            // достаем базовый атрибут
            _switchField = Owner.GetAttribute(_swtichFieldStr);

            if (_switchField == null)
            {
                throw new RepositoryException(log, "Не найден базовый атрибут: entity={0}, attrName={1}", Owner.Name, _swtichFieldStr);
            }

            if (_switchField is ILinkedAttribute || _switchField is IDetailAttribute || _switchField is IReferenceAttribute)
            {
                // поддерживаем только простые атрибуты
                throw new RepositoryException(log, "Поддерживаются только простые атрибуты: entity={0}, attrName={1}", Owner.Name, _swtichFieldStr);
            }

            // вносим в атрибуты, в которых мы зависим
            dependOnAttributes.Clear();
            dependOnAttributes.Add(((IMember)_switchField).Name, _switchField); // _switchField вносим, потому что его типы могут измениться
            // остальные модуль, отвечающий за разрешение типов, сам добавит

            // преобразуем к типам таблицу соответствия базового атрибута и атрибут
            _translateDictionary.Clear();

            object data, value;
            // Keys take the switch field's type and values take this attribute's type. Translate
            // therefore matches source values of the switch field's runtime type.
            foreach (KeyValuePair<string, string> de in _strTranslateDictionary)
            {
                data = ConvertToValue(de.Key, _switchField.Type);
                value = ConvertToValue(de.Value, Type);


                // Two distinct strings that convert to equal keys make Add throw here, even though
                // AddSwitchPair accepted both.
                _translateDictionary.Add(data, value);
            }

            return base.UpdateData(repository);
        }

        /// <summary>
        /// Every conversion failure, whether for the default or for a table pair, surfaces as
        /// RepositoryException with the original as the inner exception.
        /// </summary>
        private object ConvertToValue(string value, DataTypes type)
        {
            var t = DataTypesConverter.ToType(type);
            string us;

            try
            {
                return CommonTools.ConvertTo(value, t);
            }
            catch (Exception ex)
            {
                // ошибка - значит что-то не так
                us = string.Format("Не удалось преобразовать дефолтное значение к типу атрибута: value={0}, type={1}",
                                    value, type);
                throw new RepositoryException(us, ex, log);
            }
        }
        
        /// <summary>
        /// Only the key is checked for null and duplicates, not the value. Pairs added here take
        /// effect only at the next UpdateData.
        /// </summary>
        internal void AddSwitchPair(string data, string value)
        {
            if (data == null)
            {
                throw new RepositoryException(log, "Значение не может быть null");
            }

            if (_strTranslateDictionary.ContainsKey(data))
            {
                throw new RepositoryException(log, "Значение уже присутсвует: data={0}", data);
            }

            _strTranslateDictionary.Add(data, value);
        }

        /// <summary>
        /// Таблица соответствия данных/значения, объявленная в определении атрибута
        /// </summary>
        internal Dictionary<string, string> SwitchTable
        {
            // Returns the live dictionary. Edits made through it skip the checks in AddSwitchPair
            // and apply at the next UpdateData.
            get { return _strTranslateDictionary; }
        }

        /// <summary>
        /// Базовый атрибут
        /// </summary>
        internal ISimpleDataMember SwitchField
        {
            get { return _switchField; }
        }

        internal string DefaultValue
        {
            get { return _strDefaultValue; }
        }

        /// <summary>
        /// Преобразовать данные на основании текущей настройки
        /// </summary>
        public object Translate(object sourceValue, bool allowNull)
        {
            // проверяем данные - если данных нет и allowNull == true - то говорим, что данных нет
            if (sourceValue == null)
            {
                // если данных нет, но есть значение по умолчанию - тогда отдаем его
                if (_defaultValue != null)
                {
                    // The default wins over allowNull, so a null source yields the default even
                    // when null is allowed.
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

            // пытаемся найти соответвие переданному значению
            if (_translateDictionary.ContainsKey(sourceValue))
            {
                // мы преобразовали данные к своим типам - значит при повторном преобразовании своих типов - эти типы будут иметь такое-же значения - поэтому задавать соответствия неизменений атрибутов не следует
                return _translateDictionary[sourceValue];
            }
            else
            {
                // если у нас нет соответствия - и есть дефолтное значение - тогда используем его
                if (_defaultValue != null)
                {
                    // This branch is also reached on a type mismatch, because Equals on boxed
                    // values compares the type as well: a boxed long 5 misses a key stored as int
                    // 5.
                    return _defaultValue;
                }

                // если у нас нет соответствия - если разрешено возвращать null как null
                if (allowNull)
                {
                    return null;                    
                }

                // если у нас нет соответствия - и нет дефолтного значения - тогда нет у нас решения кроме как бросить исключение
                throw new SwitchTranslationException(log, "Нет соответствия запрошенному значению и значение по умолчанию отсутствует: data={0}", sourceValue);
            }
        }
    }
}
