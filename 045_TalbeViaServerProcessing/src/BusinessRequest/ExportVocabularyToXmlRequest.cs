/*
 * Exports vocabulary data to XML and picks one of three ExchangeWrapper calls by how many object
 * IDs were given. Several IDs are joined into a comma-separated list. No IDs, or an empty first
 * Guid, exports a whole vocabulary looked up by object type name. One ID exports that single
 * element. The result goes to Response.
 */
using System.Collections.Generic;
using System.Data;
using System.Text;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.Server.Processing.BusinessRequest
{
  public class ExportVocabularyToXmlRequest : ReadRequest
  {
    private readonly List<System.Guid> _objectIDs;
    private readonly string _objectType;
    private readonly CommonTypes.XmlExportOptions _options;

    public ExportVocabularyToXmlRequest(IObjectContainer container, IUserData user, string objectType, IEnumerable<System.Guid> objectIDs, CommonTypes.XmlExportOptions options)
      : base(container, user, null, null)
    {
      // A null ID list becomes empty, so Execute takes the type-name branch.
      _objectIDs = objectIDs == null ? new List<System.Guid>() : new List<System.Guid>(objectIDs);
      _options = options;
      _objectType = objectType;
    }

    public override void Execute()
    {
      if (_objectIDs.Count > 1)
      {
        StringBuilder objList = new StringBuilder();
        foreach(System.Guid resId in _objectIDs)
        {
          // Commas go only between entries: IDs converting to 3, 7 and 9 give "3,7,9".
          if(objList.Length > 0)
            objList.Append(",");
          objList.Append(resId.ConvertToInt());

        }
        Response = ExchangeWrapper.ExportVocabulariesElems(Container.DataManager, objList.ToString(), (int)_options);
      }
      else if (_objectIDs.Count == 0 || _objectIDs[0] == System.Guid.Empty)
      {
        const string objectTypeName = "OBJECTTYPE";
        IServerEntity objectType = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity(objectTypeName);
        DataTable typesTable = SimpleDataLoader.GetData(objectType, new[] { "ID", "Name" }, (IDataManager)Container.DataManager).DataTable;
        // Single quotes are doubled so the name stays a valid filter literal. A null type name
        // matches only rows whose Name is an empty string. If no row matches, Response is an empty
        // string.
        DataRow[] rows = typesTable.Select(string.Format("{0} = '{1}'", "Name", (_objectType ?? string.Empty).Replace("'", "''")));
        Response = rows.Length == 0 ? string.Empty : ExchangeWrapper.ExportVocabulary(Container.DataManager, rows[0]["ID"].ToString(), (int)_options);
      }
      else
      {
        Response = ExchangeWrapper.ExportVocabularyElem(Container.DataManager, _objectIDs[0].ConvertToInt(), (int)_options);
      }
    }
  }
}
