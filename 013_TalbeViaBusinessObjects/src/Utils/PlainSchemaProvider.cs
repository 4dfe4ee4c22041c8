/*
 * Presents a read-only collection of AttributeInfo entries over a caller-supplied dictionary keyed
 * by attribute name, together with a Guid identity. Lookups and Contains go to the dictionary
 * keys, while enumeration and CopyTo go to its values. The dictionary is kept by reference, so
 * later changes the caller makes through it are visible here. The ICollection mutators throw
 * NotSupportedException and IsReadOnly reports true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using log4net;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.BusinessObjects.Utils
{
    public class PlainSchemaProvider : ISchemaProvider
    {
        private static ILog log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        private IDictionary<String, AttributeInfo> schemaDataRef;
        private readonly Guid objID;

        public PlainSchemaProvider(IDictionary<String, AttributeInfo> data)
        {
            log.Debug("Конструктор, вход");
            if (data == null)
            {
                log.Warn("Пустые параметры на входе конструктора");
                throw new ArgumentNullException("Пустые параметры на входе конструктора");
            }
            // Without an explicit identity, each instance gets a fresh Guid.
            objID = Guid.NewGuid();
            schemaDataRef = data;


            log.Debug("Конструктор, выход");
        }

        public PlainSchemaProvider(IDictionary<String, AttributeInfo> data, Guid objD)
        {
            log.Debug("Конструктор, вход");
            // Here an empty Guid is refused as well as a null dictionary, both with
            // ArgumentNullException.
            if (data == null || objD==Guid.Empty)
            {
                log.Warn("Пустые параметры на входе конструктора");
                throw new ArgumentNullException("Пустые параметры на входе конструктора");
            }
            objID = objD;
            schemaDataRef = data;


            log.Debug("Конструктор, выход");
        }


        #region IIdentifiable members

        public Guid UID
        {
            get
            {
                log.Debug("Свойство ID, get");
                return objID;
            }
        }

        #endregion

        protected IDictionary<String, AttributeInfo> SchemaData
        {
            get
            {
                log.Debug("Свойство SchemaData, get");
                return schemaDataRef;
            }
        }

        public void CopyTo(AttributeInfo[] array, int arrayIndex)
        {
            log.Debug("Метод CopyTo");
            try
            {
                // Exceptions from the copy, such as an array with too little room after
                // arrayIndex, are logged as a warning and not rethrown.
                schemaDataRef.Values.CopyTo(array, arrayIndex);
            }
            catch (Exception ex)
            {
                log.Warn("Возникло исключение", ex);
            }
        }

        public int Count
        {
            get
            {
                log.Debug("Свойство Count, get");
                return schemaDataRef.Count;
            }
        }



        public AttributeInfo this[string name]
        {
            get
            {
                log.Debug("Свойство this, get");
                // Checking Contains first makes a missing or null name return null rather than
                // reaching the dictionary indexer.
                if (Contains(name))
                {
                    return schemaDataRef[name];
                }
                return null;
            }
        }
        

        public bool Contains(AttributeInfo attribute)
        {
            log.Debug("Метод Contains");
            // Matches by the attribute's Name only, not by the AttributeInfo instance stored under
            // it.
            return Contains(attribute.Name);
        }

        public bool Contains(string name)
        {
            log.Debug("Метод Contains");
            // A null name is answered with false before ContainsKey is called, which for a
            // Dictionary would throw.
            if (name == null)
            {
                log.Warn("Пустое имя атрибута => false");
                return false;
            }
            return schemaDataRef.ContainsKey(name);
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            log.Debug("Метод GetEnumerator");
            return schemaDataRef.Values.GetEnumerator();
        }

        void ICollection<AttributeInfo>.Add(AttributeInfo item)
        {
            throw new NotSupportedException();
        }

        void ICollection<AttributeInfo>.Clear()
        {
            throw new NotSupportedException();
        }

        bool ICollection<AttributeInfo>.IsReadOnly
        {
            // Reports read-only to match the mutators above, which all throw.
            get { return true; }
        }

        bool ICollection<AttributeInfo>.Remove(AttributeInfo item)
        {
            throw new NotSupportedException();
        }
        #region IEnumerable Members

        public IEnumerator<AttributeInfo> GetEnumerator()
        {
            log.Debug("Метод GetEnumerator");
            // Yields the values in the dictionary's own order; the keys are not exposed.
            return schemaDataRef.Values.GetEnumerator();
        }

        #endregion
    }

}
