/*
 * Packages an instruction-list query (folder, instruction type, paging window, group attributes,
 * members, constraint) and, on Execute, passes it to the data manager with the caller's session
 * id. Every public constructor chains to a private one that stores the paging and filter values.
 * The outer constructors then add the folder id, the instruction type, or both. Execute chooses
 * one of three GetInstructionsList overloads depending on which of the two nullable values are
 * set, and returns the data manager's result unchanged.
 */
using System;
using TalbeVia.CommonTypes.Client;
using log4net;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Offline.Common;
using TalbeVia.CommonTypes;

namespace TalbeVia.Offline.Tools.Requests
{
    /// <summary>
    /// Запрос на получение списка поручений
    /// </summary>
    public class GetInstructionsListRequest : IRequest
    {
        /// <summary>
        /// Тип поручения в папке
        /// </summary>
        private InstructionType? _instructionType;
        /// <summary>
        /// Идентификатор папки
        /// </summary>
        private Nullable<int> _folderID;
        /// <summary>
        /// Стартовая позиция
        /// </summary>
        private int _startPosition;
        /// <summary>
        /// Количество записей
        /// </summary>
        private int _itemCount;
        /// <summary>
        /// Аттрибуты группы
        /// </summary>
        private GroupAttributes _groupAttributes;
        /// <summary>
        /// Пользователи и группы
        /// </summary>
        private string[] _members;
        /// <summary>
        /// Ограничение выборки
        /// </summary>
        private string _constraint;

        public InstructionType? InstructionType
        {
            get { return _instructionType; }
            set { _instructionType = value; }
        }

        public Nullable<int> FolderID
        {
            get { return _folderID; }
            set { _folderID = value; }
        }

        public int StartPosition
        {
            get
            {
                return _startPosition;
            }

            set
            {
                _startPosition = value;
            }
        }

        public int ItemCount
        {
            get
            {
                return _itemCount;
            }

            set
            {
                _itemCount = value;
            }
        }

        public GroupAttributes GroupAttributes
        {
            get
            {
                return _groupAttributes;
            }

            set
            {
                _groupAttributes = value;
            }
        }

        public string[] Members
        {
            get
            {
                return _members;
            }

            set
            {
                _members = value;
            }
        }

        public string Constraint
        {
            get
            {
                return _constraint;
            }

            set
            {
                _constraint = value;
            }
        }

        /// <summary>
        /// Folder-only form: the instruction type stays null, so Execute calls the overload that
        /// takes the folder but no type.
        /// </summary>
        public GetInstructionsListRequest(int folderID, int startPosition, int itemCount,
            GroupAttributes groupAttributes, string[] members, string constraint)
            :this(startPosition, itemCount, groupAttributes, members, constraint)
        {
            _folderID = folderID;
        }

        /// <summary>
        /// Folder-and-type form: it chains through the type-only constructor, which chains to the
        /// private one, so the paging, filter and type values are stored before the folder id is
        /// set here. Execute then calls the overload that takes both.
        /// </summary>
        public GetInstructionsListRequest(InstructionType instructionType, int folderID, int startPosition, int itemCount,
            GroupAttributes groupAttributes, string[] members, string constraint)
            : this(instructionType, startPosition, itemCount, groupAttributes, members, constraint)
        {
            _folderID = folderID;
        }

        /// <summary>
        /// Type-only form: the folder id stays null, so Execute takes its else branch and sends the
        /// type without a folder.
        /// </summary>
        public GetInstructionsListRequest(InstructionType instructionType, int startPosition, int itemCount,
            GroupAttributes groupAttributes, string[] members, string constraint)
            : this(startPosition, itemCount, groupAttributes, members, constraint)
        {
            _instructionType = instructionType;
        }

        /// <summary>
        /// Stores the values shared by every public constructor; start position and item count are
        /// kept as given, with no range check here.
        /// </summary>
        private GetInstructionsListRequest(int startPosition, int itemCount,
            GroupAttributes groupAttributes, string[] members, string constraint)
        {
            _startPosition = startPosition;
            _itemCount = itemCount;
            _groupAttributes = groupAttributes;
            _members = members;
            _constraint = constraint;

        }

        private GetInstructionsListRequest()
        {
        }
        #region IRequest Members

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            RequestResult requestResult = null;
            // The folder is checked first. With a folder, the type is optional. Without one, the
            // else branch reads _instructionType.Value, which throws InvalidOperationException if
            // the type is null. The public constructors always set at least one of the two, but
            // the setters can change either.
            if (_folderID.HasValue)
            {
                // Example: a request built with a type, folder id 5, start 0 and count 20 lands
                // here and sends all four along with the group attributes, members and constraint.
                if (_instructionType.HasValue)
                    requestResult = dataManager.GetInstructionsList(sessionId, _instructionType.Value,
                        _folderID.Value, _startPosition, _itemCount, _groupAttributes, _members, _constraint);
                else
                    requestResult = dataManager.GetInstructionsList(sessionId,
                        _folderID.Value, _startPosition, _itemCount, _groupAttributes, _members, _constraint);
            }
            else
                requestResult = dataManager.GetInstructionsList(sessionId, _instructionType.Value, _startPosition, _itemCount,
                        _groupAttributes, _members, _constraint);
            return requestResult;
        }

        #endregion
    }
}
