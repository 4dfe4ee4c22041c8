/*
 * Declares a callback type that takes a single RequestCanceledEventArgs argument.
 */
using System.ServiceModel;
using TalbeVia.CommonTypes;
namespace TalbeVia.CommonTypes
{
  public delegate void RequestCanceledEvent(RequestCanceledEventArgs args);
}
