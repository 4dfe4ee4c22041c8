/*
 * Imports an XML document into the journal given at construction and stores the import result as
 * this request's Response. Before importing, Execute reads four settings from the OPTION entity,
 * running one read query per setting keyed on its Name. It turns those settings into
 * ImportDocumentOptions.
 */
using System.Data;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    /// <summary>
    /// Регистрация документа по XML-файлу
    /// </summary>
    public class RegisterDocumentFromXmlRequest : ReadRequest
    {
        private string _xml;

        private long _journalId;

        public RegisterDocumentFromXmlRequest(IObjectContainer container, IUserData user, string xml, long journalId)
            : base(container, user, "REGDOCFROMXML", null)
        {
            _xml = xml;
            _journalId = journalId;
        }

        public override void Execute()
        {
            // A flag is on only when its stored value is exactly "+", so a missing option or a
            // value such as "yes" gives false. Missing numeric options become 0 and 1010, and a
            // stored value that is not an integer makes int.Parse throw FormatException.
            var options = new ImportDocumentOptions
            {
                ExchangeDisableDocN = (GetOption("ExchangeDisableDocN") ?? "-") == "+",
                GRKUpdateField = (GetOption("GRKUpdateField") ?? "-") == "+",
                LDES_ImportRights = int.Parse(GetOption("LDES_ImportRights") ?? "0"),
                LDES_RightCriteriaMemberID = int.Parse(GetOption("LDES_RightCriteriaMemberID") ?? "1010"),
            };
            // The journal id is narrowed from long to int by a cast, so the import receives the
            // int value of the cast.
            Response = ExchangeWrapper.ImportDocument(Container.DataManager, _xml, (int) _journalId, options);
        }

        /// <summary>
        /// Gets an option value from OPTION library.
        /// </summary>
        /// <param name="name">Option name</param>
        private string GetOption(string name)
        {
            string entityOption = "OPTION";
            IServerEntity entOpt = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity(entityOption);
            var readQuery = new ReadQuery(entOpt, AttributeConstraint.Equal(entOpt.GetAttribute("Name"), name));
            IServerAttribute attOpt = entOpt.GetAttribute("Value");
            readQuery.AddAttribute(attOpt);
            DataTable tblOption = SimpleDataLoader.GetData(Container.DataManager, readQuery).DataTable;
            // A null result means no OPTION row has this name, and the caller's "??" default then
            // applies.
            if (tblOption.Rows.Count == 0)
                return null;
            // If several rows share the name, only the first returned row is used. The Value
            // column is found by the attribute's Name.
            object value = tblOption.Rows[0][attOpt.Name];
            return value.ConvertTo<string>();
        }
    }
}
