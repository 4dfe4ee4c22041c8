/*
 * Handler signature that passes StateChangedEventArgs to subscribers.
 */
namespace TalbeVia.BusinessObjects.Interfaces
{
    public delegate void StateChangedEventHandler(object sender, StateChangedEventArgs e);
}
