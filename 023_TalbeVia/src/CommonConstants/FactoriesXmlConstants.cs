namespace TalbeVia.CommonConstants
{

    /// <summary>
    /// Постоянные значения параметров, используемых в XML-файле фабрик
    /// </summary>
    public static class FactoriesXmlConstants
    {
        /// <summary>
        /// Корневой узел XML-файла
        /// </summary>
        public const string Factories = "FACTORIES";

        /// <summary>
        /// Узел, содержащий описание фабрик
        /// </summary>
        public const string Factory = "FACTORY";

        /// <summary>
        /// Атрибут, содержащий тип действия для фабрики
        /// </summary>
        public const string FactoryAction = "action";

        /// <summary>
        /// Атрибут, содержащий имя библиотеки
        /// </summary>
        public const string FactoryAssembly = "assembly";

        /// <summary>
        /// Атрибут, содержащий имя класса
        /// </summary>
        public const string FactoryClass = "class";

        //
        // Новый формат
        //

        /// <summary>
        /// Узел, содержащий список процессов для фабрики
        /// </summary>
        public const string ProcessorsList = "PROCESSORS";

        /// <summary>
        /// Узел, содержащий описание процессов для фабрики
        /// </summary>
        public const string Processor = "PROCESSOR";

        /// <summary>
        /// Атрибут, содержащий тип обрабатываемого объекта
        /// </summary>
        public const string ObjectType = "objectType";
        /// <summary>
        /// Атрибут, содержащий имя библиотеки
        /// </summary>
        public const string ProcessorAssembly = "assembly";

        /// <summary>
        /// Атрибут, содержащий имя класса
        /// </summary>
        public const string ProcessorClass = "class";

        /// <summary>
        /// Имя атрибута - признак того, что процессор обрабатывает только обработчики текущего контекста
        /// </summary>
        public const string ContextBounded = "contextBounded";

        /// <summary>
        /// Значение атрибута - процессор не связан с контекстом
        /// </summary>
        public const string NotBounded = "false"; //Если атрибут не указан - процессор обобщенный для всех контекстов

        /// <summary>
        /// Имя сборки по умолчанию
        /// </summary>
        public const string DefaultAssembly = "TalbeVia.Server.Processing.dll";
        /// <summary>
        /// Класс фабрики по умолчанию
        /// </summary>
        public const string DefaultClass = "TalbeVia.Server.Processing.ProcessorFactory";
    }
}
