/*
 * Exposes a read-only card entity name for its implementer.
 */
namespace TalbeVia.VisualControls.Interfaces
{
    public interface ICardOwner
	{
		string CardEntityName
		{
            get;
		}
	}
}
