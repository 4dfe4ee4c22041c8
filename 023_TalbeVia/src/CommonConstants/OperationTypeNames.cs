namespace TalbeVia.CommonConstants
{
    /// <summary>
    /// Класс констант для типов операций
    /// </summary>
    public class OperationTypeNames
    {

        // ReSharper disable InconsistentNaming
        /// <summary>
        /// Просмотр задачи
        /// </summary>
        public const string ViewTask = "VIEWLDTASK";
        /// <summary>
        /// Просмотр журнала операций
        /// </summary>
        public const int OperationType1 = 1;
        /// <summary>
        /// Операция по просмотру журнала сообщения каждого пользователя
        /// </summary>
        public const int OperationType2 = 2;
        /// <summary>
        /// Просмотр истории состояния документа
        /// </summary>
        public const int OperationType3 = 3;
        /// <summary>
        /// Просмотр историии действия с задачей
        /// </summary>
        public const int OperationType4 = 4;
        /// <summary>
        /// Просмотр операции с объектом сообщения
        /// </summary>
        public const int OperationType5 = 5;
        /// <summary>
        /// просмотр истории действий с адресом
        /// </summary>
        public const int OperationType6 = 6;
        /// <summary>
        /// Просмотр истории действий с объектами файла и версии
        /// </summary>
        public const int OperationType7 = 7;
        /// <summary>
        /// Просмотр списка словарей
        /// </summary>
        public const int OperationType8 = 8;
        /// <summary>
        /// Редактирования словарей
        /// </summary>
        public const int OperationType9 = 9;
        /// <summary>
        /// Просмотр доступных документов пользователю
        /// </summary>
        public const int OperationType10 = 10;
        /// <summary>
        /// удаление словаря типов документов
        /// </summary>
        public const string DeleteDocumentTypeVoc = "DELDOCUMTYPEVOC";
        /// <summary>
        /// Создание словаря типов документа
        /// </summary>
        public const int OperationType12 = 12;
        /// <summary>
        /// Создание словаря типов документов
        /// </summary>
        public const int OperationType13 = 13;
        /// <summary>
        /// Редактирование записи словаря типов документов
        /// </summary>
        public const int OperationType14 = 14;
        /// <summary>
        /// Создание словаря "Сотрудники"
        /// </summary>
        public const int OperationType15 = 15;
        /// <summary>
        /// Создание данных "Сотрудники"
        /// </summary>
        public const int OperationType16 = 16;
        /// <summary>
        /// Редактирование данных словаря "Сотрудники"
        /// </summary>
        public const int OperationType17 = 17;
        /// <summary>
        /// Редактирование полного имени словаря "Сотрудники"
        /// </summary>
        public const int OperationType18 = 18;
        /// <summary>
        /// Удаление данных "Сотрудники"
        /// </summary>
        public const int OperationType19 = 19;
        /// <summary>
        /// Разрешить доступ к сотруднику
        /// </summary>
        public const int OperationType20 = 20;
        /// <summary>
        /// Редактирование доступа к сотруднику
        /// </summary>
        public const int OperationType21 = 21;
        /// <summary>
        /// Удаление доступа к сотруднику
        /// </summary>
        public const int OperationType22 = 22;
        /// <summary>
        /// Установка полномочий на документ сотрудникам
        /// </summary>
        public const int OperationType23 = 23;
        /// <summary>
        /// Просмотр документов
        /// </summary>
        public const string ViewDocuments = "DOCUMENTLIST";
        /// <summary>
        /// Создание документа
        /// </summary>
        public const string CreateDocument = "NEWDOCUMENT";
        /// <summary>
        /// Редактирование документа
        /// </summary>
        public const string EditDocument = "EDITDOCUMENT";
        /// <summary>
        /// Удаление документа
        /// </summary>
        public const string DeleteDocument = "DELDOCUMENT";
        /// <summary>
        /// просмотр входящей контрольной почты
        /// </summary>
        public const string InboxView = "INBOXVIEW";
        /// <summary>
        /// Просмотр отправленной контрольной почты
        /// </summary>
        public const string OutboxView = "OUTBOXVIEW";
        /// <summary>
        /// Создание поручения
        /// </summary>
        public const string NewMessage = "NEWMESSAGE";
        /// <summary>
        /// Просмотр сообщения
        /// </summary>
        public const int OperationType31 = 31;
        /// <summary>
        /// Создание новой версии всех выделенных фйлов внутренним редактором
        /// </summary>
        public const string CreateNewFileVersion = "NEWVERSION";
        /// <summary>
        /// Создание новой версии выделенных фйлов программой
        /// </summary>
        public const int OperationType33 = 33;
        /// <summary>
        /// Создание новой версии файлов по URL внутренним редактором
        /// </summary>
        public const int OperationType34 = 34;
        /// <summary>
        /// Создание новой версии файлов по URL программой
        /// </summary>
        public const int OperationType35 = 35;
        /// <summary>
        /// Удаление версии
        /// </summary>
        public const string DeleteVersion = "DELVERSION";
        /// <summary>
        /// Создание новой ссылки на файл
        /// </summary>
        public const int OperationType37 = 37;
        /// <summary>
        /// Архивировать документ
        /// </summary>
        public const string ArchiveDocument = "ARCHIVEDOCUMENT";
        /// <summary>
        /// Разархивировать документ
        /// </summary>
        public const string DeArchiveDocument = "DEARCHIVEDOCUMENT";
        /// <summary>
        /// Редактирование поручения
        /// </summary>
        public const string EditInstraction = "EDITMESSAGE";
        /// <summary>
        /// Удаление поручения
        /// </summary>
        public const string DeleteInstruction = "DELMESSAGE";
        /// <summary>
        /// Доклад по инструкции
        /// </summary>
        public const string ReportMessage = "REPORTMESSAGE";
        /// <summary>
        /// Просмотр инструкции
        /// </summary>
        public const string OpenInstruction = "OPENMESSAGE";
        /// <summary>
        /// Контролировать перенаправленную инструкцию
        /// </summary>
        public const string RedirectMessage = "REDIRECTMESSAGE";
        /// <summary>
        /// Пометить инструкцию как "ВЗЯТО К ИСПОЛНЕНИЮ"
        /// </summary>
        public const string TakeMessage = "TAKEMESSAGE";
        /// <summary>
        /// Создание группы сотрудников
        /// </summary>
        public const int OperationType46 = 46;
        /// <summary>
        /// Переименование группы
        /// </summary>
        public const int OperationType47 = 47;
        /// <summary>
        /// Удаление группы
        /// </summary>
        public const int OperationType48 = 48;
        /// <summary>
        /// Добавление в группу пользователей
        /// </summary>
        public const int OperationType49 = 49;
        /// <summary>
        /// Удаление из группы пользователя
        /// </summary>
        public const int OperationType50 = 50;
        /// <summary>
        /// Создание группы исполнителей
        /// </summary>
        public const int OperationType51 = 51;
        /// <summary>
        /// Переименование группы исполнителей
        /// </summary>
        public const int OperationType52 = 52;
        /// <summary>
        /// Удаление группы исполнителей
        /// </summary>
        public const int OperationType53 = 53;
        /// <summary>
        /// Добавление в  группу исполнителей пользователя
        /// </summary>
        public const int OperationType54 = 54;
        /// <summary>
        /// Удаление из группы исполнителей пользователя
        /// </summary>
        public const int OperationType55 = 55;
        /// <summary>
        /// Перемещение группы сотрудников
        /// </summary>
        public const int OperationType56 = 56;
        /// <summary>
        /// Перемещение группы исполнителей
        /// </summary>
        public const int OperationType57 = 57;
        /// <summary>
        /// Перемещение группы сотрудников
        /// </summary>
        public const int OperationType58 = 58;
        /// <summary>
        /// Перемещение группы исполнителей
        /// </summary>
        public const int OperationType59 = 59;
        /// <summary>
        /// Архивировать файл
        /// </summary>
        public const int OperationType60 = 60;
        /// <summary>
        /// Разархивировать файл
        /// </summary>
        public const int OperationType61 = 61;
        /// <summary>
        /// Выделение файла под редактирование версии с помощью внутреннего редактора
        /// </summary>
        public const int OperationType62 = 62;
        /// <summary>
        /// Выделение файла под редактирование версии с помощью стороннего редактора
        /// </summary>
        public const int OperationType63 = 63;
        /// <summary>
        /// Чекотут(не сохранение в базе данных) с помощью внутреннего редактора
        /// </summary>
        public const int OperationType64 = 64;
        /// <summary>
        /// Чекотут(не сохранение в базе данных) с помощью стороннего редактора
        /// </summary>
        public const int OperationType65 = 65;
        /// <summary>
        /// Сохранение версии во внутреннем модуле
        /// </summary>
        public const int OperationType66 = 66;
        /// <summary>
        /// Сохранение версии  с помощью стороннего редактора
        /// </summary>
        public const int OperationType67 = 67;
        /// <summary>
        /// чекаут с отменой
        /// </summary>
        public const string UndoCheckoutFileVersion = "REMEDITVERSION";
        /// <summary>
        /// Редактирование файла
        /// </summary>
        public const int OperationType69 = 69;
        /// <summary>
        /// Сохранение файла
        /// </summary>
        public const int OperationType70 = 70;
        /// <summary>
        /// Создание словаря "Контрагенты"
        /// </summary>
        public const string CreatePartnerVocabulary = "NEWPARTNERVOC";
        /// <summary>
        /// Создание данных словаря Контрагенты
        /// </summary>
        public const int OperationType72 = 72;
        /// <summary>
        /// Редактирование данных словаря Контрагенты
        /// </summary>
        public const int OperationType73 = 73;
        /// <summary>
        /// Редактирование имени словаря Контрагенты
        /// </summary>
        public const int OperationType74 = 74;
        /// <summary>
        /// Удаление данных словаря Контрагенты
        /// </summary>
        public const int OperationType75 = 75;
        /// <summary>
        /// Перемещение групп вложенности словаря Контрагенты
        /// </summary>
        public const int OperationType76 = 76;
        /// <summary>
        /// Установка полномочий для словаря Контрагенты
        /// </summary>
        public const int OperationType77 = 77;
        /// <summary>
        /// Экспорт данных словаря
        /// </summary>
        public const int OperationType78 = 78;
        /// <summary>
        /// Скрытие данных словаря
        /// </summary>
        public const int OperationType79 = 79;
        /// <summary>
        /// Отображение данных словаря
        /// </summary>
        public const int OperationType80 = 80;
        /// <summary>
        /// Перемещения данных словаря
        /// </summary>
        public const int OperationType81 = 81;
        /// <summary>
        /// Создание словаря произвольного
        /// </summary>
        public const int OperationType82 = 82;
        /// <summary>
        /// Создание данных произвольного словаря
        /// </summary>
        public const int OperationType83 = 83;
        /// <summary>
        /// Редактирование данных произвольного словаря
        /// </summary>
        public const int OperationType84 = 84;
        /// <summary>
        /// Редактирование имени произвольного словаря
        /// </summary>
        public const int OperationType85 = 85;
        /// <summary>
        /// Удаление данных произвольного словаря
        /// </summary>
        public const int OperationType86 = 86;
        /// <summary>
        /// Перемещение групп произвольного словаря
        /// </summary>
        public const int OperationType87 = 87;
        /// <summary>
        /// Установка полномочий для системного словаря "Типовые решения"
        /// </summary>
        public const int OperationType88 = 88;
        /// <summary>
        /// Экспорт данных системного словаря "Типовые решения"
        /// </summary>
        public const int OperationType89 = 89;
        /// <summary>
        /// Установка полномочий на системный словарь Контрагенты сотрудникам
        /// </summary>
        public const int OperationType90 = 90;
        /// <summary>
        /// Установка полномочий на системный словарь Контрагенты группе исполнителей
        /// </summary>
        public const int OperationType91 = 91;
        /// <summary>
        /// Установка полномочий на произвольный словарь сотрудникам
        /// </summary>
        public const int OperationType92 = 92;
        /// <summary>
        /// Установка полномочий на произвольный словарь группе исполнителей
        /// </summary>
        public const int OperationType93 = 93;
        /// <summary>
        /// Создание тараба
        /// </summary>
        public const int OperationType94 = 94;
        /// <summary>
        /// Редактирование тараба
        /// </summary>
        public const int OperationType95 = 95;
        /// <summary>
        /// Удаление тараба
        /// </summary>
        public const int OperationType96 = 96;
        /// <summary>
        /// Назначение тарабу прав
        /// </summary>
        public const int OperationType97 = 97;
        /// <summary>
        /// Перемещение тарабов
        /// </summary>
        public const int OperationType98 = 98;
        /// <summary>
        /// Просмотр уведомлений
        /// </summary>
        public const int OperationType99 = 99;
        /// <summary>
        /// редактирование уведомлений
        /// </summary>
        public const int OperationType100 = 100;
        /// <summary>
        /// Пометить уведомкление как прочитанное
        /// </summary>
        public const int OperationType101 = 101;
        /// <summary>
        /// Пометить уведомление как непрочитанное
        /// </summary>
        public const int OperationType102 = 102;
        /// <summary>
        /// удалить моё уведомление
        /// </summary>
        public const int OperationType103 = 103;
        /// <summary>
        /// удалить уведомление сотрудника
        /// </summary>
        public const int OperationType104 = 104;
        /// <summary>
        /// пометить моё уведомление как прочитанное
        /// </summary>
        public const int OperationType105 = 105;
        /// <summary>
        /// пометить моё уведомление как не прочитанное
        /// </summary>
        public const int OperationType106 = 106;
        /// <summary>
        /// Пометить уведомление сотрудника как прочитанное
        /// </summary>
        public const int OperationType107 = 107;
        /// <summary>
        /// Пометить уведомление сотрудника как непрочитанное
        /// </summary>
        public const int OperationType108 = 108;
        /// <summary>
        /// Создание уведомления
        /// </summary>
        public const int OperationType109 = 109;
        /// <summary>
        /// Просмотр операции с уведомлением
        /// </summary>
        public const int OperationType110 = 110;
        /// <summary>
        /// Просмотра операции с уведомлем сотрудника
        /// </summary>
        public const int OperationType111 = 111;
        /// <summary>
        /// Создание папки
        /// </summary>
        public const int OperationType112 = 112;
        /// <summary>
        /// Переименование папки
        /// </summary>
        public const int OperationType113 = 113;
        /// <summary>
        /// Удаление папки
        /// </summary>
        public const int OperationType114 = 114;
        /// <summary>
        /// Перемещение папки
        /// </summary>
        public const int OperationType115 = 115;
        /// <summary>
        /// Добавлениеи документа в папку
        /// </summary>
        public const int OperationType116 = 116;
        /// <summary>
        /// Удаление документа из папки
        /// </summary>
        public const int OperationType117 = 117;
        /// <summary>
        /// Перемещение документа их папки в папку
        /// </summary>
        public const int OperationType118 = 118;
        /// <summary>
        /// Добавление прав на папку
        /// </summary>
        public const int OperationType119 = 119;
        /// <summary>
        /// Создание узла в словаре
        /// </summary>
        public const int OperationType120 = 120;
        /// <summary>
        /// Создание записи словаря
        /// </summary>
        public const int OperationType121 = 121;
        /// <summary>
        /// Редактирование записи словаря
        /// </summary>
        public const int OperationType122 = 122;
        /// <summary>
        /// Переименование узла словаря
        /// </summary>
        public const int OperationType123 = 123;
        /// <summary>
        /// Удаление записи словаря
        /// </summary>
        public const int OperationType124 = 124;
        /// <summary>
        /// Перемещение записи словаря
        /// </summary>
        public const int OperationType125 = 125;
        /// <summary>
        /// Установка прав на словарь сотрудникам
        /// </summary>
        public const int OperationType126 = 126;
        /// <summary>
        /// Установка прав на словарь группе
        /// </summary>
        public const int OperationType127 = 127;
        /// <summary>
        /// Экспорт данных словаря в словарь произвольные значения
        /// </summary>
        public const int OperationType128 = 128;
        /// <summary>
        /// Перемещение документа
        /// </summary>
        public const string MoveDocument = "MOVEDOCUMENT";
        /// <summary>
        /// Изменение типа документа
        /// </summary>
        public const int OperationType134 = 134;
        /// <summary>
        /// Экспорт данных словаря в словарь типов документов
        /// </summary>
        public const int OperationType135 = 135;
        /// <summary>
        /// Экспорт данных словаря в словарь контрагенты
        /// </summary>
        public const int OperationType138 = 138;
        /// <summary>
        /// Экспорт данных словаря в словарь "Сотрудники"
        /// </summary>
        public const int OperationType139 = 139;
        /// <summary>
        /// просмотр операции с архивом исходящей контрольной почты
        /// </summary>
        public const string ViewOutboxArchive = "VIEWOUTBOXARCHIVE";
        /// <summary>
        /// просмотр операции с архивом входящей контрольной почты
        /// </summary>
        public const string ViewInboxArchive = "VIEWINBOXARCHIVE";
        /// <summary>
        /// Создание файла внутренним редактором
        /// </summary>
        public const int OperationType142 = 142;
        /// <summary>
        /// Создание файла сторонним редактором
        /// </summary>
        public const int OperationType143 = 143;
        /// <summary>
        /// Импорт из XML
        /// </summary>
        public const int OperationType144 = 144;
        /// <summary>
        /// Экспорт в XML
        /// </summary>
        public const int OperationType145 = 145;
        /// <summary>
        /// Просмотр операций состояния подключённых документов
        /// </summary>
        public const string ViewDocMessages = "DOCMESSAGE";
        /// <summary>
        /// Изменение метаданных системного словаря «Контрагенты»
        /// </summary>
        public const int OperationType147 = 147;
        /// <summary>
        /// Создание записи словаря достававчики.
        /// </summary>
        public const int OperationType148 = 148;
        /// <summary>
        /// Редактирование записи словаря достававчики.
        /// </summary>
        public const int OperationType149 = 149;
        /// <summary>
        /// Создание записи словаря достававчики.
        /// </summary>
        public const int OperationType150 = 150;
        /// <summary>
        /// Получение контрагента по ИНН, КПП и признаку резидент
        /// </summary>
        public const int OperationType151 = 151;
        /// <summary>
        /// Поиск контрагента по ИНН или ОГРН
        /// </summary>
        public const int OperationType152 = 152;
        /// <summary>
        /// Добавление контрагента из сервиса <Спарк-Интерфакс>
        /// </summary>
        public const int OperationType153 = 153;
        /// <summary>
        /// Добавление новой версии внешнего файла в TalbeVia
        /// </summary>
        public const int OperationType154 = 154;
        /// <summary>
        /// Изменение значения атрибута Точность отображения для выбранных объектов
        /// </summary>
        public const int OperationType155 = 155;
        /// <summary>
        /// Создание нового файла из контрола
        /// </summary>
        public const int OperationType156 = 156;
        /// <summary>
        /// Создание новой версии файлов, открытого в другом формате, из контрола
        /// </summary>
        public const int OperationType157 = 157;
        /// <summary>
        /// Сохранение версии файла
        /// </summary>
        public const int OperationType158 = 158;
        /// <summary>
        /// Сохранение версии файла из контрола
        /// </summary>
        public const int OperationType159 = 159;
        /// <summary>
        /// Перемещение файла в соответствии с рреабзованием каталога хранения
        /// </summary>
        public const int OperationType160 = 160;
        /// <summary>
        /// Определение зависимых процессов при удалении файла
        /// </summary>
        public const int OperationType161 = 161;
        /// <summary>
        /// Ручное определение зависимых процессов при удалении файла
        /// </summary>
        public const int OperationType162 = 162;
        /// <summary>
        /// Добавление новой версии незарегистрированного файла для регистрации 
        /// </summary>
        public const int OperationType163 = 163;
        /// <summary>
        /// Подписание версии файла
        /// </summary>
        public const int OperationType164 = 164;
        /// <summary>
        /// Визирование версии файла
        /// </summary>
        public const int OperationType165 = 165;
        /// <summary>
        /// Открытие файла из контрола
        /// </summary>
        public const int OperationType166 = 166;
        /// <summary>
        /// Удаление групп сотрудников и пользователя
        /// </summary>
        public const int OperationType167 = 167;
        /// <summary>
        /// Операция удаления данных системного словаря Сотрудники
        /// </summary>
        public const int OperationType168 = 168;
        /// <summary>
        /// ОПерация удаления данных системного словаря Сотрудники
        /// </summary>
        public const string DeleteUserVoc = "DELUSERSVOC";
        /// <summary>
        /// ОПерация удаления данных системного словаря (Журнал)
        /// </summary>
        public const int OperationType170 = 170;
        /// <summary>
        /// Перенос документа в папку
        /// </summary>
        public const int OperationType171 = 171;
        /// <summary>
        /// удаление документа из папки
        /// </summary>
        public const int OperationType172 = 172;
        /// <summary>
        /// Перенос документов в папку (не в сервисе)
        /// </summary>
        public const int OperationType173 = 173;
        /// <summary>
        /// удаление документов из папки (не в сервисе!!!)
        /// </summary>
        public const int OperationType174 = 174;
        /// <summary>
        /// Грант прав на документ сотрудникам
        /// </summary>
        public const int OperationType175 = 175;
        /// <summary>
        /// отзыв прав на документ сотрудникам
        /// </summary>
        public const int OperationType176 = 176;
        /// <summary>
        /// Грант прав на документ группе сотрудников
        /// </summary>
        public const int OperationType177 = 177;
        /// <summary>
        /// отзыв прав на документ группе сотрудников
        /// </summary>
        public const int OperationType178 = 178;
        /// <summary>
        /// Грант прав на словарь системный сотрудникам
        /// </summary>
        public const int OperationType179 = 179;
        /// <summary>
        /// отзыв прав на словарь системный сотрудникам
        /// </summary>
        public const int OperationType180 = 180;
        /// <summary>
        /// Просмотр полномочий документов
        /// </summary>
        public const int OperationType181 = 181;
        /// <summary>
        /// Просмотр полномочий произвольного словаря
        /// </summary>
        public const int OperationType182 = 182;
        /// <summary>
        /// Просмотр полномочий системного словаря
        /// </summary>
        public const int OperationType183 = 183;
        /// <summary>
        /// Операция по перемещению словаря типов документов
        /// </summary>
        public const int OperationType190 = 190;
        /// <summary>
        /// касса
        /// </summary>
        public const int OperationType200 = 200;
        /// <summary>
        /// ком.предложение прих
        /// </summary>
        public const int OperationType201 = 201;
        /// <summary>
        /// ком.предложение расх
        /// </summary>
        public const int OperationType202 = 202;
        /// <summary>
        /// ком.предолжение перем
        /// </summary>
        public const int OperationType203 = 203;
        /// <summary>
        /// предоплата прих
        /// </summary>
        public const int OperationType204 = 204;
        /// <summary>
        /// предоплата расх
        /// </summary>
        public const int OperationType205 = 205;
        /// <summary>
        /// статус операции
        /// </summary>
        public const int OperationType206 = 206;
        /// <summary>
        /// Просмотр документов
        /// </summary>
        public const string ViewDocument = "VIEWDOCUMENT";
        /// <summary>
        /// Операция по заведению читсера
        /// </summary>
        public const int OperationType300 = 300;
        /// <summary>
        /// Операция отправлено на подпись
        /// </summary>
        public const string ToSign = "TOSIGN";
        /// <summary>
        /// операция отправлено на визирование
        /// </summary>
        public const string ToVise = "TOVISE";
        /// <summary>
        /// Операция отправлено на исполнение
        /// </summary>
        public const int OperationType303 = 303;
        /// <summary>
        /// Операция регистрации документа
        /// </summary>
        public const int OperationType304 = 304;
        /// <summary>
        /// Операция создания резолюции
        /// </summary>
        public const int OperationType306 = 306;
        /// <summary>
        /// Операция фиксации словаря контрагенты
        /// </summary>
        public const string FixPartnerVocabulary = "FIXPARTNERVOC";
        /// <summary>
        /// Сканирование сканером Wang
        /// </summary>
        public const int OperationType340 = 340;
        /// <summary>
        /// Сканирование сканером Wang из 1с
        /// </summary>
        public const int OperationType341 = 341;
        /// <summary>
        /// Трансформация преобразованного файла сансера
        /// </summary>
        public const int OperationType342 = 342;
        /// <summary>
        /// трансформация файла сканера из 1с
        /// </summary>
        public const int OperationType343 = 343;
        /// <summary>
        /// Просмотр документа на компьютерах сканирования
        /// </summary>
        public const int OperationType344 = 344;
        /// <summary>
        /// Просмотр документа на компьютерах сканирования из 1с
        /// </summary>
        public const int OperationType345 = 345;
        /// <summary>
        /// Загрузка библиотеки компонентов из базы данных
        /// </summary>
        public const int OperationType399 = 399;
        /// <summary>
        /// Заведение нового участника сделки
        /// </summary>
        public const int OperationType400 = 400;
        /// <summary>
        /// Заведение раздела сделки
        /// </summary>
        public const int OperationType401 = 401;
        /// <summary>
        /// перемещение раздела сделки
        /// </summary>
        public const int OperationType402 = 402;
        /// <summary>
        /// Переименование раздела сделки
        /// </summary>
        public const int OperationType403 = 403;
        /// <summary>
        /// Удаление раздела сделки
        /// </summary>
        public const int OperationType404 = 404;
        /// <summary>
        /// Операция создания файла версии
        /// </summary>
        public const int OperationType405 = 405;
        /// <summary>
        /// Операция удаления файла версии
        /// </summary>
        public const int OperationType406 = 406;
        /// <summary>
        /// операция сохранения файла версии
        /// </summary>
        public const int OperationType407 = 407;
        /// <summary>
        /// операция выделения версии файла под редактирование
        /// </summary>
        public const int OperationType408 = 408;
        /// <summary>
        /// операция снятия выделения с файла версии 
        /// </summary>
        public const int OperationType409 = 409;
        /// <summary>
        /// операция сканирование образа файла версии
        /// </summary>
        public const int OperationType410 = 410;
        /// <summary>
        /// создание микроблога сделки
        /// </summary>
        public const int OperationType411 = 411;
        /// <summary>
        /// Удаление записи в микроблоге сделки
        /// </summary>
        public const int OperationType412 = 412;
        /// <summary>
        /// Удаление участника в сделки
        /// </summary>
        public const int OperationType413 = 413;
        /// <summary>
        /// Удаление записи старта сделки
        /// </summary>
        public const int OperationType414 = 414;
        /// <summary>
        /// изменение этапа в сделки
        /// </summary>
        public const int OperationType415 = 415;
        /// <summary>
        /// операция изменения статуса сделки
        /// </summary>
        public const int OperationType416 = 416;
        /// <summary>
        /// операция изменения участника сделки
        /// </summary>
        public const int OperationType417 = 417;
        /// <summary>
        /// удаление документа версии файла раздела сделки
        /// </summary>
        public const int OperationType418 = 418;
        /// <summary>
        /// создание документа версии файла раздела сделки
        /// </summary>
        public const int OperationType419 = 419;
        /// <summary>
        /// добавление документа версии файла сделки
        /// </summary>
        public const int OperationType420 = 420;
        /// <summary>
        /// операция по редактированию номера договора
        /// </summary>
        public const int OperationType421 = 421;
        /// <summary>
        /// операция по  созданию записи о старте
        /// </summary>
        public const int OperationType422 = 422;
        /// <summary>
        /// операция по изменению записи о старте
        /// </summary>
        public const int OperationType423 = 423;
        /// <summary>
        /// операция изменения типа раздела сделки
        /// </summary>
        public const int OperationType424 = 424;
        /// <summary>
        /// операция грант прав на сделку
        /// </summary>
        public const int OperationType425 = 425;
        /// <summary>
        /// The value equals the number in the name, as for every numeric code in this class, and no
        /// other constant here uses 426. Because it is a public const, callers compile the number
        /// into their own assemblies, so changing it only takes effect in code that is rebuilt
        /// against this class.
        /// </summary>
        public const int OperationType426 = 426;
        /// <summary>
        /// операция рускрыть словарь к использованию в заполнении контрагентов
        /// </summary>
        public const string ClosePartnerVocabulary = "CLOSEPARTNER";
        /// <summary>
        /// операция изменения типа раздела сделки
        /// </summary>
        public const int OperationType428 = 428;
        /// <summary>
        /// операция загрузки исходного файла в доп кластер
        /// </summary>
        public const int OperationType429 = 429;
        /// <summary>
        /// операция загрузки файла сделки в доп кластер
        /// </summary>
        public const int OperationType430 = 430;
        /// <summary>
        /// операция переименования файла сделки
        /// </summary>
        public const int OperationType431 = 431;
        /// <summary>
        /// операция грант прав на файл  сделки
        /// </summary>
        public const int OperationType432 = 432;
        /// <summary>
        /// Получение версии файла
        /// </summary>
        public const string GetFileVersion = "GETVERSION";
        /// <summary>
        /// Заведение нового участника в словаре достававчики
        /// </summary>
        public const int OperationType451 = 451;
        /// <summary>
        /// Заведение нового участника + расчетный счет в словаре достававчики
        /// </summary>
        public const int OperationType452 = 452;
        /// <summary>
        /// Задание контактного лица в словаре участников "достававчики"
        /// </summary>
        public const int OperationType453 = 453;
        /// <summary>
        /// Связывание участника с объектом TalbeVia
        /// </summary>
        public const int OperationType454 = 454;
        /// <summary>
        /// Внесение изменений в карточку участника "достававчики"
        /// </summary>
        public const int OperationType455 = 455;
        /// <summary>
        /// Внесение изменений в карточку участника контактного лица
        /// </summary>
        public const int OperationType456 = 456;
        /// <summary>
        /// Появление нового документа в таблице МонитоРинга
        /// </summary>
        public const int OperationType457 = 457;
        /// <summary>
        /// прочитать документ из таблицы МониторинГа
        /// </summary>
        public const int OperationType458 = 458;
        /// <summary>
        /// пометить документ как не прочитанный в таблице мониторинга
        /// </summary>
        public const int OperationType459 = 459;
        /// <summary>
        /// пометить документ как черновой в таблице мониторинга
        /// </summary>
        public const int OperationType460 = 460;
        /// <summary>
        /// Применить изменения для связанных документов
        /// </summary>
        public const int OperationType462 = 462;
        /// <summary>
        /// Операция контроля для связанных документов
        /// </summary>
        public const int OperationType463 = 463;
        /// <summary>
        /// Процесс сохранения атрибутов для группы связанных документов
        /// </summary>
        public const int OperationType464 = 464;
        /// <summary>
        /// Добавление записей в словарь без списков выбора через сервис
        /// </summary>
        public const int OperationType465 = 465;
        /// <summary>
        /// Процесс создания связанного документа
        /// </summary>
        public const int OperationType466 = 466;
        /// <summary>
        /// Редактирование файла версии 
        /// </summary>
        public const string ReplaceFileVersion = "PUTVERSION";
        /// <summary>
        /// Регистрация документа списываем ТМЦ
        /// </summary>
        public const int OperationType472 = 472;
        /// <summary>
        /// регистрация документа оприходование ТМЦ
        /// </summary>
        public const int OperationType473 = 473;
        /// <summary>
        /// Регистрация документа перемещение ЖМЦ
        /// </summary>
        public const int OperationType474 = 474;
        /// <summary>
        /// Создание организации
        /// </summary>
        public const int OperationType475 = 475;
        /// <summary>
        /// Создание структуры в организации
        /// </summary>
        public const int OperationType476 = 476;
        /// <summary>
        /// Создание сотрудника в организации
        /// </summary>
        public const int OperationType477 = 477;
        /// <summary>
        /// Включение в класс сотрудников
        /// </summary>
        public const int OperationType478 = 478;
        /// <summary>
        /// Редактирование данных по сотруднику
        /// </summary>
        public const int OperationType479 = 479;
        /// <summary>
        /// Редактирование данных по сотруднику в сервисе
        /// </summary>
        public const int OperationType480 = 480;
        /// <summary>
        /// Редактирование фамилии сотрудника в сервисе
        /// </summary>
        public const int OperationType481 = 481;
        /// <summary>
        /// Редактирование данных по сотруднику
        /// </summary>
        public const int OperationType482 = 482;
        /// <summary>
        /// Операция выделения файла для редактирования
        /// </summary>
        public const string EditFile = "GETVERSIONTOEDIT";
        /// <summary>
        /// Операция по удалению сотрудника из сервера
        /// </summary>
        public const int OperationType484 = 484;
        /// <summary>
        /// Удаление из класса сотрудника
        /// </summary>
        public const int OperationType485 = 485;
        /// <summary>
        /// заведение нового файла в составе документа
        /// </summary>
        public const string CreateFile = "NEWFILE";
        /// <summary>
        /// Перемещение файла документа в каталоге по дате
        /// </summary>
        public const int OperationType487 = 487;
        /// <summary>
        /// перемещение файла документа в папку
        /// </summary>
        public const int OperationType488 = 488;
        /// <summary>
        /// Выгрузка файла из каталога
        /// </summary>
        public const int OperationType489 = 489;
        /// <summary>
        /// Удаление версии файла
        /// </summary>
        public const string DeleteFile = "DELFILE";
        /// <summary>
        /// Перемещение структуры между организация
        /// </summary>
        public const int OperationType491 = 491;
        /// <summary>
        /// Перемещение структуры в организации
        /// </summary>
        public const int OperationType492 = 492;
        /// <summary>
        /// Перемещение сотрудника внутри структуры
        /// </summary>
        public const int OperationType493 = 493;
        /// <summary>
        /// Перемещение сотрудника между организациями
        /// </summary>
        public const int OperationType494 = 494;
        /// <summary>
        /// Перемещение сотрудника в структуре организации
        /// </summary>
        public const int OperationType495 = 495;
        /// <summary>
        /// операция редактирования атрибутов файла
        /// </summary>
        public const string EditFileProperties = "FILEPROPERTIES";
        /// <summary>
        /// Операция удаления перемещаемого файла в кеше
        /// </summary>
        public const int OperationType497 = 497;
        /// <summary>
        /// операция выгрузки перемещаемого файла из источника для дальнейшего перемещения
        /// </summary>
        public const int OperationType498 = 498;
        /// <summary>
        /// Открытие документа  для просмотра (инструкции)
        /// </summary>
        public const int OperationType577 = 577;
        /// <summary>
        /// Создания документ
        /// </summary>
        public const int OperationType578 = 578;
        /// <summary>
        /// Редактирование документа
        /// </summary>
        public const int OperationType579 = 579;
        /// <summary>
        /// удаление документа
        /// </summary>
        public const int OperationType580 = 580;
        /// <summary>
        /// ОТкрытие документа на редактирования
        /// </summary>
        public const int OperationType581 = 581;
        /// <summary>
        /// Регистрация документа
        /// </summary>
        public const int OperationType582 = 582;
        /// <summary>
        /// операция пометить прочитанным
        /// </summary>
        public const int OperationType583 = 583;
        /// <summary>
        /// операция пометить непрочитанным
        /// </summary>
        public const int OperationType584 = 584;
        /// <summary>
        /// операция взято к исполнению
        /// </summary>
        public const int OperationType585 = 585;
        /// <summary>
        /// операция отказать в выполнении
        /// </summary>
        public const int OperationType586 = 586;
        /// <summary>
        /// операция открытие группы документов на редактирование
        /// </summary>
        public const int OperationType588 = 588;
        /// <summary>
        /// Заведение нового рабочего стола
        /// </summary>
        public const int OperationType590 = 590;
        /// <summary>
        /// Операция завершения исполнения и сдачи отчета об исполнения
        /// </summary>
        public const int OperationType945 = 945;
        /// <summary>
        /// создание нового КРМ через сервис
        /// </summary>
        public const int OperationType946 = 946;
        /// <summary>
        /// создание нового КИ через сервис
        /// </summary>
        public const int OperationType947 = 947;
        /// <summary>
        /// Завершить исполнение через сервис
        /// </summary>
        public const int OperationType948 = 948;
        /// <summary>
        /// Снятие прав на просмотр объекта
        /// </summary>
        public const int OperationType949 = 949;
        /// <summary>
        /// макс. рассылка.заведение новой рассылки
        /// </summary>
        public const int OperationType955 = 955;
        /// <summary>
        /// макс.рассылка.частота.ручная модификация
        /// </summary>
        public const int OperationType956 = 956;
        /// <summary>
        /// макс.рассылка.частота.автоматическое изменение
        /// </summary>
        public const int OperationType957 = 957;
        /// <summary>
        /// макс.рассылка.Добавление вложения
        /// </summary>
        public const int OperationType1015 = 1015;
        /// <summary>
        /// макс.рассылка.Удаление вложения
        /// </summary>
        public const int OperationType1016 = 1016;
        /// <summary>
        /// макс.рассылка.вложение.редактирование
        /// </summary>
        public const int OperationType1017 = 1017;
        /// <summary>
        /// макс.рассылка.пакет.ручная загрузка
        /// </summary>
        public const int OperationType1018 = 1018;
        /// <summary>
        /// макс.рассылка.редактирование
        /// </summary>
        public const int OperationType1020 = 1020;
        /// <summary>
        /// макс.рассылка.удаление
        /// </summary>
        public const int OperationType1021 = 1021;
        /// <summary>
        /// макс.рассылка адресат. Заведение
        /// </summary>
        public const int OperationType1022 = 1022;
        /// <summary>
        /// макс.рассылка адресат. редактирование
        /// </summary>
        public const int OperationType1023 = 1023;
        /// <summary>
        /// макс.рассылка адресат. Удаление
        /// </summary>
        public const int OperationType1024 = 1024;
        /// <summary>
        /// Макс.письмо регистраци
        /// </summary>
        public const int OperationType1025 = 1025;
        /// <summary>
        /// макс.письмо регистраци внешнего
        /// </summary>
        public const int OperationType1030 = 1030;
        /// <summary>
        /// макс. письмо отправка внешнего
        /// </summary>
        public const int OperationType1031 = 1031;
        /// <summary>
        /// макс.письмо доставка внешнего
        /// </summary>
        public const int OperationType1032 = 1032;
        /// <summary>
        /// макс.письмо ошибка отправки
        /// </summary>
        public const int OperationType1033 = 1033;
        /// <summary>
        /// макс.пакет.загрузка стандартная
        /// </summary>
        public const int OperationType1048 = 1048;
        /// <summary>
        /// Заведение процесса макс. выгрузки
        /// </summary>
        public const int OperationType1049 = 1049;
        /// <summary>
        /// выполнение операции выгрузки
        /// </summary>
        public const int OperationType1050 = 1050;
        /// <summary>
        /// выполнение операции формирования пакета на рассылку
        /// </summary>
        public const int OperationType1051 = 1051;
        /// <summary>
        /// регистрация входящего документа
        /// </summary>
        public const int OperationType1053 = 1053;
        /// <summary>
        /// МАКС.пакет.Доставка
        /// </summary>
        public const int OperationType1054 = 1054;
        /// <summary>
        /// МАКС.Пакет.Регистрация
        /// </summary>
        public const int OperationType1055 = 1055;
        /// <summary>
        /// макс.регистрация импортируемого документа
        /// </summary>
        public const int OperationType1056 = 1056;
        /// <summary>
        /// макс.регистираия имп.файла
        /// </summary>
        public const int OperationType1057 = 1057;
        /// <summary>
        /// МАКС.рассылка.Підтримка.Створення
        /// </summary>
        public const int OperationType1058 = 1058;
        /// <summary>
        /// макс.рассылка.Підтримка.Видалення
        /// </summary>
        public const int OperationType1059 = 1059;
        /// <summary>
        /// МАКС.рассылка.прокинутые аттрибуты
        /// </summary>
        public const int OperationType1060 = 1060;
        /// <summary>
        /// макс.рассылка.Подключение контрагент
        /// </summary>
        public const int OperationType1061 = 1061;
        /// <summary>
        /// Макс.рассылка.контрагент.редактирование
        /// </summary>
        public const int OperationType1062 = 1062;
        /// <summary>
        /// Макс.рассылка.контрагент.удаление
        /// </summary>
        public const int OperationType1063 = 1063;
        /// <summary>
        /// макс.рассылка.коналы.заведение
        /// </summary>
        public const int OperationType1064 = 1064;
        /// <summary>
        /// макс.рассылка.каналы.редактирование
        /// </summary>
        public const int OperationType1065 = 1065;
        /// <summary>
        /// Соззание словаря репорт
        /// </summary>
        public const string TakeReportMessage = "NEWREPORTVOC";
        /// <summary>
        /// Создани записи репорт
        /// </summary>
        public const int OperationType1067 = 1067;
        /// <summary>
        /// создание записи репорт1
        /// </summary>
        public const int OperationType1068 = 1068;
        /// <summary>
        /// Перемещение записи репорт
        /// </summary>
        public const int OperationType1070 = 1070;
        /// <summary>
        /// Перенос документа по адресации
        /// </summary>
        public const int OperationType1071 = 1071;
        /// <summary>
        /// операция сохранения отчета в тексте инструкции
        /// </summary>
        public const int OperationType1072 = 1072;
        /// <summary>
        /// операция предоставления доступа к отчету (документу) по ссылке
        /// </summary>
        public const int OperationType1073 = 1073;
        /// <summary>
        /// Операция редактирования отчета в списке документов
        /// </summary>
        public const int OperationType1074 = 1074;
        /// <summary>
        /// отчетность. гранд права на запись отчета
        /// </summary>
        public const int OperationType1075 = 1075;
        /// <summary>
        /// отчетность.начало отчета
        /// </summary>
        public const int OperationType1076 = 1076;
        /// <summary>
        /// отчетность.заполнено все в отчете
        /// </summary>
        public const int OperationType1079 = 1079;
        /// <summary>
        /// отчетность.отчет удален
        /// </summary>
        public const int OperationType1080 = 1080;
        /// <summary>
        /// отчетность.команду вниз отчеты получили
        /// </summary>
        public const int OperationType1081 = 1081;
        /// <summary>
        /// отчетность.команду вниз подчиненные получили
        /// </summary>
        public const int OperationType1082 = 1082;
        /// <summary>
        /// отчетность.команду вниз исполнители Получили
        /// </summary>
        public const int OperationType1083 = 1083;
        /// <summary>
        /// отчетность.тип инструкция поручение задача
        /// </summary>
        public const int OperationType1084 = 1084;
        /// <summary>
        /// отчетность.тип инструкции проект
        /// </summary>
        public const int OperationType1085 = 1085;
        /// <summary>
        /// отчетность. Заполнен тип документа у документв
        /// </summary>
        public const int OperationType1086 = 1086;
        /// <summary>
        /// Отчетность.тип документа заведение через интреграцию
        /// </summary>
        public const int OperationType1087 = 1087;
        /// <summary>
        /// Отчетность.заведение документа
        /// </summary>
        public const int OperationType1088 = 1088;
        /// <summary>
        /// отчетность.заполнение документа
        /// </summary>
        public const int OperationType1089 = 1089;
        /// <summary>
        /// операция отзыва инструкции
        /// </summary>
        public const int OperationType1090 = 1090;
        /// <summary>
        /// документ подключен к проекту
        /// </summary>
        public const int OperationType1092 = 1092;
        /// <summary>
        /// КРМ подключено к проекту
        /// </summary>
        public const int OperationType1093 = 1093;
        /// <summary>
        /// поручение подключено к проекту
        /// </summary>
        public const int OperationType1094 = 1094;
        /// <summary>
        /// задача подключено к проекту
        /// </summary>
        public const int OperationType1095 = 1095;
        /// <summary>
        /// ознакомление подключено к проекту
        /// </summary>
        public const int OperationType1096 = 1096;
        /// <summary>
        /// отчет получен в проекте
        /// </summary>
        public const int OperationType1097 = 1097;
        /// <summary>
        /// контроль отчета получен в проекте
        /// </summary>
        public const int OperationType1098 = 1098;
        /// <summary>
        /// контроль отчета, получен в проекте
        /// </summary>
        public const int OperationType1099 = 1099;
        /// <summary>
        /// Выгрузка заявок с саита клиента
        /// </summary>
        public const int OperationType1200 = 1200;
        /// <summary>
        /// Обработка импорта заявки с сайта клиента
        /// </summary>
        public const int OperationType1201 = 1201;
        /// <summary>
        /// Запись в лог ошибок обработки заявок импорта с сайтов клиентов
        /// </summary>
        public const int OperationType1202 = 1202;
        /// <summary>
        /// Создание каталога
        /// </summary>
        public const int OperationType1203 = 1203;
        /// <summary>
        /// DOCFLOW.инициализация клиента. загрузка данных с сервера
        /// </summary>
        public const int OperationType1204 = 1204;
        /// <summary>
        /// DOCFLOW. вызов сервиса
        /// </summary>
        public const int OperationType1205 = 1205;
        /// <summary>
        /// недоступен сервер docflow
        /// </summary>
        public const int OperationType1206 = 1206;
        /// <summary>
        /// ответ сервера получен а входное значени нулл
        /// </summary>
        public const int OperationType1207 = 1207;
        /// <summary>
        /// ответ сервера получен
        /// </summary>
        public const int OperationType1208 = 1208;
        /// <summary>
        /// в телеефонный номер вставлен код страны
        /// </summary>
        public const int OperationType1209 = 1209;
        /// <summary>
        /// создание клиента в сервисе авторизации
        /// </summary>
        public const int OperationType1210 = 1210;
        /// <summary>
        /// редактрование клиента в сервисе авторизации
        /// </summary>
        public const int OperationType1211 = 1211;
        /// <summary>
        /// создание клиента в сервисе лицензировании
        /// </summary>
        public const int OperationType1212 = 1212;
        /// <summary>
        /// редактирвоание клиента в сервисе лицензирования
        /// </summary>
        public const int OperationType1213 = 1213;
        /// <summary>
        /// обновление паруса менеджера
        /// </summary>
        public const int OperationType1214 = 1214;
        /// <summary>
        /// Обновление паруса исполнителя
        /// </summary>
        public const int OperationType1215 = 1215;
        /// <summary>
        /// ошибка выгрузки заявок
        /// </summary>
        public const int OperationType1216 = 1216;
        /// <summary>
        /// ошибка установки состояния загрузщки заявки
        /// </summary>
        public const int OperationType1217 = 1217;
        /// <summary>
        /// установка состояния заявки
        /// </summary>
        public const int OperationType1218 = 1218;
        /// <summary>
        /// установка версии больше чем у сервера
        /// </summary>
        public const int OperationType1219 = 1219;
        /// <summary>
        /// Версия уже существует
        /// </summary>
        public const int OperationType1220 = 1220;
        /// <summary>
        /// обновление сайта
        /// </summary>
        public const int OperationType1221 = 1221;
        /// <summary>
        /// Установка новой версии пакет
        /// </summary>
        public const int OperationType1222 = 1222;
        /// <summary>
        /// Установка новой версии системы
        /// </summary>
        public const int OperationType1223 = 1223;
        /// <summary>
        /// заявка выгружена
        /// </summary>
        public const int OperationType1224 = 1224;
        /// <summary>
        /// композиция.получение схемы производства докуента
        /// </summary>
        public const int OperationType1225 = 1225;
        /// <summary>
        /// Получение копии цепочки производства документа
        /// </summary>
        public const int OperationType1226 = 1226;
        /// <summary>
        /// получение копии цепочки производства документа
        /// </summary>
        public const int OperationType1227 = 1227;
        /// <summary>
        /// получение копии файла
        /// </summary>
        public const int OperationType1228 = 1228;
        /// <summary>
        /// Создание задачи в системе АВЕРС
        /// </summary>
        public const int OperationType1229 = 1229;
        /// <summary>
        /// редактирование задачи в системе АВЕРС
        /// </summary>
        public const int OperationType1230 = 1230;
        /// <summary>
        /// Удаление документа из системы авейр
        /// </summary>
        public const int OperationType1231 = 1231;
        /// <summary>
        /// редактирование задачи в системе АВЕЙР
        /// </summary>
        public const int OperationType1232 = 1232;
        /// <summary>
        /// создание словаря Организационная структура через сервис
        /// </summary>
        public const int OperationType1239 = 1239;
        /// <summary>
        /// регистрация дел
        /// </summary>
        public const int OperationType1240 = 1240;
        /// <summary>
        /// заведение объекта дело
        /// </summary>
        public const int OperationType1241 = 1241;
        /// <summary>
        /// редактирование объекта дело
        /// </summary>
        public const int OperationType1242 = 1242;
        /// <summary>
        /// операция перемещения дела по адресации
        /// </summary>
        public const int OperationType1243 = 1243;
        /// <summary>
        /// операция подключения документа к делу
        /// </summary>
        public const int OperationType1244 = 1244;
        /// <summary>
        /// операция отвязки документа от дела
        /// </summary>
        public const int OperationType1245 = 1245;
        /// <summary>
        /// операция экспорта дела в нативную структуру
        /// </summary>
        public const int OperationType1246 = 1246;
        /// <summary>
        /// касса.внесения. создание записи
        /// </summary>
        public const int OperationType1260 = 1260;
        /// <summary>
        /// касса.выдача.создание записи
        /// </summary>
        public const int OperationType1261 = 1261;
        /// <summary>
        /// касса.перемещение
        /// </summary>
        public const int OperationType1262 = 1262;
        /// <summary>
        /// касса. подключение документов к операциям через ключ
        /// </summary>
        public const int OperationType1263 = 1263;
        /// <summary>
        /// предоплата.выдача (расход).создание записи
        /// </summary>
        public const int OperationType1270 = 1270;
        /// <summary>
        /// предоплата.корректировка списания.создание записи
        /// </summary>
        public const int OperationType1271 = 1271;
        /// <summary>
        /// Предоплата.Списание.создание записи
        /// </summary>
        public const int OperationType1272 = 1272;
        /// <summary>
        /// предоплата. подключение документов к операциям по ключу
        /// </summary>
        public const int OperationType1273 = 1273;
        /// <summary>
        /// командировочное поощрение.выдача.создание записи
        /// </summary>
        public const int OperationType1280 = 1280;
        /// <summary>
        /// командировочное поощерение.корректироавка.создание записи
        /// </summary>
        public const int OperationType1281 = 1281;
        /// <summary>
        /// командировочное поощрение.списание.создание записи
        /// </summary>
        public const int OperationType1282 = 1282;
        /// <summary>
        /// командировочное поощрение. подключение документов к операциям по ключу
        /// </summary>
        public const int OperationType1283 = 1283;
        /// <summary>
        /// оперативное поощрение.выдача.создание записи
        /// </summary>
        public const int OperationType1290 = 1290;
        /// <summary>
        /// оперативное поощерение.корректировка.создание записи
        /// </summary>
        public const int OperationType1291 = 1291;
        /// <summary>
        /// оперативное поощерение. списание
        /// </summary>
        public const int OperationType1292 = 1292;
        /// <summary>
        /// оперативное поощерение.подключение документов по ключу
        /// </summary>
        public const int OperationType1293 = 1293;
        /// <summary>
        /// тестовые суммы по поощренеим
        /// </summary>
        public const int OperationType1294 = 1294;
        /// <summary>
        /// подключение строки расходов к сумме поощерения
        /// </summary>
        public const int OperationType1295 = 1295;
        /// <summary>
        /// подключение подключенных расходов к строке расходов
        /// </summary>
        public const int OperationType1298 = 1298;
        /// <summary>
        /// Подключение расходов к расходнику
        /// </summary>
        public const int OperationType1299 = 1299;
        /// <summary>
        /// Структура сервиса.групповые изменения индекса рестранта
        /// </summary>
        public const int OperationType1320 = 1320;
        /// <summary>
        /// структура сервиса.переносы записей между фокусами
        /// </summary>
        public const int OperationType1323 = 1323;
        /// <summary>
        /// Отправка сообщения с инструкцией
        /// </summary>
        public const string TaskMessage = "TASKMESSAGE";
        /// <summary>
        /// Создание нового проекта
        /// </summary>
        public const int OperationType1326 = 1326;
        /// <summary>
        /// сохранение проекта
        /// </summary>
        public const int OperationType1327 = 1327;
        /// <summary>
        /// добавление участника в проект
        /// </summary>
        public const int OperationType1328 = 1328;
        /// <summary>
        /// изменение участника проекта
        /// </summary>
        public const int OperationType1329 = 1329;
        /// <summary>
        /// удаление участника проекта
        /// </summary>
        public const int OperationType1330 = 1330;
        /// <summary>
        /// удаление объекта из проекта
        /// </summary>
        public const int OperationType1332 = 1332;
        /// <summary>
        /// перемещение этапа вверх или вниз
        /// </summary>
        public const int OperationType1334 = 1334;
        /// <summary>
        /// перемещение этапа в нужное место
        /// </summary>
        public const int OperationType1335 = 1335;
        /// <summary>
        /// перемещение объекта этапа вверх или вниз
        /// </summary>
        public const int OperationType1337 = 1337;
        /// <summary>
        /// перемещение объекта в нужное место
        /// </summary>
        public const int OperationType1338 = 1338;
        /// <summary>
        /// подключение объекта к проекту
        /// </summary>
        public const int OperationType1339 = 1339;
        /// <summary>
        /// добавление участника к этапу
        /// </summary>
        public const int OperationType1340 = 1340;
        /// <summary>
        /// отключение объекта от проекта
        /// </summary>
        public const int OperationType1341 = 1341;
        /// <summary>
        /// удаление учатника из этапа
        /// </summary>
        public const int OperationType1342 = 1342;
        /// <summary>
        /// создание словаря фонды
        /// </summary>
        public const int OperationType1351 = 1351;
        /// <summary>
        /// создание записи словаря ФОНДЫ
        /// </summary>
        public const int OperationType1352 = 1352;
        /// <summary>
        /// Редактирования записи словаря ФОНДЫ
        /// </summary>
        public const int OperationType1354 = 1354;
        /// <summary>
        /// заведение записи в журнал  для таблицы финансовые планы
        /// </summary>
        public const int OperationType1355 = 1355;
        /// <summary>
        /// связывание записи в журнале с документом финансового плана
        /// </summary>
        public const int OperationType1356 = 1356;
        /// <summary>
        /// заведение записи в журнале  для таблицы финансовые корректировки
        /// </summary>
        public const int OperationType1357 = 1357;
        /// <summary>
        /// связывание записи в журнале с документом финансовой корректировки
        /// </summary>
        public const int OperationType1358 = 1358;
        /// <summary>
        /// заведение записи в журнале  для таблицы вопросы оплати
        /// </summary>
        public const int OperationType1359 = 1359;
        /// <summary>
        /// связывание записи в журнале с документом  вопрос оплаты
        /// </summary>
        public const int OperationType1360 = 1360;
        /// <summary>
        /// заведение записи в журнале  для таблицы выполнении
        /// </summary>
        public const int OperationType1361 = 1361;
        /// <summary>
        /// связыванеи записи в жкурнале с документом результат
        /// </summary>
        public const int OperationType1362 = 1362;
        /// <summary>
        /// заведение записи в журнале  для таблицы выполнение по вопросу оплаты
        /// </summary>
        public const int OperationType1363 = 1363;
        /// <summary>
        /// операция экспорта данных из комментария фонды
        /// </summary>
        public const int OperationType1366 = 1366;
        /// <summary>
        /// Обновление связки TalbeVia и стороннего сервиса
        /// </summary>
        public const int OperationType1368 = 1368;
        /// <summary>
        /// если хотим обновить справочную информацию агента
        /// </summary>
        public const int OperationType1370 = 1370;
        /// <summary>
        /// общие таблицы доходов.добавление документов
        /// </summary>
        public const int OperationType1373 = 1373;
        /// <summary>
        /// общие таблицы доходов. заполнение периодизации из интерфейса агента
        /// </summary>
        public const int OperationType1374 = 1374;
        /// <summary>
        /// общие таблицы. создание записи из документа в итоги
        /// </summary>
        public const int OperationType1375 = 1375;
        /// <summary>
        /// общие таблицы. редактирование записи из документа в итоги
        /// </summary>
        public const int OperationType1376 = 1376;
        /// <summary>
        /// общие таблицы. создание записи в интогах
        /// </summary>
        public const int OperationType1377 = 1377;
        /// <summary>
        /// общие таблицы. редактирование записи в итогах
        /// </summary>
        public const int OperationType1378 = 1378;
        /// <summary>
        /// общие таблицы. заполнение признака утверждения
        /// </summary>
        public const int OperationType1379 = 1379;
        /// <summary>
        /// общие таблицы. заполнение признака утверждения из интерфейса агента
        /// </summary>
        public const int OperationType1380 = 1380;
        /// <summary>
        /// общие таблицы. удаление записи из документа в итоги
        /// </summary>
        public const int OperationType1381 = 1381;
        /// <summary>
        /// общие таблицы. удаление записи в итогах
        /// </summary>
        public const int OperationType1382 = 1382;
        /// <summary>
        /// общие таблицы. заполнение признака иначислено
        /// </summary>
        public const int OperationType1383 = 1383;
        /// <summary>
        /// общие таблицы. удаление признака исчиселено
        /// </summary>
        public const int OperationType1384 = 1384;
        /// <summary>
        /// общие таблицы. заведение признака импортвеб
        /// </summary>
        public const int OperationType1385 = 1385;
        /// <summary>
        /// Общие таблицы. удаление признака импортвеб
        /// </summary>
        public const int OperationType1386 = 1386;
        /// <summary>
        /// общие таблицы. создание информации из интерфейса системы
        /// </summary>
        public const int OperationType1387 = 1387;
        /// <summary>
        /// Общие таблицы. редактирование информации из интерфейса системы
        /// </summary>
        public const int OperationType1388 = 1388;
        /// <summary>
        /// параметры компании.сохранение параметров
        /// </summary>
        public const int OperationType1394 = 1394;
        /// <summary>
        /// параметры компании.тестирование smtp
        /// </summary>
        public const int OperationType1395 = 1395;
        /// <summary>
        /// структура компании, сотрудник. построение карточки подчинения
        /// </summary>
        public const int OperationType1397 = 1397;
        /// <summary>
        /// Структура компании, сотрудник. Сохранение карточки подчинения
        /// </summary>
        public const int OperationType1398 = 1398;
        /// <summary>
        /// структура компании. кнопка удалить процент из фокуса
        /// </summary>
        public const int OperationType1399 = 1399;
        /// <summary>
        /// структура компании. Операция снятия сотрудника с группы
        /// </summary>
        public const int OperationType1400 = 1400;
        /// <summary>
        /// структура компании. операцич установки процента
        /// </summary>
        public const int OperationType1401 = 1401;
        /// <summary>
        /// Таблицы оплаты.Таблицы.создание записей
        /// </summary>
        public const int OperationType1408 = 1408;
        /// <summary>
        /// Таблица оплаты.Таблица.создание записей
        /// </summary>
        public const int OperationType1409 = 1409;
        /// <summary>
        /// Создание каталога документов
        /// </summary>
        public const string NewDocFolder = "NEWDOCFOLDER";
        /// <summary>
        /// Редактирование папки документов
        /// </summary>
        public const string EditDocFolder = "EDITDOCFOLDER";
        /// <summary>
        /// Удаление папки
        /// </summary>
        public const string DeleteDocFolder = "DELDOCFOLDER";
        /// <summary>
        /// Назначение прав на папку доалжностным лицам в структуре органицации
        /// </summary>
        public const int OperationType1415 = 1415;
        /// <summary>
        /// Назначение прав на каталог документов сотрудникам(установка полномочий)
        /// </summary>
        public const string DocFolderSetRights = "SETPERMISSIONTODOCFOLDER";
        /// <summary>
        /// просмотр списка закладок
        /// </summary>
        public const string ViewFolderList = "SHORTCUTLIST";
        /// <summary>
        /// перемещение документа в закладку
        /// </summary>
        public const string MoveDocToDocFolder = "MOVEDOCTODOCFOLDER";
        /// <summary>
        /// Удаление документов из закладки
        /// </summary>
        public const string RemoveDocFromDocFolder = "REMOVEDOCFROMDOCFOLDER";
        /// <summary>
        /// Перемещение папки документов
        /// </summary>
        public const string MoveDocFolder = "MOVEDOCFOLDER";
        /// <summary>
        /// Операция добавления документов в закладку
        /// </summary>
        public const int OperationType1433 = 1433;
        /// <summary>
        /// операция просмотра ящика(входящих или исходящих) 
        /// </summary>
        public const string ViewInstructions = "ACCESSBOXVIEW";
        /// <summary>
        /// Операция просмотра архива чужого ящика
        /// </summary>
        public const string ViewOtherMailArchive = "ACCESSBOXARCHIVEVIEW";
        /// <summary>
        /// операция сохранения новой версии из почтового модуля  через интерфейс ЯВ 
        /// </summary>
        public const int OperationType1439 = 1439;
        /// <summary>
        /// операция сохранения проекта из почтового формуля интерфейса Ява
        /// </summary>
        public const int OperationType1440 = 1440;
        /// <summary>
        /// операция сохранения файла в почтовом модуле для серверов  старше версии 3.2
        /// </summary>
        public const int OperationType1441 = 1441;
        /// <summary>
        /// находится в проекте разработки
        /// </summary>
        public const int OperationType1442 = 1442;
        /// <summary>
        /// заведение нового объекта через сайт db2.по
        /// </summary>
        public const int OperationType1443 = 1443;
        /// <summary>
        /// повторная регистрация документа
        /// </summary>
        public const int OperationType1445 = 1445;
        /// <summary>
        /// No other constant in this class uses 1447, unlike 1433, which is shared with
        /// AddDocToDocFolder. Like every const here, its value is copied into calling assemblies at
        /// compile time, so a change needs those assemblies rebuilt.
        /// </summary>
        public const int OperationType1447 = 1447;
        /// <summary>
        /// операция смены статуса писем почты
        /// </summary>
        public const int OperationType1452 = 1452;
        /// <summary>
        /// операция банка созданного задания
        /// </summary>
        public const int OperationType1453 = 1453;
        /// <summary>
        /// просмотр проектов
        /// </summary>
        public const string ViewMailProjects = "PROJECTBOXVIEW";
        /// <summary>
        /// операция экспорта данных из ИВИЦ
        /// </summary>
        public const int OperationType1570 = 1570;
        /// <summary>
        /// Codes 1700 to 1703 form an unbroken run. The next documented code is 1704, and none of
        /// these four numbers is reused by another constant in the class. Each value matches its
        /// name, so a renumbered value would no longer agree with the name.
        /// </summary>
        public const int OperationType1700 = 1700;
        public const int OperationType1701 = 1701;
        public const int OperationType1702 = 1702;
        public const int OperationType1703 = 1703;
        /// <summary>
        /// регистрация документа для нового РОк постановка
        /// </summary>
        public const int OperationType1704 = 1704;
        /// <summary>
        /// Регистрация документа результата для нового РОК
        /// </summary>
        public const int OperationType1705 = 1705;
        /// <summary>
        /// регистрация документа ознакомление для нового РОК
        /// </summary>
        public const int OperationType1706 = 1706;
        /// <summary>
        /// резализация отчетности для нового РОК
        /// </summary>
        public const int OperationType1707 = 1707;
        /// <summary>
        /// активация фильтра
        /// </summary>
        public const string ActivateMessage = "ACTIVATEMESSAGE";
        /// <summary>
        /// создание словаря РегистИруемые
        /// </summary>
        public const int OperationType1709 = 1709;
        /// <summary>
        /// операция сохранения проекта через сервис
        /// </summary>
        public const string SaveProject = "SAVEPROJECT";
        /// <summary>
        /// операция создания проекта через сервис
        /// </summary>
        public const string NewProject = "NEWPROJECT";
        /// <summary>
        /// операция фондформирования
        /// </summary>
        public const int OperationType1730 = 1730;
        /// <summary>
        /// прокинутые атрибуты для таблиц
        /// </summary>
        public const int OperationType1731 = 1731;
        /// <summary>
        /// фонды сотрудников
        /// </summary>
        public const int OperationType1732 = 1732;
        /// <summary>
        /// Операция фонды. заведение записи
        /// </summary>
        public const int OperationType1733 = 1733;
        /// <summary>
        /// Операция создания фонда через сервис
        /// </summary>
        public const string NewFundVoc = "NEWFUNDVOC";
        /// <summary>
        /// операция редактирования фонда через сервис
        /// </summary>
        public const string EditFundVoc = "EDITFUNDVOC";
        /// <summary>
        /// Операция редактироваия фильтра
        /// </summary>
        public const string ViewFilters = "MAKECOMMEONFILTER";
        /// <summary>
        /// Перемещение фонда
        /// </summary>
        public const int OperationType1739 = 1739;
        /// <summary>
        /// операция заведения обращения , сообщения в письме
        /// </summary>
        public const int OperationType1800 = 1800;
        /// <summary>
        /// операция получения письма с сайта
        /// </summary>
        public const int OperationType1801 = 1801;
        /// <summary>
        /// Операция формирования события письма
        /// </summary>
        public const int OperationType1802 = 1802;
        /// <summary>
        /// операция формирования контакта
        /// </summary>
        public const int OperationType1803 = 1803;
        /// <summary>
        /// операция формирования куда сохранить
        /// </summary>
        public const int OperationType1804 = 1804;
        /// <summary>
        /// операция формирования кому отвечать
        /// </summary>
        public const int OperationType1805 = 1805;
        /// <summary>
        /// операция сохранения файла обращения на сетевом диске
        /// </summary>
        public const int OperationType1806 = 1806;
        /// <summary>
        /// операция отправки файлов в сетевую папку оповестить
        /// </summary>
        public const int OperationType1807 = 1807;
        /// <summary>
        /// операция регистрации файлов обращения
        /// </summary>
        public const int OperationType1808 = 1808;
        /// <summary>
        /// операция регистрации файлов обращения для создания поручений
        /// </summary>
        public const int OperationType1809 = 1809;
        /// <summary>
        /// операция добавления пометки к обращению
        /// </summary>
        public const int OperationType1810 = 1810;
        /// <summary>
        /// операция сделано. отвечать отчетом
        /// </summary>
        public const int OperationType1811 = 1811;
        /// <summary>
        /// операция сделано. статус операции обращения
        /// </summary>
        public const int OperationType1812 = 1812;
        /// <summary>
        /// операия редактирования событий работы с письмом
        /// </summary>
        public const int OperationType1813 = 1813;
        /// <summary>
        /// операция редактирования действий с письмом обращ. в реестре
        /// </summary>
        public const int OperationType1814 = 1814;
        /// <summary>
        /// операция редактирования примечаний к письму с обращ. в реестре
        /// </summary>
        public const int OperationType1815 = 1815;
        /// <summary>
        /// операция редактирования тематики письма с обращ. в реестре
        /// </summary>
        public const int OperationType1816 = 1816;
        /// <summary>
        /// операция формирования ответа через установку резолюции
        /// </summary>
        public const int OperationType1817 = 1817;
        /// <summary>
        /// операция изменения контакта
        /// </summary>
        public const int OperationType1818 = 1818;
        /// <summary>
        /// операция изменения частоты
        /// </summary>
        public const int OperationType1819 = 1819;
        /// <summary>
        /// операция изменения даты
        /// </summary>
        public const int OperationType1820 = 1820;
        /// <summary>
        /// операция пометки обращения - прочитано
        /// </summary>
        public const int OperationType1821 = 1821;
        /// <summary>
        /// операция пометки обращения - непрочитано
        /// </summary>
        public const int OperationType1822 = 1822;
        /// <summary>
        /// операция заведения обращения - ручной способ
        /// </summary>
        public const int OperationType1823 = 1823;
        /// <summary>
        /// операция назначения прав на обращение
        /// </summary>
        public const int OperationType1824 = 1824;
        /// <summary>
        /// операция удалить прав на обращение
        /// </summary>
        public const int OperationType1825 = 1825;
        /// <summary>
        /// обработка письма без отправки событий
        /// </summary>
        public const int OperationType1826 = 1826;
        /// <summary>
        /// Перемещение обращения
        /// </summary>
        public const int OperationType1827 = 1827;
        /// <summary>
        /// Операция осуждения (буфер сайта)
        /// </summary>
        public const int OperationType1828 = 1828;
        /// <summary>
        /// операция утверждения отзыва (буфер сайта)
        /// </summary>
        public const int OperationType1829 = 1829;
        /// <summary>
        /// операция отзыва подписки(подписчик самостоятельно сменил подписку) 
        /// </summary>
        public const int OperationType1830 = 1830;
        /// <summary>
        /// запуск циклического шаблона задания
        /// </summary>
        public const int OperationType1850 = 1850;
        /// <summary>
        /// заведение отчетности по циклу
        /// </summary>
        public const int OperationType1851 = 1851;
        /// <summary>
        /// Операция заведения отчетности по циклу по протоколу
        /// </summary>
        public const int OperationType1852 = 1852;
        /// <summary>
        /// переданные в отчетности файлы
        /// </summary>
        public const int OperationType1853 = 1853;
        /// <summary>
        /// операция управления сроками по циклу
        /// </summary>
        public const int OperationType1854 = 1854;
        /// <summary>
        /// операция над контролем исполнения по циклу
        /// </summary>
        public const int OperationType1855 = 1855;
        /// <summary>
        /// экспорт на диск в XML
        /// </summary>
        public const string XmlExportDocument = "EXPORTTOXML";
        /// <summary>
        /// оперативное поощерение. повторное списание
        /// </summary>
        public const int OperationType1857 = 1857;
        /// <summary>
        /// Оперативное поощение. Сторнирование
        /// </summary>
        public const int OperationType1858 = 1858;
        /// <summary>
        /// Внутритабличная сверка
        /// </summary>
        public const int OperationType1859 = 1859;
        /// <summary>
        /// межтабличная сверка
        /// </summary>
        public const int OperationType1860 = 1860;
        /// <summary>
        /// регистрация документов из xml
        /// </summary>
        public const string XmlImportDocument = "REGDOCFROMXML";
        /// <summary>
        /// операци обучения. выполнить
        /// </summary>
        public const int OperationType1862 = 1862;
        /// <summary>
        /// оперция обучения. Отменить
        /// </summary>
        public const int OperationType1863 = 1863;
        /// <summary>
        /// операция вопрос поставки
        /// </summary>
        public const int OperationType1864 = 1864;
        /// <summary>
        /// предоплата. корректировать расход. Создания записи
        /// </summary>
        public const int OperationType1865 = 1865;
        /// <summary>
        /// Таблицы. создание записи
        /// </summary>
        public const int OperationType1866 = 1866;
        /// <summary>
        /// Таблицы .сверка
        /// </summary>
        public const int OperationType1867 = 1867;
        /// <summary>
        /// таблицы. операция выгрузки в ексель
        /// </summary>
        public const int OperationType1868 = 1868;
        /// <summary>
        /// сделки.документ прямой.создание записи
        /// </summary>
        public const int OperationType1869 = 1869;
        /// <summary>
        /// сделки документ прямой.редактирвоание записи
        /// </summary>
        public const int OperationType1870 = 1870;
        /// <summary>
        /// сделки.удаление доумнета прямого
        /// </summary>
        public const int OperationType1871 = 1871;
        /// <summary>
        /// сделки документ прямой.подключение к произовльному словарю
        /// </summary>
        public const int OperationType1872 = 1872;
        /// <summary>
        /// сделки удаление документов из словаря
        /// </summary>
        public const int OperationType1873 = 1873;
        /// <summary>
        /// сделки. перемещение документа прямого
        /// </summary>
        public const int OperationType1874 = 1874;
        /// <summary>
        /// сделки.создание старта прямым способом
        /// </summary>
        public const int OperationType1875 = 1875;
        /// <summary>
        /// сделки.редактирвоания старта прямым способом
        /// </summary>
        public const int OperationType1876 = 1876;
        /// <summary>
        /// The value 1877 comes right after the run 1869 to 1876 and is not repeated elsewhere in
        /// the class. As a public const, it is inlined into callers, so they keep the old number
        /// until they are recompiled.
        /// </summary>
        public const int OperationType1877 = 1877;
        /// <summary>
        /// операция назанчения ассистента
        /// </summary>
        public const string GrantAssistant = "GRANTASSISTANT";
        /// <summary>
        /// операция заполнения транспорта и выдачи дивизиона
        /// </summary>
        public const int OperationType1879 = 1879;
        /// <summary>
        /// операция заполнения пункт назначения, план ознакомления
        /// </summary>
        public const int OperationType1880 = 1880;
        /// <summary>
        /// операция замены плана ознакомления
        /// </summary>
        public const int OperationType1881 = 1881;
        /// <summary>
        /// операия грант прав на подмену
        /// </summary>
        public const string EditUserReplace = "EDITUSERREPLACE";
        /// <summary>
        /// Операция приема финансового учета
        /// </summary>
        public const int OperationType1883 = 1883;
        /// <summary>
        /// Операция просмотра ознакомлений при проекте
        /// </summary>
        public const string DisplayAllDocumentInstructions = "VIEWALLERCMSG";
        /// <summary>
        /// операция заведения подчиненных
        /// </summary>
        public const int OperationType1885 = 1885;
        /// <summary>
        /// операция получения заявки с сайта
        /// </summary>
        public const int OperationType1886 = 1886;
        /// <summary>
        /// операция получения обращения С сайта
        /// </summary>
        public const int OperationType1887 = 1887;
        /// <summary>
        /// операция грант прав на объект. назначение права владельца сотруднику
        /// </summary>
        public const string GrantOwnerRightToObject = "GRANTOWNERRIGHTTOOBJECT";
        /// <summary>
        /// операция грант прав на объект. снятие права владельца у сотрудника
        /// </summary>
        public const string RevokeOwnerRightFromObject = "REVOKEOWNERRIGHTFROMOBJECT";
        /// <summary>
        /// заведение структуры заказчик
        /// </summary>
        public const int OperationType1890 = 1890;
        /// <summary>
        /// создание каталога. заказчика
        /// </summary>
        public const int OperationType1891 = 1891;
        /// <summary>
        /// учет. создание отрезка.начало
        /// </summary>
        public const int OperationType1892 = 1892;
        /// <summary>
        /// учет.создание .конец
        /// </summary>
        public const int OperationType1893 = 1893;
        /// <summary>
        /// учет .указание причины остановки
        /// </summary>
        public const int OperationType1894 = 1894;
        /// <summary>
        /// учет насчиления тарифов по остановки
        /// </summary>
        public const int OperationType1895 = 1895;
        /// <summary>
        /// учет. конец работы. расчет выполнения
        /// </summary>
        public const int OperationType1896 = 1896;
        /// <summary>
        /// учет. конец работы.расчет тарифов
        /// </summary>
        public const int OperationType1897 = 1897;
        /// <summary>
        /// учет.ГРАФИК.загрузка графика
        /// </summary>
        public const int OperationType1898 = 1898;
        /// <summary>
        /// учет.график.выгрузка
        /// </summary>
        public const int OperationType1899 = 1899;
        /// <summary>
        /// учет.клиенты.создание клиента
        /// </summary>
        public const int OperationType1900 = 1900;
        /// <summary>
        /// учет.клиенты..создание сотрудника
        /// </summary>
        public const int OperationType1901 = 1901;
        /// <summary>
        /// учет.клиенты,график.создание
        /// </summary>
        public const int OperationType1902 = 1902;
        /// <summary>
        /// учет.клиента.график.включение
        /// </summary>
        public const int OperationType1903 = 1903;
        /// <summary>
        /// учет.клиенты.график.загрузка
        /// </summary>
        public const int OperationType1904 = 1904;
        /// <summary>
        /// учет.зарплата.выгрузка 
        /// </summary>
        public const int OperationType1905 = 1905;
        /// <summary>
        /// учеи.зарплата.пересчет 
        /// </summary>
        public const int OperationType1906 = 1906;
        /// <summary>
        /// расчет каталогов структуры учет
        /// </summary>
        public const int OperationType1907 = 1907;
        /// <summary>
        /// ведомости.выдача аванса
        /// </summary>
        public const int OperationType1930 = 1930;
        /// <summary>
        /// ведомости.выдача зарплата
        /// </summary>
        public const int OperationType1931 = 1931;
        /// <summary>
        /// ведомости.выдача отпуска
        /// </summary>
        public const int OperationType1932 = 1932;
        /// <summary>
        /// ведомости. выдача прочего
        /// </summary>
        public const int OperationType1933 = 1933;
        /// <summary>
        /// грант проги ведомостей. назначение права документу
        /// </summary>
        public const int OperationType1934 = 1934;
        /// <summary>
        /// учет.график. создание
        /// </summary>
        public const int OperationType1940 = 1940;
        /// <summary>
        /// графики.ментально
        /// </summary>
        public const int OperationType1941 = 1941;
        /// <summary>
        /// график юридическим лицам
        /// </summary>
        public const int OperationType1942 = 1942;
        /// <summary>
        /// График.создание фокуса начало
        /// </summary>
        public const int OperationType1943 = 1943;
        /// <summary>
        /// график создание фокуса конец
        /// </summary>
        public const int OperationType1944 = 1944;
        /// <summary>
        /// график редактирование фокуса.начало
        /// </summary>
        public const int OperationType1945 = 1945;
        /// <summary>
        /// график редактирование фокуса.конец
        /// </summary>
        public const int OperationType1946 = 1946;
        /// <summary>
        /// График.снятие фокуса
        /// </summary>
        public const int OperationType1947 = 1947;
        /// <summary>
        /// ппепенос фокуса между периодами
        /// </summary>
        public const int OperationType1948 = 1948;
        /// <summary>
        /// Копирование фокуса между периодами
        /// </summary>
        public const int OperationType1949 = 1949;
        /// <summary>
        /// редактирвоание каталога графика
        /// </summary>
        public const int OperationType1950 = 1950;
        /// <summary>
        /// перенос фокуса РИ в выбранный день
        /// </summary>
        public const int OperationType1951 = 1951;
        /// <summary>
        /// перенос фокуса ВИ в выбранный день
        /// </summary>
        public const int OperationType1952 = 1952;
        /// <summary>
        /// COPY фокуса РИ в выбранный день
        /// </summary>
        public const int OperationType1953 = 1953;
        /// <summary>
        /// copy фокуса ВИ В выбранный день
        /// </summary>
        public const int OperationType1954 = 1954;
        /// <summary>
        /// Таблицы расходов.создание записи
        /// </summary>
        public const int OperationType1955 = 1955;
        /// <summary>
        /// Операция тарифной разбивки
        /// </summary>
        public const int OperationType1956 = 1956;
        /// <summary>
        /// операция загрузки докуметов почты
        /// </summary>
        public const int OperationType1957 = 1957;
        /// <summary>
        /// операция сформирования таблиц для только региона
        /// </summary>
        public const int OperationType1958 = 1958;
        /// <summary>
        /// подготовка данных для расчета зарплаты
        /// </summary>
        public const int OperationType1959 = 1959;
        /// <summary>
        /// Подготовлены рабочие данные
        /// </summary>
        public const int OperationType1960 = 1960;
        /// <summary>
        /// Данные по закрытому периоду собраны и сохранены
        /// </summary>
        public const int OperationType1961 = 1961;
        /// <summary>
        /// бюджет.загрузка таблиц расходов
        /// впервые
        /// </summary>
        public const int OperationType1962 = 1962;
        /// <summary>
        /// форма просмотра архива ОРК
        /// </summary>
        public const int OperationType1963 = 1963;
        /// <summary>
        /// Включение графика в расчет зарплаты
        /// </summary>
        public const int OperationType1964 = 1964;
        /// <summary>
        /// заведение отпускных 
        /// </summary>
        public const int OperationType1965 = 1965;
        /// <summary>
        /// отпускные.раздача сумм
        /// </summary>
        public const int OperationType1966 = 1966;
        /// <summary>
        /// формирование приказов на все отпускные
        /// </summary>
        public const int OperationType1967 = 1967;
        /// <summary>
        /// ведомости. пометка что сотрудник не уволен
        /// </summary>
        public const int OperationType1968 = 1968;
        /// <summary>
        /// ведомости. сохранение кассы
        /// </summary>
        public const int OperationType1969 = 1969;
        /// <summary>
        /// печать форм ведомости
        /// </summary>
        public const int OperationType1970 = 1970;
        /// <summary>
        /// Пометка плановых отпускных как оплаченных
        /// </summary>
        public const int OperationType1971 = 1971;
        /// <summary>
        /// формирование ведомости
        /// </summary>
        public const int OperationType1972 = 1972;
        /// <summary>
        /// редактирование количества в микроНе отраьотанного дня
        /// </summary>
        public const int OperationType1973 = 1973;
        /// <summary>
        /// заведение штрафа
        /// </summary>
        public const int OperationType1974 = 1974;
        /// <summary>
        /// растягивание коммерческого предложения в бюждетах
        /// </summary>
        public const int OperationType1975 = 1975;
        /// <summary>
        /// распределение единовременного предложения в бюджетах
        /// </summary>
        public const int OperationType1976 = 1976;
        /// <summary>
        /// Регистрация входящей корреспонденции
        /// </summary>
        public const int OperationType1990 = 1990;
        /// <summary>
        /// Регистрация исходящей корреспонденции
        /// </summary>
        public const int OperationType1991 = 1991;
        /// <summary>
        /// Регистрация обращения
        /// </summary>
        public const int OperationType1992 = 1992;
        /// <summary>
        /// отзыв корреспонденции
        /// </summary>
        public const int OperationType1993 = 1993;
        /// <summary>
        /// Создание каталога
        /// </summary>
        public const string CreateMailFolder = "NEWMAILFOLDER";
        /// <summary>
        /// переименование каталога
        /// </summary>
        public const int OperationType1995 = 1995;
        /// <summary>
        /// удаление каталога
        /// </summary>
        public const string DeleteMailFolder = "DELMAILFOLDER";
        /// <summary>
        /// перемещение объекта
        /// </summary>
        public const string MoveMessageToFolder = "MOVEMESSAGETOFOLDER";
        /// <summary>
        ///  операция статуса менеджера
        /// </summary>
        public const int OperationType2000 = 2000;
        /// <summary>
        /// операция статуса исполнителя
        /// </summary>
        public const int OperationType2001 = 2001;
        /// <summary>
        /// операция обращения
        /// </summary>
        public const int OperationType2002 = 2002;
        /// <summary>
        /// операция перевода задачи диалога
        /// </summary>
        public const int OperationType2003 = 2003;
        /// <summary>
        /// Операция просмотра ознакомлений в проекте
        /// </summary>
        public const string DisplayProjectDocumentInstructions = "VIEWALLERCPROJECTMSG";
        /// <summary>
        /// операция. Перенос документа по проектам
        /// </summary>
        public const int OperationType2005 = 2005;
        /// <summary>
        /// The value 2006 follows 2005 and is used by no other constant here. Like the other codes,
        /// it is inlined into callers at compile time, so editing it without rebuilding dependents
        /// leaves two different numbers for the same name in use.
        /// </summary>
        public const int OperationType2006 = 2006;
        /// <summary>
        /// Операция грант прав для объекта проверка подписания
        /// </summary>
        public const string CheckDocumentSignature = "CHECKESIGNRESULT";
        /// <summary>
        /// операция редактирования отчета по системе
        /// </summary>
        public const string EditMessageReport = "EDITMESSAGEREPORT";
        /// <summary>
        /// операция справочной тнформации
        /// </summary>
        public const int OperationType2099 = 2099;
        /// <summary>
        /// операция контроля грант прав на объект
        /// </summary>
        public const int OperationType2113 = 2113;
        /// <summary>
        /// операция контроля снятия прав на объект
        /// </summary>
        public const int OperationType2114 = 2114;
        /// <summary>
        /// операция по сообщению. отказать к исполнению
        /// </summary>
        public const int OperationType2116 = 2116;
        /// <summary>
        /// операция по сообщим. эсц исполнитель
        /// </summary>
        public const int OperationType2120 = 2120;
        /// <summary>
        /// операция по. Эсц. Руководитель исполнителя
        /// </summary>
        public const int OperationType2121 = 2121;
        /// <summary>
        /// ознакомление.настройки отзыва.эсц руководитель
        /// </summary>
        public const int OperationType2122 = 2122;
        /// <summary>
        /// операция ознакомление.настройки. период отзыва
        /// </summary>
        public const int OperationType2123 = 2123;
        /// <summary>
        /// операция ознакомление .насторйки возможность отзыам сотрудником
        /// </summary>
        public const int OperationType2124 = 2124;
        /// <summary>
        /// операция ознакомление .насторйки. возможность отзыва руководителем
        /// </summary>
        public const int OperationType2125 = 2125;
        /// <summary>
        /// операция заведения договора к договору проекта
        /// </summary>
        public const int OperationType2126 = 2126;
        /// <summary>
        /// операция.письмо.формирование связки сотрудник. дата отзыва
        /// </summary>
        public const int OperationType2127 = 2127;
        /// <summary>
        /// операция перенесения с определенной даты отзыв.
        /// </summary>
        public const int OperationType2137 = 2137;
        /// <summary>
        /// открытие группы документов. частично
        /// </summary>
        public const int OperationType2138 = 2138;
        /// <summary>
        /// ОТкрытие группы документов на редактирование полностью
        /// </summary>
        public const int OperationType2139 = 2139;
        /// <summary>
        /// Просмотр удаленных из папки
        /// </summary>
        public const string DeletedDocumentList = "DELETEDDOCUMENTLIST";
        /// <summary>
        /// Восстановление удаленного документа
        /// </summary>
        public const string RestoreDocument = "RESTOREDOCUMENT";
        /// <summary>
        /// Логическое удаление документа
        /// </summary>
        public const string DeleteDocumentLogical = "LOGDELDOCUMENT";
        /// <summary>
        /// операция менеджера.грант проги
        /// </summary>
        public const int OperationType2200 = 2200;
        /// <summary>
        /// операция исполнителя грант проги
        /// </summary>
        public const int OperationType2201 = 2201;
        /// <summary>
        /// операция задачи. диалог. задача.грант проги
        /// </summary>
        public const int OperationType2202 = 2202;
        /// <summary>
        /// операция по обращению.грант проги
        /// </summary>
        public const int OperationType2203 = 2203;
        /// <summary>
        /// операция активности.грант проги
        /// </summary>
        public const int OperationType2204 = 2204;
        /// <summary>
        /// операция перевода обращения.процесс.грант проги
        /// </summary>
        public const int OperationType2210 = 2210;
        /// <summary>
        /// грант проги на комментарий
        /// </summary>
        public const int OperationType2211 = 2211;
        /// <summary>
        /// грант проги справка
        /// </summary>
        public const int OperationType2212 = 2212;
        /// <summary>
        /// грант проги окончательное решениие
        /// </summary>
        public const int OperationType2213 = 2213;
        /// <summary>
        /// грант проги на активацию.грант проги
        /// </summary>
        public const int OperationType2220 = 2220;
        /// <summary>
        /// грант проги активности.период грант проги
        /// </summary>
        public const int OperationType2221 = 2221;
        /// <summary>
        /// грант проги активности.меняет исполнителя
        /// </summary>
        public const int OperationType2223 = 2223;
        /// <summary>
        /// грант проги активности. эсц. руководитель
        /// </summary>
        public const int OperationType2224 = 2224;
        /// <summary>
        /// Обращение. запуск сервисов
        /// </summary>
        public const int OperationType2240 = 2240;
        /// <summary>
        /// операция отмены подключения словаря к комментарию
        /// </summary>
        public const int OperationType2300 = 2300;
        /// <summary>
        /// операция пометки обращения отложено
        /// </summary>
        public const int OperationType2301 = 2301;
        /// <summary>
        /// операция пометки обращения незначительное
        /// </summary>
        public const int OperationType2302 = 2302;
        /// <summary>
        /// операция пометки обращение рекомендации
        /// </summary>
        public const int OperationType2303 = 2303;
        /// <summary>
        /// операция закрытия обращения
        /// </summary>
        public const int OperationType2304 = 2304;
        /// <summary>
        /// операция окончательного решения. дата контроля
        /// </summary>
        public const int OperationType2310 = 2310;
        /// <summary>
        /// операция окончательного решения.меняет исполнителя
        /// </summary>
        public const int OperationType2311 = 2311;
        /// <summary>
        /// окончательное решения. использует план ответа
        /// </summary>
        public const int OperationType2312 = 2312;
        /// <summary>
        /// операция окончательного решения. обязательог окончательного решения
        /// </summary>
        public const int OperationType2313 = 2313;
        /// <summary>
        /// операция окончательного решения. регистратор несет ответвмт
        /// </summary>
        public const int OperationType2314 = 2314;
        /// <summary>
        /// операция использования комментариев.обязательность заполнения
        /// </summary>
        public const int OperationType2325 = 2325;
        /// <summary>
        /// операция использования комментариев. праметры рассылки сообщений
        /// </summary>
        public const int OperationType2326 = 2326;
        /// <summary>
        /// Операция начала ознакомлений
        /// </summary>
        public const int OperationType2327 = 2327;
        /// <summary>
        /// операция плана. дата выгрузки
        /// </summary>
        public const int OperationType2328 = 2328;
        /// <summary>
        /// операция плана. меняет исполнителя
        /// </summary>
        public const int OperationType2329 = 2329;
        /// <summary>
        /// операция регистрации обращения для руководителя проекта
        /// </summary>
        public const int OperationType2330 = 2330;
        /// <summary>
        /// поошрение онлайн. изменение фактического выполнения
        /// </summary>
        public const int OperationType2335 = 2335;
        /// <summary>
        /// Редактирование фильтра
        /// </summary>
        public const int OperationType2400 = 2400;
        /// <summary>
        /// Редактирование фильтра
        /// </summary>
        public const string EditFilter = "EDITFILTER";
        /// <summary>
        /// Удаление фильтра
        /// </summary>
        public const string DeleteFilter = "DELFILTER";
        /// <summary>
        /// регистрация студента.регистрация клиента
        /// </summary>
        public const int OperationType2600 = 2600;
        /// <summary>
        /// регистрация студента.включние в класс
        /// </summary>
        public const int OperationType2602 = 2602;
        /// <summary>
        /// регистрацич студента. грант клиента для клиента
        /// </summary>
        public const int OperationType2603 = 2603;
        /// <summary>
        /// экспорт в клиент
        /// </summary>
        public const int OperationType2604 = 2604;
        /// <summary>
        /// редактироание данных студента
        /// </summary>
        public const int OperationType2605 = 2605;
        /// <summary>
        /// открытие клиента ЯР
        /// </summary>
        public const int OperationType2606 = 2606;
        /// <summary>
        /// создание проектов. файлов клиента
        /// </summary>
        public const int OperationType2610 = 2610;
        /// <summary>
        /// связывание файлов клиента с докуменрами лдоксовыми
        /// </summary>
        public const int OperationType2611 = 2611;
        /// <summary>
        /// открытие файла из клиента
        /// </summary>
        public const int OperationType2612 = 2612;
        /// <summary>
        /// операция кнопка Касса.Отправить на почту
        /// </summary>
        public const string SendProjectMail = "SendProjectMail";
        /// <summary>
        /// грант права в дэлло. операция
        /// </summary>
        public const int OperationType2636 = 2636;
        /// <summary>
        /// операция заявки на договора. задание типа вопроса
        /// </summary>
        public const int OperationType2700 = 2700;
        /// <summary>
        /// заявка на договора. ссылка на файл
        /// </summary>
        public const int OperationType2701 = 2701;
        /// <summary>
        /// операция заявки на договор. ЭСЦ руководителю в дэлло
        /// </summary>
        public const int OperationType2702 = 2702;
        /// <summary>
        /// операция заявки. кнопка новая ссылка мп лдокс
        /// </summary>
        public const int OperationType2703 = 2703;
        /// <summary>
        /// Просмотр всех документов
        /// </summary>
        public const string SearchAllDocuments = "SEARCHALLDOCUMENT";
        /// <summary>
        /// операция. доставка регистрация.создание записи
        /// </summary>
        public const int OperationType3050 = 3050;
        /// <summary>
        /// операция присоединение к доставк накладной
        /// </summary>
        public const int OperationType3051 = 3051;
        /// <summary>
        /// регистрация права на операцию
        /// </summary>
        public const int OperationType3052 = 3052;
        /// <summary>
        /// операция отзыва инструкции
        /// </summary>
        public const string RecallMessage = "RECALLMESSAGE";
        /// <summary>
        /// календарь.создание.ревизии
        /// </summary>
        public const int OperationType20110 = 20110;
        /// <summary>
        /// календать.создание записи
        /// </summary>
        public const int OperationType20111 = 20111;
        /// <summary>
        /// календарь. связынавние записи с расходом
        /// </summary>
        public const int OperationType20112 = 20112;
        /// <summary>
        /// инвентаризация.создание
        /// </summary>
        public const int OperationType20113 = 20113;
        /// <summary>
        /// установка правила
        /// </summary>
        public const int OperationType20114 = 20114;
        /// <summary>
        /// удаление правила
        /// </summary>
        public const int OperationType20115 = 20115;
        /// <summary>
        /// регистрация правила
        /// </summary>
        public const int OperationType20116 = 20116;
        /// <summary>
        /// рапис. операци.пересчет статуса занятости
        /// </summary>
        public const int OperationType20117 = 20117;
        /// <summary>
        /// ТМЦ.заведение правила. РКО
        /// </summary>
        public const int OperationType53391 = 53391;
        /// <summary>
        /// ТМЦ.аккорд.новая карточка
        /// </summary>
        public const int OperationType82557 = 82557;
        /// <summary>
        /// ТМЦ.карточка.новый код
        /// </summary>
        public const int OperationType83315 = 83315;
        /// <summary>
        /// Перемещение файла по иерархии в каталоге
        /// </summary>
        public const int OperationType90000 = 90000;
        /// <summary>
        /// Перемещение файла в другой каталог
        /// </summary>
        public const int OperationType90001 = 90001;
        /// <summary>
        /// Перемещение всех выбранных файлов по иерархии в каталоге
        /// </summary>
        public const int OperationType90002 = 90002;
        /// <summary>
        /// Перемещения всех выбранных файлов в другой каталог
        /// </summary>
        public const int OperationType90003 = 90003;
        /// <summary>
        /// коммерческое предложение оплата
        /// </summary>
        public const int OperationType153058 = 153058;
        /// <summary>
        /// операция по стартранка
        /// </summary>
        public const int OperationType173924 = 173924;
        /// <summary>
        /// повторная регистрация документов в связанном реестре
        /// </summary>
        public const int OperationType192442 = 192442;
        /// <summary>
        /// Регистрация журнала
        /// </summary>
        public const int OperationType200000 = 200000;
        /// <summary>
        /// Редактирование журнала
        /// </summary>
        public const int OperationType200001 = 200001;
        /// <summary>
        /// Создание записи к журналу
        /// </summary>
        public const int OperationType200002 = 200002;
        /// <summary>
        /// Редактирование записи журнал
        /// </summary>
        public const int OperationType200003 = 200003;
        /// <summary>
        /// Заведение XLST - шаблона
        /// </summary>
        public const int OperationType200300 = 200300;
        /// <summary>
        /// регистрация шаблонов документов
        /// </summary>
        public const int OperationType200302 = 200302;
        /// <summary>
        /// установка сноса шаблона документов вверх
        /// </summary>
        public const int OperationType200306 = 200306;
        /// <summary>
        /// Перемещение за графиком
        /// </summary>
        public const int OperationType200410 = 200410;
        /// <summary>
        /// Подключение к объекту этапа этапов выполения и регистрации графика
        /// </summary>
        public const int OperationType200411 = 200411;
        /// <summary>
        /// Регистрация объекта за графиком
        /// </summary>
        public const int OperationType200412 = 200412;
        /// <summary>
        /// Открытие документа из графика
        /// </summary>
        public const int OperationType200413 = 200413;
        /// <summary>
        /// факт.поощрение
        /// </summary>
        public const int OperationType353550 = 353550;
        /// <summary>
        /// поручения в системе AVEIR
        /// </summary>
        public const int OperationType361692 = 361692;
        /// <summary>
        /// Повторная регистрация документа
        /// </summary>
        public const string ReregistrationDocument = "NEWDOCUMENT";
        /// <summary>
        /// Добавление документов в закладку
        /// </summary>
        public const int AddDocToDocFolder = 1433;
        /// <summary>
        /// создания версии файла внутренним редактором
        /// </summary>
        public const string CreateVersion = "NEWVERSION";
        /// <summary>
        /// просмотр инструкции вне журнала
        /// </summary>
        public const int ViewInstruction = 181;
        /// <summary>
        /// Получение версии файла
        /// </summary>
        public const string GetVersion = "GETVERSION";
        /// <summary>
        /// Выгрузка словаря в XML
        /// </summary>
        public const string XmlExportVocabulary = null;
        /// <summary>
        /// Добавление новой версии внешнего файла
        /// </summary>
        public const string AddVersion = "NEWVERSION";
    }
}
