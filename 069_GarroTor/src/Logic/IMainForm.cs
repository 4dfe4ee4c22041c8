using System;
using GarroTor.Logic.Interface;

namespace GarroTor.Logic
{
    /// <summary>
    /// Представляет основное окно приложения.
    /// </summary>
    public interface IMainForm
    {
        /// <summary>
        /// устанавливаем доступность пунктов меню
        /// </summary>
        /// <param name="props">перечень доступных элементов</param>
        void SetControlsProperties(MainFormControlProperties props);
        
        /// <summary>
        /// Изменить свойства
        /// </summary>
        /// <param name="parameters">Параметры</param>
        void EditProperties(IniParametrs parameters);

        /// <summary>
        /// Закрывает текущий документ.
        /// </summary>
        void CloseDocument();
        
        /// <summary>
        /// Устанавливает отображаемое имя файла
        /// </summary>
        /// <param name="AValue">имя файла</param>
        void SetFileNameText(string AValue);

        /// <summary>
        /// отображает пользователя, вошедшего в систему
        /// </summary>
        /// <param name="AValue">пользователь</param>
        void SetUserNameStatusBar(string AValue);

        /// <summary>
        /// устанавливает доступность панели действий с документами
        /// </summary>
        /// <param name="AValue">доступность панели действий с документами</param>
        void SetUserNameBarBtnOptions(bool AValue);


        /// <summary>
        /// Возвращает индекс записи в DocTable по полному имени файла.
        /// </summary>
        /// <param name="AfileName">полное имя файла.</param>
        /// <returns></returns>
        int GetRowByFileName(string AfileName);

        /// <summary>
        /// Возвращает статус используемого подключения
        /// </summary>
        /// <returns></returns>
        bool GetConnectStatus();

        /// <summary>
        /// конфигурирует окно после подключения к системе
        /// </summary>
        /// <param name="PropForm">параметры</param>
        void SetAfterConnectProperties(PropertiesForm PropForm);

        /// <summary>
        /// возвращает имя распознанного файла
        /// </summary>
        /// <param name="Arow">строка документа в таблице</param>
        /// <returns>имя файла распознанного документа</returns>
        string GetRecognizeFileName(int Arow);

        /// <summary>
        /// Выполняет соединение с системой TalbeVia.
        /// </summary>
        /// <param name="Reconect">параметр перерегистрации</param>
        void ConnectionToTalbeVia(bool Reconect);

        /// <summary>
        /// Количество страниц в документе.
        /// </summary>
        Int32 PageCount { get; }

        /// <summary>
        /// Текущая страница.
        /// </summary>
        Int32 CurrentPage { get; }
        
        /// <summary>
        /// Node methods take the same row index as GetRecognizeFileName, but for the tree list
        /// view.
        /// </summary>
        string GetRecognizeFileNameNode(int Arow);
        string GetStateNode(int Arow);
        /// <summary>
        /// StateOp is a plain int; callers pass a numeric OperationState value such as 1 for
        /// Success.
        /// </summary>
        void SetStateRowNode(string StateId, int Row, int StateOp, string Comments);
    }
}
