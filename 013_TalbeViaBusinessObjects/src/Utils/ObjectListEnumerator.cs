/*
 * Enumerates the business objects of an IRuntimeObjectList by walking the rows of its DataTable
 * and turning each row into an object only when Current is read. The constructor takes the table
 * once from _GetContent and keeps its row enumerator; Current then passes each DataRow back to the
 * list's DataRow indexer, so the list decides what object, if any, a row yields. Failures in
 * Current, MoveNext and Reset are logged with the list's name and container and rethrown
 * unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using log4net;

using TalbeVia.Repository;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.BusinessObjects.Utils
{
    public sealed class ObjectListEnumerator : IEnumerator<IBusinessObject>
    {
        /// <summary>
        /// Set once in the constructor, either to the table's row enumerator or to the enumerator
        /// of an empty list.
        /// </summary>
        private IEnumerator internalEnumeratorRef;
        private readonly IRuntimeObjectList sourceListRef;

        protected IEnumerator InternalEnumerator
        {
            get
            {
                log.Debug( "Свойство InternalEnumerator, get" );
                return internalEnumeratorRef;
            }
        }

        protected IObjectList SourceList
        {
            get
            {
                log.Debug( "Свойство SourceList, get" );
                return sourceListRef;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectListEnumerator"/> class.
        /// </summary>
        /// <param name="sourceList"> The source list.</param>
        public ObjectListEnumerator( IRuntimeObjectList sourceList )
        {
            log.Debug( "Конструктор, вход" );

            if( sourceList == null )
            {
                log.Warn( "Пустой параметр на входе" );
                throw new ArgumentNullException();
            }
            sourceListRef = sourceList;

            try
            {
                DataTable data = sourceListRef._GetContent();
                // With no table loaded, the enumerator of an empty list is used, so the first
                // MoveNext returns false.
                if( data == null )
                {
                    internalEnumeratorRef = new List<IBusinessObject>().GetEnumerator();
                }
                else
                {
                    internalEnumeratorRef = data.Rows.GetEnumerator();
                }
            }
            catch( Exception ex )
            {
                // Any failure while reading the content is logged with its cause and replaced by
                // an ApplicationException that only points to the log.
                log.Warn( "Объект не создан, прерывание: ", ex );
                throw new ApplicationException( "Объект не создан, смотри лог" );
            }
            log.Debug( "Конструктор, выход" );
        }

        #region Члены IEnumerator<IBusinessObject>

        /// <summary>
        /// Gets the current.
        /// </summary>
        /// <value>The current.</value>
        public IBusinessObject Current
        {
            get
            {
                log.Debug( "Свойство Current, get" );
                try
                {
                    // The row is converted on every read, so reading Current twice calls the
                    // list's indexer twice.
                    return sourceListRef[internalEnumeratorRef.Current as DataRow];
                }
                catch(Exception )
                {
                    log.ErrorFormat("list {0}, container {1}", sourceListRef.Name, sourceListRef.Container );
                    // throw; keeps the original exception and stack trace once the context has
                    // been logged.
                    throw;
                }
            }
        }

        /// <summary>
        /// Advances the enumerator to the next element of the collection.
        /// </summary>
        /// <returns></returns>
        public bool MoveNext()
        {
            log.Debug( "Метод MoveNext, вход" );
            try
            {
                return internalEnumeratorRef.MoveNext();

            }
            catch (Exception) 
            {
                log.ErrorFormat("list {0}, container {1}", sourceListRef.Name, sourceListRef.Container);
                throw;
            }
        }

        /// <summary>
        /// Sets the enumerator to its initial position, which is before the first element in the collection.
        /// </summary>
        public void Reset()
        {
            log.Debug( "Метод Reset, вход" );
            try
            {
                internalEnumeratorRef.Reset();
            }
            catch (Exception) 
            {
                log.ErrorFormat("list {0}, container {1}", sourceListRef.Name, sourceListRef.Container);
                throw; 
            }
        }

        #endregion

        #region Члены IEnumerator

        object IEnumerator.Current
        {
            // The non-generic Current returns the same converted object as the typed one.
            get { return Current; }
        }

        #endregion


        #region Члены IDisposable

        /// <summary>
        /// Holds no resources of its own, so disposing does nothing; the list and its table are not
        /// affected.
        /// </summary>
        void IDisposable.Dispose() { }

        #endregion

        #region Static logging

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        #endregion

    }
}
