/*
 * Declares a policy that is told about good calls and asked, after a bad call, whether to restart.
 */
namespace TalbeVia.Server.DataLayer.x86
{
    public interface IFaultRecoverPolicy
    {
        void GoodCall();

        bool RestartOnBadCall();      
    }   
}
