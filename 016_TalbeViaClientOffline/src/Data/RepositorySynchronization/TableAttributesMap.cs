using System;
using System.Collections.Generic;

namespace TalbeVia.Client.Offline.Data.RepositorySynchronization
{
    /// <summary>
    /// Раскладка атрибутов по полям таблицы хранилища. Для каждого типа данных (целое, строка,
    /// Guid, дата/время, blob, текст) ведется путь: номер строки и номер последнего занятого поля в
    /// ней. В строке таблицы столько полей типа, сколько задано в конструкторе; когда поля строки
    /// кончаются, путь переходит на следующую строку.
    /// </summary>
    internal class TableAttributesMap
    {
        /// <summary>
        /// Пути в порядке значений <see cref="AttributeDataTypeEnum"/>.
        /// </summary>
        public readonly List<AttributePath> PathList;

        public TableAttributesMap(int intFieldsCount, int stringFieldsCount, int guidFieldsCount, int dateTimeFieldsCount, int blobFieldsCount, int textFieldsCount)
        {
            PathList = new List<AttributePath>
            {
                new AttributePath("Int", intFieldsCount),
                new AttributePath("String", stringFieldsCount),
                new AttributePath("Guid", guidFieldsCount),
                new AttributePath("DateTime", dateTimeFieldsCount),
                new AttributePath("Blob", blobFieldsCount),
                new AttributePath("Text", textFieldsCount)
            };
        }

        /// <summary>
        /// Путь для атрибута данного вида и типа данных: простые атрибуты лежат в полях целых, строк,
        /// Guid и дат, атрибуты с blob - в полях blob и текста.
        /// </summary>
        public AttributePath this[AttributeTypeEnum attributeType, AttributeDataTypeEnum dataType]
        {
            get
            {
                var isBlobType = dataType == AttributeDataTypeEnum.Blob || dataType == AttributeDataTypeEnum.Text;
                if ((attributeType == AttributeTypeEnum.HasBlob) != isBlobType)
                    throw new ArgumentException(String.Format("Атрибут вида {0} не хранится в полях типа {1}", attributeType, dataType));
                return PathList[(int)dataType];
            }
        }

        /// <summary>
        /// Позиция в полях одного типа: строка и номер поля (с 1). До первого Next путь стоит перед
        /// первым полем строки 0.
        /// </summary>
        internal class AttributePath
        {
            private readonly string _fieldPrefix;
            private readonly int _fieldsCount;

            public AttributePath(string fieldPrefix, int fieldsCount)
            {
                _fieldPrefix = fieldPrefix;
                _fieldsCount = fieldsCount;
            }

            public int Row { get; private set; }

            public int FieldIndex { get; private set; }

            /// <summary>
            /// Имя поля таблицы, например Int3.
            /// </summary>
            public string FieldName
            {
                get { return _fieldPrefix + FieldIndex; }
            }

            /// <summary>
            /// Переходит к следующему полю, за последним полем строки - к первому полю следующей строки.
            /// </summary>
            public void Next()
            {
                if (_fieldsCount <= 0)
                    throw new InvalidOperationException(String.Format("В таблице нет полей {0}", _fieldPrefix));
                if (FieldIndex < _fieldsCount)
                {
                    FieldIndex++;
                }
                else
                {
                    Row++;
                    FieldIndex = 1;
                }
            }
        }
    }
}
