namespace TalbeVia.BusinessObjects.Utils
{
    using System;

    /// <summary>
    /// Класс-атрибут для декларации фабрики, создающей сущностные объекты и объекты списков (реализующая IBusinessObjectBuilder).
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Assembly | AttributeTargets.Class,
        Inherited = false,
        AllowMultiple = true)]
    public class EntityObjectFactoryAttribute : Attribute
    {
        /// <summary>
        /// AllowMultiple lets one assembly or class declare several factories. The checks run when
        /// the attribute is instantiated by reflection, so a bad declaration fails at lookup, not
        /// at compile time.
        /// </summary>
        private string _entityName;
        private Type _factory;

        /// <summary>
        ///  Конструктор атрибута
        /// </summary>
        /// <param name="name">Имя сущности</param>
        /// <param name="entityObjectFactory">Тип класса - фабрики (должен быть производным от IBusinessObjectBuilder).</param>
        public EntityObjectFactoryAttribute(string name, Type entityObjectFactory)
        {
            // An empty name also throws ArgumentNullException.
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            if (entityObjectFactory == null)
            {
                throw new ArgumentNullException("entityObjectFactory");
            }

            if (!typeof(IBusinessObjectBuilder).IsAssignableFrom(entityObjectFactory))
            {
                throw new ArgumentException("entityObjectFactory must implement IBusinessObjectBuilder");
            }

            _entityName = name;
            _factory = entityObjectFactory;
        }


        public string EntityName
        {
            get { return _entityName; }
        }

        public Type FactoryType
        {
            get { return _factory; }
        }
    }
}
