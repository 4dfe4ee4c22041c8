/*
 * Tells whether an item was added to or deleted from a list.
 */
namespace TalbeVia.BusinessObjects.Utils{
	public enum ModifyOperation {Added, Deleted}
}
