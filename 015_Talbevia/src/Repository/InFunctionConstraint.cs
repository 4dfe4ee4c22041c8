/*
 * Restricts an attribute to the values returned by a method of some entity, with named arguments
 * for that method. Built from names, as the XML loader does, it resolves the attribute and method
 * in UpdateData; built from objects, it checks the method at once. Either way the method must not
 * return void. UpdateData also checks that every required parameter has a value. Parameter values
 * live in one case-insensitive dictionary that is filled only through AddParameterValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using log4net;

using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Repository;
using TalbeVia.Common.Interfaces.Repository.Interfaces;

namespace TalbeVia.Repository
{
    /// <summary>
    /// Ограничение вида [attributeName] in ([EntityName].[Method]).
    /// Метод должен возвращать значение, обязательные параметры метода должны быть заданы.
    /// </summary>
    public class InFunctionConstraint : Constraint, IInFunctionConstraint
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly string attributeName;
        private readonly string methodEntityName;
        private readonly string methodName;

        private IAttribute attribute;

        private TalbeVia.Repository.Interfaces.IMethod method;
#region Параметры метода
        /// <summary>
        /// параметры метода.
        /// </summary>
        private ReadOnlyDictionary<string, object> values
            = new ReadOnlyDictionary<string, object>(
                new SortedList<string, object>(StringComparer.CurrentCultureIgnoreCase));
#endregion
#region Конструкторы
        /// <summary>
        /// Nothing is checked here; attribute and method are looked up by name in UpdateData.
        /// </summary>
        public InFunctionConstraint(string attributeName, string methodEntityName, string methodName, params KeyValuePair<string, object>[] values)
        {
            this.attributeName = attributeName;
            this.methodName = methodName;
            this.methodEntityName = methodEntityName;
            ImportValues(values);
        }

        /// <summary>
        /// A null method or attribute is allowed and leaves the matching names null; a non-null
        /// method must return a value, and a method without an owner leaves the entity name null.
        /// </summary>
        public InFunctionConstraint(IAttribute attribute, TalbeVia.Repository.Interfaces.IMethod method, params KeyValuePair<string, object>[] values)
        {
            this.method = method;
            this.attribute = attribute;
            if (method != null)
            {
                methodName = method.Name;
                if (method.Owner != null)
                    methodEntityName = method.Owner.Name;
                CheckMethod();
            }
            if (attribute != null)
                attributeName = attribute.Name;
            ImportValues(values);
        }
#endregion
        internal void AddParameterValue(string name, object value)
        {
            // The dictionary behind values is a sorted list with a current-culture
            // case-insensitive comparer, so "Id" and "ID" count as one name; a repeated name
            // raises RepositoryException instead of replacing the earlier value, and new values
            // are written through Source.
            if (values.ContainsKey(name))
                throw new RepositoryException(log, "Значение параметра [{0}] уже определено для метода [{1}.{2}] ",
                                              name, MethodOwnerName, MethodName);
            values.Source.Add(name, value);
        }
#region IInFunctionConstraint Members
        public IAttribute Attribute
        {
            get { return attribute; }
        }

        public TalbeVia.Repository.Interfaces.IMethod Function
        {
            get { return method; }
        }

        public IDictionary<string, object> ParameterValues
        {
            get { return values; }
        }

        public string AttributeName
        {
            get { return attributeName; }
        }

        public string MethodOwnerName
        {
            get { return methodEntityName; }
        }

        public string MethodName
        {
            get { return methodName; }
        }


        internal override void UpdateData(IEntity entity, TalbeVia.Repository.Interfaces.IRepository repository)
        {
            // Calls the base update first, then resolves only what construction did not supply.
            base.UpdateData(entity, repository);
            if (attribute == null)
            {
                attribute = entity.GetAttribute(AttributeName);
                if (attribute == null)
                    throw new RepositoryLoadingException(log, "Атрибут [{0}] не найден в сущности [{1}]",
                                                         AttributeName, entity.Name);
            }

            if (method == null)
            {
                // The method is looked up on the entity named by MethodOwnerName in the
                // repository, not on the constrained entity; a missing entity or method raises
                // RepositoryLoadingException.
                IEntity owner = repository.GetEntity(MethodOwnerName);
                if (owner == null)
                    throw new RepositoryLoadingException(log,
                                                         "Сущность [{0}] не найдена в репозитории. Атрибут [{1}], метод  [{2}]",
                                                         MethodOwnerName, AttributeName, MethodName);

                method = owner.GetMethod(MethodName);
                if (method == null)
                    throw new RepositoryLoadingException(log, "Сущность [{0}] не содержит метод [{2}]. Атрибут [{1}]",
                                                         MethodOwnerName, AttributeName, MethodName);
                CheckMethod();
            }

            // Runs on every update, so parameters added after construction are checked too; method
            // is non-null by this point.
            CheckRequiredParameters();
        }

        public override IConstraint Clone()
        {
            // The object form is used only when both are resolved, and it runs CheckMethod again;
            // ParameterValues.ToArray copies the pairs into the clone's own dictionary.
            if (attribute != null && method != null)
                return new InFunctionConstraint(attribute, method, ParameterValues.ToArray());

            return new InFunctionConstraint(attributeName, methodEntityName, methodName, ParameterValues.ToArray());
        }
#endregion

        /// <summary>
        /// все обязательные параметры должны быть указаны
        /// </summary>
        private void CheckRequiredParameters()
        {
            // A method without a parameter list needs no values.
            if (method.Parameters == null)
                return;

            foreach (var param in method.Parameters.Where(p => p.Required))
            {
                if (!values.ContainsKey(param.Name))
                    throw new RepositoryLoadingException(log,
                                                         "Значение параметра [{0}] не задано при вызове метода [{1}] для атрибута [{2}]",
                                                         param.Name, MethodName, AttributeName);
            }
        }

        /// <summary>
        /// Проверят, что используемый метод возвращает результат, иначе атрибут бессмыслен.
        /// </summary>
        private void CheckMethod()
        {
            // Called whenever a method object is assigned, in the constructor or in UpdateData.
            if (method.ReturnType.IsVoid)
                throw new RepositoryLoadingException(log,
                                                     "Метод [{0}.{1}] не возвращает значений, его использование в фильтрах запросов не допусткается",
                                                     MethodOwnerName, MethodName);
        }
#region Private members

        /// <summary>
        /// импорт значений для парамерров.
        /// </summary>
        private void ImportValues(KeyValuePair<string, object>[] pairs)
        {
            // Null or empty input leaves the dictionary empty; duplicate names within the array
            // throw through AddParameterValue.
            if (pairs == null || pairs.Length == 0)
                return;

            foreach (var pair in pairs)
            {
                AddParameterValue(pair.Key, pair.Value);
            }
        }
#endregion
    }
}
