/*
 * Handles the UPDATE sub-action for a filter-parameter entity. It reads up to five optional
 * attributes and a required FilterID from the request XML, then builds a write query that sets
 * only the attributes that were supplied. The row it updates is the one whose Number equals this
 * action's ObjectID and whose FilterID matches the request. Any other sub-action is passed
 * unchanged to the base WritingProcessor.Process. Data-layer failures, including exceptions, are
 * logged and reported as false.
 */
using System;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository.Entities;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Repository;
using log4net;
using System.Reflection;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;



namespace TalbeVia.Server.Processing.Writing
{
    class WriteFiltParametersProcessor:WritingProcessor   
    {
        //Имена атрибутов
        private const string Name = "Name";
        /// <summary>
        /// Name through FilterID are read from the request XML and are also looked up as entity
        /// attributes of the same name.
        /// </summary>
        private const string TypeID = "TypeID";
        private const string DisplayLabel = "DisplayLabel";
        private const string Properties = "Properties";
        private const string ControlClass = "ControlClass";
        private const string FilterID = "FilterID";
        private const string Number = "Number";

        /// <summary>
        /// Создает экземпляр обработчика
        /// </summary>
        /// <param name="parentProcessor">Родительский обработчик</param>
        public WriteFiltParametersProcessor(IProcessor parentProcessor)
            : base(parentProcessor)       
        {
            Log.Debug("Конструктор");
        }                         

        /// <summary>
        /// Returns true only after a successful update. Returns false when the request or parent
        /// action is missing, when a key attribute has no repository description, or when the data
        /// layer fails.
        /// </summary>
        protected override bool Process(RequestInfo request)     
        {
            Log.Debug("Метод Process, обработка запроса : " + Action.Entity.Name + " ID: " + Action.ObjectID);

            if (request == null || request.RequestXml == null)
            {
                Log.Error("Отсутствует информация о запросе!");
                return false;
            }

            // The parent action must have a non-empty object ID, but that ID is not used further
            // below; only its presence is enforced.
            if (Action == null || Action.ParentAction == null || Action.ParentAction.ObjectID == Guid.Empty)
            {
                Log.Error("Отсутствует информация о родительском запросе!");
                return false;
            }

            // Only UPDATE is handled here; every other sub-action goes to the base processor.
            if (Action.SubActionName != "UPDATE")
                return base.Process(request);

            // Starts a write query for this action's entity; the values and key constraints are
            // added to it below.
            IWriteQuery query = new WriteQuery(Action.Entity, null);
            // A null result leaves the matching column out of the update instead of clearing it.
            // For example, a request carrying only Name and FilterID changes just the Name column.
            string nodeName = XmlUtils.GetWithoutDefAttribute(request.RequestXml, Name, Log);
            string typeID = XmlUtils.GetWithoutDefAttribute(request.RequestXml, TypeID, Log);
            string displayLabel = XmlUtils.GetWithoutDefAttribute(request.RequestXml, DisplayLabel, Log);
            string properties = XmlUtils.GetWithoutDefAttribute(request.RequestXml, Properties, Log);
            string controlClass = XmlUtils.GetWithoutDefAttribute(request.RequestXml, ControlClass, Log);
            // FilterID goes through the required-attribute reader because it forms half of the row
            // key used below.
            string filterID = XmlUtils.GetRequiredAttribute(request.RequestXml, FilterID, Log);



            IServerAttribute nameAtrributeClass = Action.Entity.GetAttribute(Name);
            IServerAttribute typeIDAttributeClass = Action.Entity.GetAttribute(TypeID);
            IServerAttribute displayLabelAtributeClass = Action.Entity.GetAttribute(DisplayLabel);
            IServerAttribute propertiesAtributeClass = Action.Entity.GetAttribute(Properties);
            IServerAttribute conrolClassAtributeClass = Action.Entity.GetAttribute(ControlClass);

            

            if (nodeName != null)
            {
                query.AddAttribute(nameAtrributeClass, nodeName);            
            }
            

            if (typeID != null)
            {
                query.AddAttribute(typeIDAttributeClass, typeID);                
            }

            if (displayLabel != null)
            {
                query.AddAttribute(displayLabelAtributeClass, displayLabel);            
            }

            if (properties != null)
            {
                query.AddAttribute(propertiesAtributeClass, properties);
            }

            if (controlClass != null)
            {
                query.AddAttribute(conrolClassAtributeClass, controlClass);                
            }

            // The row is identified by FilterID together with Number. If either attribute has no
            // repository description, nothing is written.
            IAttribute filterIDKey = Action.Entity.GetAttribute(FilterID);
            IAttribute numberATtribute = Action.Entity.GetAttribute("Number");


            if (filterIDKey == null || numberATtribute == null)
            {
                Log.Error("Не найдено описание необхоидмых атрибутов в репозитории!");
                return false;
            }

            // Number is compared with this action's ObjectID as rendered by GetSQLString, and
            // FilterID with the raw request string. Both constraints must hold, so only rows
            // matching that pair are updated.
            query.AddConstraint(new AttributeConstraint(ConstraintOperations.Equal, numberATtribute, Action.ObjectID.GetSQLString(), false, false));
            query.AddConstraint(new AttributeConstraint(ConstraintOperations.Equal, filterIDKey, filterID, false, false));

            try
            {
                // A false result and an exception both become a logged false return, so the caller
                // gets a single failure signal.
                if (!SimpleDataLoader.UpdateData(Container.DataManager, query, request.User))
                {
                    Log.Error("Не удалось выпонить запрос к уровню данных");
                    return false;
                }
            }
            catch (Exception e)
            {
                Log.Error("Ошибка при выпонениии запроса к уровню данных: ", e);
                return false;
            }

            Log.Debug("Process, завершен успешно!");
            return true;

        }

        /// <summary>
        /// One logger per class, named after the declaring type found through reflection.
        /// </summary>
        private static ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// Factory reached through IProcessorActivator. It ignores the requested processor type and
        /// always builds this processor around the given parent.
        /// </summary>
        private class Activator : IProcessorActivator
        {
            #region IProcessorActivator Members

            IProcessor IProcessorActivator.CreateProcessorInstance(Type processorClass, IProcessor parent)
            {
                return new WriteFiltParametersProcessor(parent);
            }

            #endregion
        }


    }
}
