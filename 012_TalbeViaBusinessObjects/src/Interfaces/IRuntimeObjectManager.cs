/*
 * Declares the runtime object manager and the extended vocabulary list it works with. The manager
 * exposes its initialization state, entity-type import, a calendar helper, the instruction cache
 * and replacement data keyed by long. The vocabulary list finds objects by root entity name and
 * key and resolves child lists and vocabularies by name or entity. It also creates new items,
 * exchanges shared lists and maps operation types between IDs, names, display names and sign
 * formats.
 */
using TalbeVia.BusinessObjects;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;

using TalbeVia.Client.Core.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.Repository;
using TalbeVia.UserInterface.Contracts;

namespace TalbeVia.BusinessObjects.Interfaces
{
    /// <summary>
    /// Wraps one call made against the server extension object and returns that call's result as T.
    /// </summary>
    public delegate T ServerMethodCall<T>(Talbevia.Client.CommonTypes.Connection.IDorvaDorExtension server);

    public interface IRuntimeObjectManager : IObjectManager, IDisposable
    {
        /// <summary>
        /// Позволяет проверить, произведена ли инициализация объекта менеджера объектов.
        /// В зависимости от контекста может быть локальная инициализация объектов менеджера объектов.
        /// </summary>
        bool Initialized { get; }
        void ImportEntityTypes();

        CalendarHelper Calendar { get; }

        IInstructionCache InstructionCache { get; }
        IDictionary<long, ReplacementData> Replacers { get; }
    }

    public interface IVocabularyListEx : IVocabularyList, IRuntimeObjectList, IRuntimeBusinessObject
    {
        IBusinessObject FindObject(string rootEntityName, CompoundKey objectID);
        /// <summary>
        /// Hides the inherited indexer so that a lookup by list name yields the runtime list type
        /// without a cast.
        /// </summary>
        new IRuntimeObjectList this[string listName] { get; }

        IRuntimeObjectList GetContainerList(DataRow objectData);
        IRuntimeObjectList GetListDirect(string listName);
        IRuntimeObjectList GetVocabulary(string listName, bool ensureListMode);

        IChild GetVocabularyByEntity(IEntity entity);

        /// <summary>
        /// Creates a new item of the named vocabulary; null when there is no such list.
        /// </summary>
        IStorableBusinessObject CreateNewItem(string listName);

        /// <summary>
        /// CollectSharedLists produces the same ChildListsInfo items that ImportVocabularies
        /// accepts, so lists gathered from one vocabulary list can be fed into another.
        /// </summary>
        IList<ChildListsInfo> CollectSharedLists();
        void ImportVocabularies(IEnumerable<ChildListsInfo> sharedLists);

        /// <summary>
        /// Operation types map both ways: a name gives a long ID here, and GetOperTypeNameByID
        /// turns that ID back into a name.
        /// </summary>
        long GetOperTypeIDByName(string operTypeName);
        string GetOperTypeNameByID(long operTypeID);
        string GetOperTypeDisplayNameByID(long operTypeID);

        IList<IChild> GetVocabularyParentLists(IChild sourceList);
        Common.Interfaces.CommonTypes.SignFormat GetOperTypeSignFormat(string operTypeName);
    }
}
