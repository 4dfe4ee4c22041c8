/*
 * Handler signature for IViewable.ObjectChanged, passing ObjectChangedEventArgs.
 */
namespace TalbeVia.BusinessObjects.Interfaces
{
    public delegate void ObjectChangedEventHandler(object sender, ObjectChangedEventArgs e);
}
