/*
 * Holds one entry of ExpressionParser's reduction stack. Type decides which payload is meaningful:
 * Name for a Name node, Value for a Value node (an object[] for an IN list), Operation for an
 * Operator, GroupOperation for a GroupOperator and Query for a finished criterion, while None,
 * LeftBracket and Not carry nothing. The Is*Enabled properties act as the grammar: with this node
 * on top of the stack, each tells whether a token of that kind may come next.
 */
using TalbeVia.BusinessObjects.Interfaces.Queries;
using Repo = TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Utils.Queries
{
    internal class Node
    {
        /// <summary>
        /// None is the sentinel at the bottom of the stack; Query marks a criterion already reduced
        /// from smaller nodes.
        /// </summary>
        public enum NodeType
        {
            None = 0,
            Name = 1,
            Value = 2,
            Operator = 3,
            GroupOperator = 4,
            LeftBracket = 5,
            Query = 6,
            Not = 7
        }

        private readonly NodeType _type;
        private string _name;
        private object _value;
        private int _paramNumber;
        private Repo.ConstraintOperations _operation;
        private Repo.ConstraintGroups _groupOperation;
        private IQueryCriteria _query;

        /// <summary>
        /// Only the type is fixed; the parser sets the payload properties afterwards.
        /// </summary>
        public Node(NodeType type)
        {
            _type = type;
        }

        public NodeType Type
        {
            get { return _type; }
        }

        public override string ToString()
        {
            return _type.ToString();
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public Repo.ConstraintOperations Operation
        {
            get { return _operation; }
            set { _operation = value; }
        }

        public Repo.ConstraintGroups GroupOperation
        {
            get { return _groupOperation; }
            set { _groupOperation = value; }
        }

        public IQueryCriteria Query
        {
            get { return _query; }
            set { _query = value; }
        }

        /// <summary>
        /// A name may start an operand at the start, after a comparison, AND/OR, '(' or NOT, but
        /// never after another operand or a finished criterion.
        /// </summary>
        public bool IsNameEnabled
        {
            get
            {
                switch (Type)
                {
                    case NodeType.None:
                    case NodeType.Operator:
                    case NodeType.GroupOperator:
                    case NodeType.LeftBracket:
                    case NodeType.Not:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Same positions as names, since either side of a comparison may hold the name.
        /// </summary>
        public bool IsValueEnabled
        {
            get
            {
                switch (Type)
                {
                    case NodeType.None:
                    case NodeType.Operator:
                    case NodeType.GroupOperator:
                    case NodeType.LeftBracket:
                    case NodeType.Not:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// A comparison operator needs an operand directly before it, not a finished criterion.
        /// </summary>
        public bool IsOperatorEnabled
        {
            get
            {
                switch (Type)
                {
                    case NodeType.Name:
                    case NodeType.Value:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// AND/OR may only follow a finished criterion.
        /// </summary>
        public bool IsGroupEnabled
        {
            get
            {
                switch (Type)
                {
                    case NodeType.Query:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Also checked for NOT. Unlike names, '(' may not follow a comparison operator, so "a =
        /// (1)" is rejected.
        /// </summary>
        public bool IsLeftBracketEnabled
        {
            get
            {
                switch (Type)
                {
                    case NodeType.None:
                    case NodeType.GroupOperator:
                    case NodeType.LeftBracket:
                    case NodeType.Not:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// ')' only closes a finished criterion, so "()" and "(a" are rejected.
        /// </summary>
        public bool IsRightBracketEnabled
        {
            get
            {
                switch (Type)
                {
                    case NodeType.Query:
                        return true;
                    default:
                        return false;
                }
            }
        }
    }
}
