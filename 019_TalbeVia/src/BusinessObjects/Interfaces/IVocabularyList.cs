/*
 * Viewable vocabulary container that holds object lists: removes objects from a named list,
 * exports a list or selected elements as XML under XmlExportOptions, maps vocabulary names to
 * entity names and back, and loads a list with group attributes.
 */
using System.Collections;
using System.Collections.Generic;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes;
using TalbeVia.Security;

namespace TalbeVia.BusinessObjects.Interfaces
{
    public interface IVocabularyList : IViewableObject, IObjectList, IObjectListContainer
    {
        bool RemoveObject(string listName, IBusinessObject obj);
        string ExportVocabularyToXml(string listName, XmlExportOptions options);
        string ExportVocabularyElementsToXml(string listName, long selectedID, bool withChildren, XmlExportOptions options);
        IList<string> GetVocabulriesNamesByEntityNames(IEnumerable<string> entityNames);
        IList<string> GetVocabularyEntityNames(IEnumerable<string> vocabulariesNames);
        void LoadList(string listName, GroupAttributes groupAttributes);
    }
}
