/*
 * Exposes a search core to COM clients as a serviced component. Query hands the query text to a
 * wrapped SearchCore, turns the returned table into an array of FoundingFiles records and maps six
 * known exceptions to negative return codes. The last successful result is kept for the
 * FoundingFiles property. The core's DataReceived event is relayed as the parameterless
 * DataReceive event, which COM sinks receive through ICOMSearchCoreEvent. ServerURI reads and
 * writes straight through to the core.
 */
using System;
using System.EnterpriseServices;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Jallevel.SearchEngine.Core;
using System.Data;
using Microsoft.Office.Server.Search.Query;
using Jallevel.SearchEngine.Core.Services;
using System.IO;
using Microsoft.Practices.Composite.Events;

namespace Jallevel.SearchEngine.Core.Services
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [EventTrackingEnabled(true)]
    [ComVisible(true)]
    [ComSourceInterfaces(typeof(ICOMSearchCoreEvent))]
    public class COMSearchCore : ServicedComponent, ICOMSearchCore
    {
        /// <summary>
        /// Created once in the constructor; Query, ServerURI and the relayed event all go through
        /// this instance.
        /// </summary>
        private SearchCore searchCore;
        /// <summary>
        /// Last successful Query result; it is null until a query succeeds and left unchanged when
        /// one fails.
        /// </summary>
        [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_RECORD)]
        private FoundingFiles[] files;

        public static void Main()
        { }
        #region .Constructor
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="COMSearchCore"/>
        /// </summary>
        public COMSearchCore()
        {
            searchCore = new SearchCore();
            // Subscribing here makes every DataReceived raised by the core fire DataReceive on
            // this object.
            searchCore.DataReceived+=new EventHandler<DataEventArgs<DataTable>>(searchCore_DataReceived);
        }
        #endregion
        #region .Delegates
        /// <summary>
        /// Starts as an empty anonymous method, so the relay's Invoke never runs on null, even with
        /// no subscribers.
        /// </summary>
        private DataReceiveDelegate dataReceive = delegate { };
        #endregion
        #region .Events
        public event DataReceiveDelegate DataReceive
        {
            // Synchronized locks on this instance, so concurrent add and remove calls cannot lose
            // a handler.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                dataReceive += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                dataReceive -= value;
            }
        }
        #endregion
        #region .Private
        /// <summary>
        /// The table in e is not passed on; subscribers get only the signal that data arrived.
        /// </summary>
        void searchCore_DataReceived(object sender, DataEventArgs<DataTable> e)
        {
            try
            {
                dataReceive.Invoke();
            }
            catch (Exception ex)
            {

                // An exception from any subscriber is caught here and shown in a WPF message box,
                // so it does not reach the core.
                System.Windows.MessageBox.Show(ex.Message);
            }
            
        }   

        /// <summary>
        /// Builds one record per row, matching columns by caption: a table with 3 rows and columns
        /// Title, Path and Size gives 3 records. Size is ignored, and a missing Title or Path
        /// column leaves that field null.
        /// </summary>
        private FoundingFiles[] PrepareFoundingFiles(System.Data.DataTable receivedFiles)
        {
            // FoundingFiles is a struct, so the elements already exist with null fields and can be
            // assigned in place.
            FoundingFiles[] preferFiles = new FoundingFiles[receivedFiles.Rows.Count];
            int i = 0;
            foreach (DataRow row in receivedFiles.Rows)
            {
                foreach (DataColumn col in receivedFiles.Columns)
                {

                    switch (col.Caption)
                    {
                        case "Title":
                            // ToString turns a DBNull cell into an empty string.
                            preferFiles[i].FileName = row[col].ToString();
                            break;
                        case "Path":
                            preferFiles[i].URL = row[col].ToString();
                            break;
                    }
                    
                }
                i++;
            }
            return preferFiles;
        }

        #endregion
        #region .ICOMSearchCore Members
        /// <summary>
        /// Осуществить поиск
        /// </summary>
        /// <param name="query"></param>
        /// <param name="files">Массив найденных файлов</param>
        /// <returns> 
        ///     <br>0 - поиск завершился успешно</br>
        ///     -1 - Не удалось определить расширение файла
        ///     -2 - Недопустимый формат uri
        ///     -3 - All Noise Query
        ///     -4 - Не правильный запрос
        ///     -5 - Не правильное имя свойства
        ///     -6 - параметр строки равен  null
        /// </returns>
        [return: MarshalAs(UnmanagedType.I4)]
        public int Query([MarshalAs(UnmanagedType.BStr)]string query, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_RECORD, SafeArrayUserDefinedSubType = typeof(FoundingFiles))]out FoundingFiles[] files)
        {
            // Exceptions other than the six caught below pass out of Query unchanged.
            try
            {
                DataTable recievedFiles;
                searchCore.Query(query, out recievedFiles);
                files = PrepareFoundingFiles(recievedFiles);
                // Stored only on success, so after a failing query FoundingFiles still returns the
                // previous result.
                this.files = files;
                return 0;
            }
            catch (FileNotFoundException)
            {
                // Every return path must assign the out parameter; null goes back alongside each
                // error code.
                files=null;
                return -1;
            }
            catch (UriFormatException)
            {
                files = null;
                return -2;
            }
            catch(AllNoiseQueryException)
            {
                files = null;
                return -3;
            }
            catch(QueryMalformedException)
            {
                files = null;
                return -4;
            }
            catch(InvalidPropertyException)
            {
                files = null;
                return -5;
            }
            catch (ArgumentNullException)
            {
                files = null;
                return -6;
            }
        }
        /// <summary>
        /// Поучить результаты последнего запроса
        /// <br>Значение NULL свидетельствует о том, что не был осуществлен запрос</br>
        /// </summary>
        public FoundingFiles[] FoundingFiles
        {
            get 
            {
                return files;
            }
        }

        /// <summary>
        /// Получить или задать uri сервер свойств документов
        /// </summary>
        public string ServerURI
        {
            get { return searchCore.ServerURI; }
            set { searchCore.ServerURI = value; }
        }
        #endregion
    }
    /// <summary>
    /// Структура данных представляющая найденные файлы
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
    [ComVisible(true)]
    public struct FoundingFiles
    {
        /// <summary>
        /// Имя файла
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public string FileName;
        /// <summary>
        /// URL документа
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public string URL;
    }
}
