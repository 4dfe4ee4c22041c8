/*
 * Maps rows onto Markant, sending the Markant column to Markant1 and USER to UserID.
 */
using TalbeVia.WebServices.Server.Interfaces;

namespace BraleMex.DataAdapter
{
    public class MarkantAdapter : CommonAdapter<Markant>
    {
        public MarkantAdapter()
        {
            AddMapping("Markant", "Markant1");
            AddMapping("USER", "UserID");
        }
    }
}
