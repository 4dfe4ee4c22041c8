/*
 * Pairs a localizer, which returns LocalizationProcessingFlags for any object, with a factory that
 * creates localizers.
 */
namespace TalbeVia.GuiBase.Interfaces
{
  public interface ILocalizer
  {
    LocalizationProcessingFlags Localize(object objectToLocalize);
  }

  public interface ILocalizerActivator
  {
    ILocalizer CreateLocalizer();
  }
}
