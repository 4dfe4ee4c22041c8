using System;
using UserManagerClient;
using System.Windows.Forms;

namespace GarroTor
{
    /// <summary>
    /// Операции (билинг)
    /// </summary>
    [Flags]
    public enum Operations : ulong
    {
        /// <summary>
        /// Загрузить документ в АЛ
        /// </summary>
        Open = 0x1,
        /// <summary>
        /// Сохранить текущий документ
        /// </summary>
        Save = 0x2,
        /// <summary>
        /// Создать новый файл
        /// </summary>
        NewFile = 0x4,
        /// <summary>
        /// Печать текущего документа
        /// </summary>
        Print = 0x8,
        /// <summary>
        /// Отправить текущий документ по почте
        /// </summary>
        SendMail = 0x10,
        /// <summary>
        /// Сканирование нового документа
        /// </summary>
        Scan = 0x20,
        /// <summary>
        /// Пакетное сканирование документов
        /// </summary>
        PacketScan = 0x40,
        /// <summary>
        /// Последнее действие назад
        /// </summary>
        Undo = 0x80,
        /// <summary>
        /// Последнее действие вперед
        /// </summary>
        Redo = 0x100,
        /// <summary>
        /// Вырезать страницу
        /// </summary>
        Cut = 0x200,
        /// <summary>
        /// Скопировать страницу
        /// </summary>
        Copy = 0x400,
        /// <summary>
        /// Вставить страницу
        /// </summary>
        Paste = 0x800,
        /// <summary>
        /// Изменить масштаб просмотра
        /// </summary>
        Zoom = 0x1000,
        /// <summary>
        /// Увеличить масштаб просмотра
        /// </summary>
        ZoomIn = 0x2000,
        /// <summary>
        /// уменьшить масштаб просмотра
        /// </summary>
        ZoomOut = 0x4000,
        /// <summary>
        /// Вписать весь документ в окно просмотра
        /// </summary>
        FitToPage = 0x8000,
        /// <summary>
        /// Вписать текущую страницу в высоту окна
        /// </summary>
        FitToHeight = 0x10000,
        /// <summary>
        /// Вписать текущую страницу в ширину окна просмотра
        /// </summary>
        FitToWidth = 0x20000,
        /// <summary>
        /// Автовыравнивание страницы
        /// </summary>
        Deskew = 0x40000,
        /// <summary>
        /// Стереть содержимое страницы
        /// </summary>
        ErasePage = 0x80000,
        /// <summary>
        /// Отсканировать заново текущую страницу документа
        /// </summary>
        RescanPage = 0x100000,
        /// <summary>
        /// Отсканировать заново весь документ
        /// </summary>
        RescanDocument = 0x200000,
        /// <summary>
        /// Изменить яркость и контрастность изображения
        /// </summary>
        ContrastAndBrightness = 0x400000,
        /// <summary>
        /// выделить фрагмент изображения страницы
        /// </summary>
        Crop = 0x800000,
        /// <summary>
        /// Оптимизировать размер документа
        /// </summary>
        OptimizeSize = 0x1000000,
        /// <summary>
        /// Переместить выделенную страницу на новое место в документе
        /// </summary>
        MovePage = 0x2000000,
        /// <summary>
        /// Удалить страницу (или набор страниц) из текущего документа
        /// </summary>
        DelPage = 0x4000000,
        /// <summary>
        /// Вставить страницу 
        /// </summary>
        InsertPAges = 0x8000000,
        /// <summary>
        /// Повернуть изображение текущей страницы на любой произвольный угол
        /// </summary>
        RotateByAngle = 0x10000000,
        /// <summary>
        /// Повернуть изображение текущей страницы вправо
        /// </summary>
        RotateRight = 0x20000000,
        /// <summary>
        /// Повернуть изображение текущей страницы влево
        /// </summary>
        RotateLeft = 0x40000000,
        /// <summary>
        /// Повернуть изображение текущей страницы на 180 градусов
        /// </summary>
        Rotate180 = 0x80000000,
        /// <summary>
        /// Зеркально отразить изображение по горизонтали
        /// </summary>
        FlipHorisontal = 0x100000000,
        /// <summary>
        /// Зеркально отразить изображение по вертикали
        /// </summary>
        FlipVertical = 0x200000000,
        /// <summary>
        /// Сменить страницу
        /// </summary>
        ChangePage = 0x400000000,
        /// <summary>
        /// Распознавание документа
        /// </summary>
        Recognize = 0x800000000,
        /// <summary>
        /// Псевдокоманда
        /// </summary>
        None = 0x1000000000,
        /// <summary>
        /// Удалить пустые страницы
        /// </summary>
        DelEmptyPages = 0x2000000000,
        /// <summary>
        /// Операция отменнена пользователем
        /// </summary>
        Cancel = 0x4000000000
    };
    /// <summary>
    /// Возможные состояния операций
    /// </summary>
    public static class OperationsState
    {
        /// <summary>
        /// возникла ошибка в момент выполнения операции
        /// </summary>
        public const int cError = 2;
        /// <summary>
        /// операция выполнена успешно
        /// </summary>
        public const int cOK = 1;
        /// <summary>
        /// операция отменена по инициативе пользователя
        /// </summary>
        public const int cCancel = 3;
        /// <summary>
        /// вспомогательная константа вызова метода получения состояния текущей операции
        /// </summary>
        public const int cNoState = 4;
    }


}
