/*
 * Data-contract result of saving a mail: the saved mail's ID and the IDs of other mails the save
 * changed.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalbeVia.Common.Interfaces.CommonTypes.ServerTypes
{
    [DataContract]
    public class SaveMailResult
    {
        private List<long> _changedMailId;
        
        [DataMember]
        public long MailID { get; set; }

        [DataMember]
        public List<long> ChangedMailID
        {
            // Creates an empty list on first read, so callers can add IDs without a null check.
            get
            {
                if (_changedMailId == null)
                {
                    _changedMailId = new List<long>();
                }

                return _changedMailId;
            }
            set
            {
                _changedMailId = value;
            }
            
        }
    }
}
