/*
 * Declares Attach, which takes a file name, and Detach, which returns a string.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace TalbeVia.CommonTypes.Streaming
{
  public interface IFileBasedStream
  {
    void Attach(string fileName);
    string Detach();
  }
}
