/*
 * Handler signature for IStorable.ObjectSaved, passing ObjectSavedEventArgs.
 */
namespace TalbeVia.BusinessObjects.Interfaces
{
    public delegate void ObjectSavedEventHandler(object sender, ObjectSavedEventArgs e);
}
