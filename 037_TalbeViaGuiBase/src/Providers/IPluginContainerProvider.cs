namespace TalbeVia.GuiBase.Providers
{
  /// <summary>
  /// Провайдер формы, сообщающий хосту плагинов о создании контейнера плагинов.
  /// </summary>
  public interface IPluginContainerProvider
  {
  }
}
