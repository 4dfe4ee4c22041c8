/*
 * Exports one document to XML. The constructor keeps the document Guid and export options, and
 * Execute hands both, as integers, to ExchangeWrapper and stores its result as Response.
 */
using System;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.DataLayer;

namespace TalbeVia.Server.Processing.BusinessRequest
{
  public class ExportDocumentToXmlRequest : ReadRequest
  {
    /// <summary>
    /// Converted with ConvertToInt only when Execute runs.
    /// </summary>
    private readonly Guid _documentID;
    private readonly CommonTypes.XmlExportOptions _options;

    public ExportDocumentToXmlRequest(IObjectContainer container, IUserData user, Guid documentID, CommonTypes.XmlExportOptions options)
      : base(container, user, "EXPORTTOXML", null)
    {
      _documentID = documentID;
      _options = options;
    }

    public override void Execute()
    {
      Response = ExchangeWrapper.ExportDocument(Container.DataManager, _documentID.ConvertToInt(), (int)_options);
    }
  }
}
