namespace TalbeVia.BusinessObjects.Base
{
    using TalbeVia.CommonTypes;

    /// <summary>
    /// Клас поволяет собирать информацию о контейнере, который может передаваться как параметр при создания объектов.
    /// </summary>
    public class ContainerInfo
    {
        /// <summary>
        ///  Initializes a new instance of the <see cref="ContainerInfo" /> class.
        ///  Создает новый экземпляр <see cref="ContainerInfo" />
        /// </summary>
        public ContainerInfo()
        {
            // A single-part key of 0 is the default, so ContainerID is non-null until a caller
            // replaces it.
            var keys = new long[1] { 0 };
            this.ContainerID = new CompoundKey(keys);
        }

        /// <summary>
        /// Гет \ Сет
        /// </summary>
        public string EntityName
        {
            get;
            set;
        }

        /// <summary>
        /// Гет \ Сет
        /// </summary>
        public CompoundKey ContainerID
        {
            get;
            set;
        }

        /// <summary>
        /// Гет \ Сет
        /// </summary>
        public string ListName
        {
            get;
            set;
        }
    }
}
