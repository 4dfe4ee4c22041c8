/*
 * Order values for Unity call handlers; WatchDogInterceptor takes WatchDog.
 */
namespace TalbeVia.Server.Subsystem32.Unity
{
    internal enum DefaultOrder
    {
        WatchDog = 10,
        Fault = 20
    }
}
