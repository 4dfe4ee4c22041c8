/*
 * Marks a processor class with the type that knows how to create its instances. The constructor
 * and the ActivatorType setter both reject null and go through SetCreator, so the stored type has
 * passed the interface check. ProcessorFactory reads this attribute by reflection and instantiates
 * the stored type as an IProcessorActivator.
 */
using System;
using System.Reflection;
using TalbeVia.CommonTypes.Exceptions;
using log4net;

namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Атрибут, указывающий метод создания процессора объекта
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    [Serializable]
    public class ProcessorActivatorAttribute : System.Attribute
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private Type activator;

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="activatorType">Тип объекта, предоставляющего методы 
        /// создания объекта-процессора</param>
        public ProcessorActivatorAttribute(Type activatorType)
        {
            if (activatorType == null)
            {
                throw new ArgumentNullException("activatorType");
            }
            SetCreator(activatorType);
        }

        /// <summary>
        /// Провайдер, поставляющий объект-процессор
        /// </summary>
        public Type ActivatorType
        {
            get { return activator; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                SetCreator(value);
            }
        }

        private void SetCreator(Type activatorType)
        {
            // GetInterface searches by the interface's simple name, and the result is compared
            // with the exact IProcessorActivator type. A type without the interface (null result)
            // or with a different interface of the same name is rejected with ProcessingException,
            // and activator keeps its previous value.
            if (activatorType.GetInterface(typeof (IProcessorActivator).Name) != typeof(IProcessorActivator))
            {
                throw new ProcessingException(log, "Тип {0} должен поддерживать интерфейс {1}", activatorType.FullName,
                                              typeof (IProcessorActivator).FullName);
            }
            activator = activatorType;
        }
    }
}
