/*
 * Enumerates a runtime object list as typed business objects. It walks the rows of the DataTable
 * that the list's _GetContent returns, and it gives each current DataRow back to the list's
 * indexer to get the object. The table's row enumerator is taken once, in the constructor. Later
 * calls that make _GetContent return a different table do not reach an enumerator that already
 * exists. MoveNext and Reset log exceptions and swallow them, while Current logs them and
 * rethrows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using log4net;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.BusinessObjects.Utils
{
    public sealed class ObjectListEnumerator<T> : IEnumerator<T> where T : IBusinessObject
    {
        #region Private Fields

        private static readonly ILog log = LogManager.GetLogger( MethodBase.GetCurrentMethod().DeclaringType );

        /// <summary>
        /// Either the DataTable's row enumerator or, when the list had no table, an enumerator over
        /// an empty list that ends on the first MoveNext.
        /// </summary>
        private IEnumerator internalEnumeratorRef;
        private readonly IRuntimeObjectList sourceListRef;

        #endregion Private Fields

        #region Public Properties

        internal System.Collections.IEnumerator InternalEnumerator
        {
          get 
          {
            log.Debug( "Свойство InternalEnumerator, get" );
            return internalEnumeratorRef; 
          }
        }
        internal IObjectList SourceList
        {
          get 
          {
            log.Debug( "Свойство SourceList, get" );
            return sourceListRef; 
          }
        }

        #endregion Public Properties

        #region Конструктор

        public ObjectListEnumerator( IRuntimeObjectList sourceList )
        {
          log.Debug( "Конструктор, вход" );
            #region Если ошибка создания объекта
            if(sourceList == null ) //если нет ссылки на список
            {
                log.Warn("Пустой параметр на входе");
                throw new ArgumentNullException();
            }
            #endregion Если ошибка создания объекта

            sourceListRef = sourceList;
            try 
            {
              DataTable _DataTable = sourceListRef._GetContent(); //взять данные из строки входящего списка 
              // A null table means no content: an empty enumerator lets foreach finish at once
              // instead of failing on a null Rows.
              if(_DataTable==null) 
              {
                  internalEnumeratorRef = new List<IBusinessObject>().GetEnumerator(); //создать внутренний перечислитель
              }
              else 
              {
                  internalEnumeratorRef = _DataTable.Rows.GetEnumerator(); //создать внутренний перечислитель
              }
            } 
            catch(Exception ex) 
            {
              log.Warn("Объект не создан, прерывание: ", ex);//если ошибка создания объекта
              // Any failure of _GetContent becomes an ApplicationException; the original exception
              // is kept only in the log, not as InnerException.
              throw new ApplicationException("Объект не создан, смотри лог");
            }

            log.Debug( "Конструктор, выход" );
        }

        #endregion Конструктор

        #region Реализация интерфейса IEnumerator<T>
        
        public T Current
        {
            get 
            {
                log.Debug( "Свойство Current, get" );
                try 
                {
                    // Casts the current item to DataRow, lets the source list map it to its
                    // business object, then casts to T; any exception is logged and rethrown with
                    // its stack intact.
                    return (T)sourceListRef[(DataRow)internalEnumeratorRef.Current]; 
                } 
                catch (Exception) 
                {
                  log.Warn("Используйте Метод Reset перед использованием этого свойства"); //неверный вызов
                  throw;
                }
            }
        }

        public bool MoveNext()
        {
            log.Debug( "Метод MoveNext, вход" );
            try 
            {
              // An exception here is logged and reported as false, so a foreach ends quietly as if
              // the rows ran out.
              return internalEnumeratorRef.MoveNext(); //передвинуть ,,каретку''
            } 
            catch  (Exception ex) 
            {
              log.Warn("Случилось прерывание",ex);//ошибка передвижения
              return false;
            }
        }

        public void Reset() 
        {
            log.Debug( "Метод Reset, вход" );
            try 
            {
              // Failures are logged and not rethrown, so the caller gets no signal that the reset
              // did not happen.
              internalEnumeratorRef.Reset(); //сбросить перечислитель 
            } 
            catch (Exception ex) 
            {
              log.Warn("Случилось прерывание",ex); //ошибка сброса 
            }
        }

        #endregion Реализация интерфейса IEnumerator<T>

        #region Реализация интерфейса IEnumerator

        object IEnumerator.Current { get { return Current; } }

        /// <summary>
        /// Empty: disposing the enumerator leaves the source list and its table untouched.
        /// </summary>
        void IDisposable.Dispose() { }

        #endregion Реализация интерфейса IEnumerator
    }
}
