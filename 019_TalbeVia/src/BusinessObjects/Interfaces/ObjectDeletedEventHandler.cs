/*
 * Handler signature for IStorable.ObjectDeleted, passing ObjectDeletedEventArgs.
 */
namespace TalbeVia.BusinessObjects.Interfaces
{
    public delegate void ObjectDeletedEventHandler(object sender, ObjectDeletedEventArgs e);
}
