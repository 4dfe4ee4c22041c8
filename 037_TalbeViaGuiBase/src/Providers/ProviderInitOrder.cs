namespace TalbeVia.GuiBase.Providers
{
  /// <summary>
  /// Defines init order of providers
  /// </summary>
  public static class ProviderInitOrder
  {
    /// <summary>
    /// Small "distance" between two providers
    /// 
    /// E.g. if we want to init provider X just before
    /// provider Y, with "Delta = SmallDelta" we get:
    /// Y.Order = X.Order + SmallDelta
    /// 
    /// Which should put X just before Y.
    /// </summary>
    public const int SmallDelta = 10;

    /// <summary>
    /// Large "distance" between two providers.
    /// E.g. if we want to init X and Y with one provider (Which has order OX) 
    /// then we set:
    /// X.Order = OX, 
    /// Y.Order = OX + LargeDelta
    /// and we can use more exact orders e.g. X.Order = X + SmallDelta e.t.c.
    /// </summary>
    public const int LargeDelta = 1000;

    /// <summary>
    /// Default and Localization are 10 LargeDelta steps apart, so 10000 leaves room for providers
    /// ordered between them.
    /// </summary>
    public const int Default = 5000;
    /// <summary>
    /// Localization starts after providers at Default, e.g. 5000 + LargeDelta still runs earlier.
    /// </summary>
    public const int Localization = 15000;
  }
}
