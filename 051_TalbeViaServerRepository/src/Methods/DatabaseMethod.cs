using System;
using System.Collections.Generic;
using System.Reflection;
using System.Collections.ObjectModel;
using System.Xml.Schema;
using System.Xml.Serialization;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;

using log4net;
using TalbeVia.Repository.Methods;
using TalbeVia.Repository.Interfaces;
using IParameter = TalbeVia.Repository.Interfaces.IParameter;

namespace TalbeVia.Server.Repository.Methods
{
    /// <summary>
    /// Метод базы данных
    /// </summary>
    [Serializable]
    public class DatabaseMethod : EntityMethod, IDatabaseMethod
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Получает имя хранимой процедуры
        /// </summary>
        public string ProcedureName
        {
            get { return _procedureName; }
        }

        /// <summary>
        /// Возвращает коллекцию дополнительных параметров базы данных
        /// </summary>
        public IList<IDatabaseParameter> ExtraDatabaseParameters
        {
            get { return _databaseParametersRO; }
        }

        /// <summary>
        /// Возвращает коллекцию отображений параметров репозитория в параметры базы данных
        /// </summary>
        public IDictionary<string, IDatabaseParameter> ExternalParameterMap
        {
            get { return _map; }
        }

        /// <summary>
        /// Создает метод базы данных
        /// </summary>
        /// <param name="entity">Сущность, в которую входит метод базы данных</param>
        /// <param name="memberName">Имя метода</param>
        /// <param name="returnType">Тип возвращаемого значения</param>
        /// <param name="usage">Предназначение метода: только для чтения или запись/перезапись данных</param>
        /// <param name="parameters">Параметры метода</param>
        /// <param name="procedureName">Имя процедуры</param>
        /// <param name="listColunmName">Имя столбца списка</param>
        public DatabaseMethod(Entity entity, string memberName, IExtendedDataType returnType, MemberUsage usage, IEnumerable<IParameter> parameters, string procedureName, string listColunmName)
            : base(entity, memberName, returnType, usage, parameters)
        {
            // The base constructor has already run and imported the method parameters. The field
            // initializers below ran even before that, so the collections already exist.
            _procedureName = procedureName;
            _listColunmName = listColunmName;
            // This is a live view of the sorted list, so later AddDatabaseParameter calls show up
            // in ExtraDatabaseParameters.
            _databaseParametersRO = new ReadOnlyCollection<IDatabaseParameter>(_databaseParameters.Values);
        }

        /// <summary>
        /// Получает параметры базы данных по имени
        /// </summary>
        /// <param name="name">Имя параимаетра</param>
        /// <returns>Параметр базы данных или null, если параметры с заданным именем не существует</returns>
        public IDatabaseParameter GetDatabaseParameter(string name)
        {
            IDatabaseParameter prm;
            // The lookup ignores case under the current culture, and a missing name yields null.
            _databaseParameters.TryGetValue(name, out prm);
            return prm;
        }

        /// <summary>
        /// Добавляет параметр базы данных к методу
        /// </summary>
        /// <param name="parameter">Парамер базы данных</param>
        /// <exception cref="RepositoryLoadingException">Конфликт имен парметров</exception>
        internal void AddDatabaseParameter(IDatabaseParameter parameter)
        {
            // Database parameters form a name set separate from method parameters, so a database
            // parameter may share a method parameter's name. Only duplicates within this set fail,
            // and names that differ only in case count as duplicates.
            if (_databaseParameters.ContainsKey(parameter.Name))
            {
                throw new RepositoryLoadingException(log, "Параметер с именем [{0}] уже объявлен в методе [{1}]", parameter.Name, Name);
            }
            _databaseParameters.Add(parameter.Name, parameter);
        }

        /// <summary>
        /// Добавляет отображение параметра репозитория в параметр базы данных к методу
        /// </summary>
        /// <param name="methodPrm">Парамер репозитория</param>
        /// <param name="dbPrm">Парамер базы данных</param>
        internal void AddMapping(IParameter methodPrm, IDatabaseParameter dbPrm)
        {
            // The key is the repository parameter's name, compared case-insensitively, and the
            // entry goes into the sorted list that ExternalParameterMap exposes.
            _map.Source.Add(methodPrm.Name, dbPrm);
        }

        private readonly string _procedureName;
        private readonly IList<IDatabaseParameter> _databaseParametersRO;
        private readonly string _listColunmName;

        #region IDatabaseMethod Members

        /// <summary>
        /// This uses the same culture-aware, case-insensitive comparer as the method parameters, so
        /// both follow one naming rule.
        /// </summary>
        readonly SortedList<string, IDatabaseParameter> _databaseParameters =
            new SortedList<string, IDatabaseParameter>(StringComparer.CurrentCultureIgnoreCase);

        readonly TalbeVia.CommonTypes.Utils.ReadOnlyDictionary<string, IDatabaseParameter> _map 
            = new TalbeVia.CommonTypes.Utils.ReadOnlyDictionary<string, IDatabaseParameter>(new SortedList<string, IDatabaseParameter>(StringComparer.CurrentCultureIgnoreCase));

        public string ListColumnName
        {
            get { return _listColunmName; }
        }

        #endregion

    }
}
