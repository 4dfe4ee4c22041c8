/*
 * Exposes a card's attribute schema as a read-only collection of AttributeInfo. The main schema is
 * built lazily on the first MainSchema read, or rebuilt whenever parsed or received data contains
 * a Columns table. Its entity name comes from the card's TypeSuffix attribute, and each rebuild
 * also resets the nested schema list. The lookup, count, copy and enumeration members all go
 * through MainSchema, so any of them may build the schema as a side effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using System.Linq;

using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Security;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using System.Reflection;
using log4net;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;




namespace TalbeVia.BusinessObjects
{
    [EntityName(ConstEntityNames.Card)]
    public class FlexibleCard : BusinessObject, IFlexibleCardInfo, ICollection<AttributeInfo>, IIdentifiableBusinessObject
    {
        private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public FlexibleCard(DataRow objectData)
            : base(objectData)
        {
            log.Debug("Конструктор, принимающий строку данных");
        }

        public FlexibleCard(long objectID)
            : base(objectID)
        {
            log.Debug("Конструктор, принимающий идентификатор");
        }

        public string CardBody
        {
            get 
            {
                log.Debug("Свойство CardBody, get");
                return null; 
            }
        }

        /// <summary>
        /// Main attribute schema, set only by ParseSchema; null until the first MainSchema read or
        /// a parse that sees column data.
        /// </summary>
        private PlainSchemaProvider mainSchemaRef;

        /// <summary>
        /// Nested schema list, replaced by an empty SchemaProviderList on every ParseSchema call,
        /// so it stays null until a schema has been parsed.
        /// </summary>
        private SchemaProviderList nestedObjectsColl;

        #region Schemas
        /// <summary>
        /// Reads NestedObjects directly without triggering ParseSchema, so it returns null if
        /// neither MainSchema nor a ParseData or ReceiveData call with a Columns table has run yet.
        /// </summary>
        public ISchemaProviderList ListSchemas
        {
            get
            {
                log.Debug("Свойство ListSchemas, get");
                return NestedObjects;
            }
        }

        /// <summary>
        /// Looks the attribute up by name in the main schema, building the schema first if it has
        /// not been parsed.
        /// </summary>
        public AttributeInfo this[string name]
        {
            get 
            {
                log.Debug("Свойство this[string], get");
                return MainSchema[name];
            }
        }

        /// <summary>
        /// The first read calls ParseSchema, which also resets the nested list; later reads reuse
        /// the cached provider until the next parse replaces it.
        /// </summary>
        protected PlainSchemaProvider MainSchema
        {
            get
            {
                log.Debug("Свойство MainSchema, get");
                if (mainSchemaRef == null)
                    ParseSchema();

                return mainSchemaRef;
            }
        }

        protected SchemaProviderList NestedObjects
        {
            get 
            {
                log.Debug("Свойство NestedObjects, get"); 
                return nestedObjectsColl; 
            }
        }

        /// <summary>
        /// Like the other collection members below, this delegates to MainSchema, so calling it may
        /// build the schema as a side effect.
        /// </summary>
        public bool Contains(AttributeInfo attribute)
        {
            if (MainSchema == null)
                return false;

            return MainSchema.Contains(attribute);
        }

        public bool Contains(string name)
        {
            if (MainSchema == null)
                return false;

            return MainSchema.Contains(name);
        }

        public void CopyTo(AttributeInfo[] array, int index)
        {
            if (MainSchema == null)
                return;

            MainSchema.CopyTo(array, index);
        }

        public virtual IEnumerator GetEnumerator()
        {
            if (MainSchema == null)
                return null;

            return MainSchema.GetEnumerator();
        }

        public virtual int Count
        {
            get 
            {
                log.Debug("Свойство Count, get");
                if (MainSchema == null)
                    return 0;

                return MainSchema.Count;
            }
        }

        /// <summary>
        /// Builds a schema for the given entity from the client list-item repository list with the
        /// "DefaultAttributesClient" attribute set, using the current session's repository manager,
        /// and binds it to objectID.
        /// </summary>
        protected PlainSchemaProvider CreateSchemaProvider(string entityName, Guid objectID)
        {
            log.Debug("Метод CreateSchemaProvider");
            return new PlainSchemaProvider(SchemaBuilder.CreateSchema(entityName, ConstRepositoryListNames.ListItemClient, "DefaultAttributesClient", SessionContext.CurrentContext.RepositoryManager), objectID);
        }

        protected void ParseNestedObjects()
        {
            nestedObjectsColl = new SchemaProviderList();
        }

        /// <summary>
        /// The entity name is RegisteredDocument, an underscore and the card's TypeSuffix
        /// attribute; for example, a TypeSuffix of "7" gives RegisteredDocument + "_7". Each call
        /// creates a new provider and discards the previous one.
        /// </summary>
        protected void ParseSchema()
        {
            log.Debug("Метод ParseSchema, вход");
            string entityName = ConstEntityNames.RegisteredDocument + "_" + Attributes.GetString("TypeSuffix");
            mainSchemaRef = CreateSchemaProvider(entityName, UID);

            ParseNestedObjects();

            log.Debug("Метод ParseSchema, выход");
        }

        /// <summary>
        /// Runs the base parse first so Data is current, then rebuilds the schema only when the
        /// loaded data holds a Columns table; otherwise the existing schema is kept. The other two
        /// overloads and ReceiveData follow the same rule.
        /// </summary>
        public override void ParseData(DataRow data, ParseDataOptions options)
        {
            log.Debug("Метод ParseData, вход");
            base.ParseData(data, options);
            
            if (Data.Tables.Contains(ConstTableNames.Columns))
                ParseSchema();
            log.Debug("Метод ParseData, выход");
        }

        public override void ParseData(DataTable data, ParseDataOptions options)
        {
            log.Debug("Метод ParseData, вход");
            base.ParseData(data, options);

            if (Data.Tables.Contains(ConstTableNames.Columns))
                ParseSchema();
            log.Debug("Метод ParseData, выход");
        }

        public override void ParseData(DataSet data, IRuntimeParseDataSchema options)
        {
            log.Debug("Метод ParseData, вход");
            base.ParseData(data, options);

            if (Data.Tables.Contains(ConstTableNames.Columns))
                ParseSchema();
            log.Debug("Метод ParseData, выход");
        }

        protected override void ReceiveData(DataSet objectData, Guid requestID, IRuntimeParseDataSchema options)
        {
            log.Debug("Метод ReceiveData, вход");
            base.ReceiveData(objectData, requestID, options);
            if (Data.Tables.Contains(ConstTableNames.Columns))
                ParseSchema();
            log.Debug("Метод ReceiveData, выход");
        }
        #endregion Schemas



        #region IBusinessObject


        public Guid UID
        {
            get { return (Guid)ModelKey; }
        }

        public long ID
        {
            get { return (long)ModelKey; }
        }

        #endregion IBusinessObject

        #region ICollection<AttributeInfo> Members

        public void Add(AttributeInfo item)
        {
            throw new NotImplementedException();
        }

        public void Clear()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reports the collection as read-only to ICollection consumers; its attributes come only
        /// from the parsed schema.
        /// </summary>
        public bool IsReadOnly
        {
            get { return true; }
        }

        public bool Remove(AttributeInfo item)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IEnumerable<AttributeInfo> Members

        /// <summary>
        /// Explicit generic enumerator that returns the same MainSchema enumerator as the
        /// non-generic GetEnumerator.
        /// </summary>
        System.Collections.Generic.IEnumerator<AttributeInfo> System.Collections.Generic.IEnumerable<AttributeInfo>.GetEnumerator()
        {
            if (MainSchema == null)
                return null;

            return MainSchema.GetEnumerator();
        }

        #endregion



    }
}
