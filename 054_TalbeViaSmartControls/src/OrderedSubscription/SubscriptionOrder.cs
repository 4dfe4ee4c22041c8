/*
 * Key and mouse event codes, and priority values for ordered subscriptions: AutoSearch at 100 and
 * NamesResolution at 200, with room left between them.
 */
namespace TalbeVia.SmartControls.OrderedSubscription
{
    internal enum SubscriptionCodes
    {
        KeyDown,
        KeyPress,
        KeyUp,
        MouseClick,
        MouseDoubleClick,
        MouseDown,
        MouseUp
    }

    public static class SubscriptionOrder
    {
        public const int AutoSearch = 100;
        public const int NamesResolution = 200;
    }
}
