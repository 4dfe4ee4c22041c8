/*
 * Describes one entity method: a member with a return type, a usage and a set of named parameters.
 * Parameters sit in a case-insensitive sorted list, are exposed through a read-only view built
 * once in the constructor, and are looked up with GetParameter. Adding a second parameter with the
 * same name fails the repository load.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TalbeVia.Repository.Interfaces;
using log4net;

namespace TalbeVia.Repository {
    [System.Serializable]
    internal class EntityMethod : Member, IMethod {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// With CurrentCultureIgnoreCase, "Id" and "ID" count as the same parameter. The list is
        /// sorted, so Parameters comes out in name order, not declaration order.
        /// </summary>
        private SortedList<string, IParameter> _parameters =
            new SortedList<string, IParameter>(StringComparer.CurrentCultureIgnoreCase);

        private IExtendedDataType _returnType;
        private MemberUsage _usage;
        private IList<IParameter> _parametersRO;

        public EntityMethod(Entity entity, string memberName, IExtendedDataType returnType, MemberUsage usage,
                            IEnumerable<IParameter> parameters)
            : base(entity, memberName) {
            // The wrapper is built over the live Values list of the SortedList, not a copy, so
            // parameters added later through AddParameter show up in it.
            _parametersRO = new System.Collections.ObjectModel.ReadOnlyCollection<IParameter>(_parameters.Values);          
            _returnType = returnType;
            _usage = usage;
            if (parameters != null) {
                ImportParameters(parameters);
            }
        }

        #region Implementation of IMethod

        public IExtendedDataType ReturnType {
            get { return _returnType; }
        }

        public MemberUsage Usage {
            get { return _usage; }
        }

        public IList<IParameter> Parameters {
            get { return _parametersRO; }
        }



        public IParameter GetParameter(string name) {
            IParameter result;
            // An unknown name yields null instead of an exception.
            _parameters.TryGetValue(name, out result);
            return result;
        }
               
        #endregion

        #region Helpers

        private void ImportParameters(IEnumerable<IParameter> parameters) {
            foreach (IParameter parameter in parameters) {
                AddParameter(parameter);
            }
        }

        internal protected void AddParameter(IParameter parameter) {
            // The duplicate check uses the same case-insensitive comparer as the list. The
            // exception names both the parameter and the method.
            if (_parameters.ContainsKey(parameter.Name))
                throw new RepositoryLoadingException(log, "Параметер с именем [{0}] уже объявлен в методе [{1}]", parameter.Name, Name);
            _parameters.Add(parameter.Name, parameter);
        }

        #endregion
    }
}
