/*
 * Gives providers callbacks for form initialization, collection changes and removal, plus an
 * InitializeOnce flag.
 */
namespace TalbeVia.GuiBase.Providers
{
  public interface IInitializableProvider
  {
    bool InitializeOnce { get; }
    void OnFormInitialized();
    void OnCollectionChanged();
    void OnRemove();
  }
}
