using System.Collections.Generic;
using System.Data;
using System.Reflection;

using log4net;

using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Repository;
using CommonRepository = TalbeVia.Server.Repository;

using TalbeVia.Server.Repository.Constraints;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.PrivateInterfaces;

namespace TalbeVia.Server.DataLayer
{
    public sealed class ReadQuery : IReadQuery, IQueryInternal
    {
        private IList<IAttributeEntry<IServerAttribute>> _changedAttributes;
        private IList<IAttributeEntry> _mixedAttributes;
        private IList<IAttributeEntry> _calculatedAttributes;
        private readonly IRequestContext _requestContext;
        private readonly IServerEntity _entity;
        private IServerChild _child;
        private readonly IList<IAttributeEntry<IServerAttribute>> _attributes;
        private bool _recalculateAttributes = true;
        private readonly IList<IAttributeEntry<IServerViewAttribute>> _viewAttributes = new List<IAttributeEntry<IServerViewAttribute>>();
        private int _startFrom = -1;
        private int _count = -1;
        private readonly IQueryHints _hints = new QueryHints();
        #region Constructor

        public ReadQuery(IChild child, IEntity entity, IList<IAttributeEntry<IServerAttribute>> attributes, IConstraint constraint, IRequestContext requestContext)
        {
            if (entity == null)
            {
                throw new LoggedException("Попытка создать ReadQuery с пустой entity!", Log);
            }

            _child = child.Cast<IServerChild>(true);
            _entity = entity.Cast<IServerEntity>(true);
            _attributes = attributes;
            _requestContext = requestContext;
            Constraint = constraint;
        }

        public ReadQuery(IEntity entity, IList<IAttributeEntry<IServerAttribute>> attributes, IConstraint constraint, IRequestContext requestContext)
            : this(null, entity, attributes, constraint, requestContext)
        {}

        public ReadQuery(IEntity entity, IList<IAttributeEntry<IServerAttribute>> attributes, IConstraint constraint = null)
            : this(null, entity, attributes, constraint, new RequestContext())
        {}

        public ReadQuery(IChild child, IEntity entity, IConstraint constraint, IRequestContext requestContext)
            : this(child, entity, new List<IAttributeEntry<IServerAttribute>>(), constraint, requestContext)
        {}

        public ReadQuery(IChild child, IEntity entity, IConstraint constraint)
            : this(child, entity, new List<IAttributeEntry<IServerAttribute>>(), constraint, new RequestContext())
        {}

        public ReadQuery(IEntity entity, IConstraint constraint, IRequestContext requestContext)
            : this(null, entity, new List<IAttributeEntry<IServerAttribute>>(), constraint, requestContext)
        {}

        public ReadQuery(IEntity entity, IConstraint constraint)
            : this(null, entity, new List<IAttributeEntry<IServerAttribute>>(), constraint, new RequestContext())
        {}

        public ReadQuery(IEntity entity)
            : this(entity, (IConstraint)null)
        {}
        #endregion

        #region IReadQuery interface implementation

        public void AddAttribute(IServerAttribute attribute, SortModes sortMode, bool includeInResult)
        {
            Attributes.Add(new AttributeEntry<IServerAttribute>(attribute, sortMode, includeInResult));
            _recalculateAttributes = true;
        }

        public void InsertAttribute(int index, IServerAttribute attribute, SortModes sortMode, bool includeInResult)
        {
            Attributes.Insert(index, new AttributeEntry<IServerAttribute>(attribute, sortMode, includeInResult));
            _recalculateAttributes = true;
        }

        public void AddAttribute(IServerAttribute attribute)
        {
            AddAttribute(attribute, SortModes.None, true);
        }

        public void AddAttribute(IServerAttribute attribute, SortModes sortMode)
        {
            AddAttribute(attribute, sortMode, true);
        }

        public void RemoveViewAttribute(IServerViewAttribute attribute)
        {
            IAttributeEntry<IServerViewAttribute> forRemove = null;
            foreach (var viewAttribute in ViewAttributes)
            {
                if (viewAttribute.Attribute == attribute)
                {
                    forRemove = viewAttribute;
                    break;
                }
            }
            if (forRemove != null)
            {
                ViewAttributes.Remove(forRemove);
                _recalculateAttributes = true;
            }
        }

        public void RemoveAttribute(IServerAttribute attribute)
        {
            IAttributeEntry<IServerAttribute> forRemove = null;
            foreach (var viewAttribute in Attributes)
            {
                if (viewAttribute.Attribute == attribute)
                {
                    forRemove = viewAttribute;
                    break;
                }
            }
            if (forRemove != null)
            {
                Attributes.Remove(forRemove);
                _recalculateAttributes = true;
            }
        }

        public void AddViewAttribute(IServerViewAttribute attribute)
        {
            ViewAttributes.Add(new AttributeEntry<IServerViewAttribute>(attribute));
            _recalculateAttributes = true;
        }

