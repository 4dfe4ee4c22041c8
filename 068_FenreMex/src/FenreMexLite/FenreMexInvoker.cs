/*
 * Wraps a scanner object, either created from the "GarroTor.LIEngine" ProgID or supplied by the
 * caller, and asks it to scan into a file. GetFileFromScanner passes a default file name to the
 * object's StartScanFile method through reflection and returns the resulting name, or null when
 * nothing new was saved. Dispose clears the stored instance and releases it as a COM object or
 * IDisposable. Call GetFileFromScanner only before Dispose, because Dispose nulls the stored
 * instance.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace FenreMexLite
{
    /// <summary>
    /// Обертка для вызова функционала модуля GarroTor
    /// </summary>
    public class FenreMexInvoker : IDisposable
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Имя Active X, представляющего сканер.
        /// </summary>
        public const string FenreMexProgId = "GarroTor.LIEngine";

        /// <summary>
        /// Имя метода сканирования в файл
        /// </summary>
        private const string StartScanFileMethod = "StartScanFile";

        /// <summary>
        /// Экземпляр класса, представляющего сканер
        /// </summary>
        private object FenreMexInstance { get; set; }

        /// <summary>
        /// Конструктор, принимающий экземпляр объекта GarroTor
        /// </summary>
        public FenreMexInvoker(object instance)
        {
            // Rejecting null here means GetFileName always has a target whose type it can inspect.
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            FenreMexInstance = instance;
        }

        /// <summary>
        /// If COM creation fails, the exception from CreateComObject propagates and no invoker is
        /// constructed.
        /// </summary>
        public FenreMexInvoker()
            : this(CreateComObject())
        { }

        /// <summary>
        /// Создание COM класса, отвечающего за работу сканера
        /// </summary>
        public static object CreateComObject()
        {
            Log.Debug("вход.");

            try
            {
                // If the ProgID is not registered, GetTypeFromProgID returns null, and
                // CreateInstance then throws; the catch logs that and rethrows.
                var t = Type.GetTypeFromProgID(FenreMexProgId);
                return Activator.CreateInstance(t);
            }
            catch (Exception ex)
            {
                Log.Error("Ошибка создания экземпляра GarroTor: ", ex);
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
            finally
            {
                Log.Debug("выход.");
            }
        }

        /// <summary>
        /// Получает файл ввиде имени со сканера
        /// </summary>
        /// <param name="defaultFileName">Дефолтное имя файла</param>
        /// <returns>Файл со сканера</returns>
        public string GetFileFromScanner(string defaultFileName)
        {
            Log.Debug("вход.");

            try
            {
                //Уборка "мусорных" ресурсов в пуле, чтобы очистить оперативную память
                Log.Debug("Начало работы с FenreMex - уборка мусора");
                GC.Collect();

                string fileName = GetFileName(FenreMexInstance, defaultFileName);
                if (string.IsNullOrEmpty(fileName))
                {
                    Log.Debug("не получен файл со сканера.");
                    return null;
                }

                // Equals is ordinal and case-sensitive. With a default of "scan.pdf", a returned
                // "scan.pdf" yields null, but "SCAN.PDF" is returned as a new file.
                if (fileName.Equals(defaultFileName))
                {
                    Log.Debug("пользователь отказался сохранять отсканированное.");
                    return null;   
                }

                return fileName;
            }
            catch (Exception ex)
            {
                Log.Error("Ошибка получения файла со сканера: ", ex);
                throw;
            }
            finally
            {
                Log.Debug("выход.");
            }
        }

        private static string GetFileName(object instance, string newFileName)
        {
            // требуется рефлексия для привязки к методу на поздней стадии.
            Type curType = instance.GetType();
            // A managed object that declares a public StartScanFile(string) is called directly. A
            // COM wrapper exposes no such method to reflection, so that case falls through to
            // InvokeMember, which dispatches by name at run time.
            MethodInfo startScanFileMethodInfo = curType.GetMethod(
                StartScanFileMethod, BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public, null,
                new[] { typeof(string) }, null);
            string fileName = null;
            if (startScanFileMethodInfo == null)
            {
                fileName = (string)curType.InvokeMember(
                    StartScanFileMethod, BindingFlags.InvokeMethod, null, instance,
                    new object[] { newFileName });
                // Only the late-bound path turns a null result into an exception; a null from the
                // direct path reaches GetFileFromScanner and is treated as no file.
                if (fileName == null)
                {
                    Log.WarnFormat("Метод {0} возвращает null", StartScanFileMethod);
                    throw new InvalidOperationException("StartScanFile method returned null as fileName");
                }
            }
            else
            {
                fileName = (string)startScanFileMethodInfo.Invoke(instance, new object[] { newFileName });
            }
            return fileName;
        }

        /// <summary>
        /// Освобождение экземпляра GarroTor и уборка мусора
        /// </summary>
        public void Dispose()
        {
            Log.Debug("вход.");

            //если нет инстанса сканера, тогда вообще уборку делать не надо
            if (FenreMexInstance == null)
            {
                return;
            }
            try
            {
                //сначала удалим экземпляр GarroTor
                object tmp = FenreMexInstance;
                // The field is cleared before releasing, so a repeated Dispose returns early even
                // if the release below throws.
                FenreMexInstance = null;

                if (Marshal.IsComObject(tmp))
                {
                    // ReleaseComObject decrements the runtime wrapper's reference count rather
                    // than destroying the object outright.
                    Marshal.ReleaseComObject(tmp);
                }
                else if (tmp is IDisposable)
                {
                    ((IDisposable)tmp).Dispose();
                }
            }
            catch (Exception ex)
            {
                Log.Error("Ошибка освобождения памяти от GarroTor: ", ex);
                throw;
            }
            finally
            {
                Log.Debug("Завершена сессия работы с FenreMex - уборка мусора");
                // The collection runs even when releasing failed, because it sits in the finally
                // block.
                GC.Collect();
                Log.Debug("выход.");
            }
        }
    }
}
