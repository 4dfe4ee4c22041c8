/*
 * Models the DOCOPERATIONVOC entity as an object list whose list name is fixed to
 * DOCOPERATIONUSERS. Indexing by its own name returns its modifiable list, and a static helper
 * creates a DEFVLUSED record for a document.
 */
using System.Collections.Specialized;
using System.Data;
using System.Security.Principal;
using TalbeVia.Common.Interfaces;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.BusinessObjects.Interfaces;
using log4net;
using TalbeVia.Common.Client.Interfaces;

namespace TalbeVia.BusinessObjects
{
    [EntityName("DOCOPERATIONVOC")]
    public class DocOperationVoc : ObjectList
    {
        public DocOperationVoc(System.Data.DataRow objectData): base(objectData)
        {
        }
        
        
        public DocOperationVoc(long objectID): base(objectID) {}
        
        /// <summary>
        /// Returns a constant name rather than deriving one, and logs each read.
        /// </summary>
        protected override string ListName        {
            get {
            log.Debug("Метод ListName, get");
                return "DOCOPERATIONUSERS";
            }
        }

     

        public override IRuntimeObjectList this[string listName]        {
            get {
            log.Debug("Свойство this[string], get");
                // Only a lookup by this object's own Name yields ModifiableList; any other name
                // goes to the base indexer.
                if (listName == Name)return ModifiableList;
                else return base[listName];
            }
        }
        
        public static void AddUsedDocOperationVoc(long docId)        {
            NameValueCollection parameters = new NameValueCollection();
            // The document ID is passed as its decimal text under the ID key.
            parameters.Add("ID", docId.ToString());
            BusinessObject.DataSource.CreateObject(null, "DEFVLUSED", parameters);
        }


        /// <summary>
        /// One logger per type, shared by all instances.
        /// </summary>
        private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