        public void AddAttribute(string attributeName)
        {
            var attribute = Entity.GetAttribute(attributeName);
            if (attribute == null)
            {
                throw new LoggedException("Не найден атрибут '" + attributeName + "' у сущности '" + Entity.Name + "'", Log);
            }
            AddAttribute(attribute, SortModes.None, true);
        }

        bool IQueryInternal.OnlyBuildCommand
        {
            get;
            set;
        }

        IDbCommand IQueryInternal.Command
        {
            get;
            set;
        }

        public IQueryHints Hints
        {
            get
            {
                return _hints;
            }
        }

        public IRequestContext RequestContext
        {
            get
            {
                return _requestContext;
            }
        }

        public int SerialNumber
        {
            get;
            set;
        }

        public bool NonParameterized
        {
            get;
            set;
        }

        public IServerEntity Entity
        {
            get
            {
                return _entity;
            }
        }

        public IServerChild Child
        {
            get
            {
                return _child;
            }
            set
            {
                _child = value;
            }
        }

        public IList<IAttributeEntry<IServerAttribute>> Attributes
        {
            get
            {
                return _attributes;
            }
        }

        public IList<IAttributeEntry<IServerViewAttribute>> ViewAttributes
        {
            get
            {
                return _viewAttributes;
            }
        }

        private void RecalculateAttributes()
        {
            if (_recalculateAttributes)
            {
                _changedAttributes = new List<IAttributeEntry<IServerAttribute>>();
                foreach (var attribute in Attributes)
                {
                    foreach (IAttribute tmp in Entity.AllChangedAttributes)
                    {
                        if (attribute.Attribute == tmp)
                        {
                            _changedAttributes.Add(attribute);
                            break;
                        }
                    }
                }
                _mixedAttributes = new List<IAttributeEntry>();
                foreach (var attribute in Attributes)
                {
                    if (Entity.AllMixedAttributes.ContainsKey(attribute.Attribute))
                    {
                        _mixedAttributes.Add(attribute);
                    }
                }
                foreach (var viewAttribute in ViewAttributes)
                {
                    if (Entity.AllMixedAttributes.Values.Contains(viewAttribute.Attribute.CastDown<IServerViewAttribute, IViewAttribute>(true)))
                    {
                        bool needToAddToMixedAttributes = false;
                        foreach (var mixedAttribute in _mixedAttributes)
                        {
                            var toCompare = mixedAttribute.Attribute is IAttribute ? Entity.AllMixedAttributes[(IAttribute)mixedAttribute.Attribute] : (IViewAttribute)mixedAttribute.Attribute;
                            if (viewAttribute.Attribute == toCompare)
                            {
                                needToAddToMixedAttributes = true;
                                break;
                            }
                        }
                        if (!needToAddToMixedAttributes)
                        {
                            _mixedAttributes.Add(viewAttribute);
                        }
                    }
                }
                _calculatedAttributes = new List<IAttributeEntry>();
                foreach (var viewAttribute in ViewAttributes)
                {
                    foreach (IViewAttribute tmp in Entity.CalculatedAttributes)
                    {
                        if (viewAttribute.Attribute == tmp)
                        {
                            _calculatedAttributes.Add(viewAttribute);
                            break;
                        }
                    }
                }

                _recalculateAttributes = false;
            }
        }

        public IList<IAttributeEntry<IServerAttribute>> ChangedAttributes
        {
            get
            {
                RecalculateAttributes();
                return _changedAttributes;
            }
        }

        public IList<IAttributeEntry> MixedAttributes
        {
            get
            {
                RecalculateAttributes();
                return _mixedAttributes;
            }
        }

        public IList<IAttributeEntry> CalculatedAttributes
        {
            get
            {
                RecalculateAttributes();
                return _calculatedAttributes;
            }
        }


        public IConstraint Constraint
        {
            get;
            set;
        }

        public void AddConstraint(IConstraint additionalConstraint)
        {
            if (Constraint == null)
            {
                Constraint = additionalConstraint;
                return;
            }

			var groupConstraint = new GroupConstraint(ConstraintGroups.And);
            groupConstraint.AddSubConstraint(Constraint); 
            groupConstraint.AddSubConstraint(additionalConstraint);
            Constraint = groupConstraint;
        }

        public void AddConstraint(IConstraint additionalConstraint, ConstraintGroups groupOperation)
        {
            if (Constraint == null)
            {
                Constraint = additionalConstraint;
                return;
            }

			var groupConstraint = new GroupConstraint(groupOperation);
            groupConstraint.AddSubConstraint(Constraint);
            groupConstraint.AddSubConstraint(additionalConstraint);
            Constraint = groupConstraint;
        }

        public bool CalculateCount
        {
            get;
            set;
        }

        public bool HasPagingSettings
        {
            get
            {
                return StartFrom >= 0 && Count > 0;
            }
        }

        public int StartFrom
        {
            get
            {
                return _startFrom;
            }
            set
            {
                _startFrom = value;
            }
        }
        public int Count
        {
            get
            {
                return _count;
            }
            set
            {
                _count = value;
            }
        }

        #endregion
        #region Private stuff

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion
    }
}
