using System;
using System.Reflection;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Schema;
using System.Xml.Serialization;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Repository.Methods;
using TalbeVia.Repository.Interfaces;
using IParameter = TalbeVia.Repository.Interfaces.IParameter;

using log4net;

namespace TalbeVia.Server.Repository
{
    /// <summary>
    /// Описание метода сущности репозитория
    /// </summary>
    [Serializable]
    public class EntityMethod : Member, IMethod
    {
        private IExtendedDataType _returnType;
        private MemberUsage _usage;
        /// <summary>
        /// Keys compare case-insensitively under the current culture, so "Id" and "ID" are one
        /// name, and Parameters lists in this sorted order rather than in declaration order.
        /// </summary>
        private readonly SortedList<string, IParameter> _parameters =
            new SortedList<string, IParameter>(StringComparer.CurrentCultureIgnoreCase);
        private readonly IList<IParameter> _parametersRO;

        /// <summary>
        /// Создает описание метода сущности
        /// </summary>
        /// <param name="entity">Сущность, в которую входит метод</param>
        /// <param name="memberName">Имя метода</param>
        /// <param name="returnType">Тип возвращаемого значения</param>
        /// <param name="usage">Предназначение метода: только для чтения или запись/перезапись данных</param>
        /// <param name="parameters">Параметры метода</param>
        public EntityMethod(Entity entity, string memberName, IExtendedDataType returnType,
            MemberUsage usage, IEnumerable<IParameter> parameters)
            : base(entity, memberName)
        {
            // Values is a live view of the sorted list, so this wrapper also shows parameters that
            // AddParameter adds later.
            _parametersRO = new ReadOnlyCollection<IParameter>(_parameters.Values);
            _returnType = returnType;
            _usage = usage;
            // A null sequence leaves the method with no parameters.
            if (parameters != null)
            {
                ImportParameters(parameters);
            }
        }

        /// <summary>
        /// Тип возвращаемого результата
        /// </summary>
        public IExtendedDataType ReturnType
        {
            get { return _returnType; }
        }

        /// <summary>
        /// Предназначение метода: только для чтения или запись/перезапись данных. В случае если метод
        /// только для чтения, ответственность за изменения возлагается на вызывающую сторону. 
        /// </summary>
        public MemberUsage Usage
        {
            get { return _usage; }
        }

        /// <summary>
        /// Все параметры метода (которые можно указать при вызове метода)
        /// </summary>
        public IList<IParameter> Parameters
        {
            get { return _parametersRO; }
        }

        /// <summary>
        /// Получить параметер по имени
        /// </summary>
        /// <param name="name">Имя параметра</param>
        /// <returns>Заданный параметр метода или null, если указанный параметр не найден</returns>
        public IParameter GetParameter(string name)
        {
            IParameter prm;
            // A missing name yields null, and a null name makes SortedList throw
            // ArgumentNullException.
            _parameters.TryGetValue(name, out prm);
            return prm;
        }

        private void ImportParameters(IEnumerable<IParameter> parameters)
        {
            // Parameters are added one at a time, so a duplicate stops the import while the
            // earlier ones stay added.
            foreach (IParameter parameter in parameters)
            {
                AddParameter(parameter);
            }
        }

        /// <summary>
        /// Добавляет параметр к методу
        /// </summary>
        /// <param name="parameter">Добавляемый параметр</param>
        /// <exception cref="RepositoryLoadingException">Конфликт имен параметров</exception>
        protected internal void AddParameter(IParameter parameter)
        {
            // Names that differ only in case collide here and fail the load instead of replacing
            // the earlier parameter.
            if (_parameters.ContainsKey(parameter.Name))
            {
                throw new RepositoryLoadingException(log, "Параметер с именем [{0}] уже объявлен в методе [{1}]", parameter.Name, Name);
            }
            _parameters.Add(parameter.Name, parameter);
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
