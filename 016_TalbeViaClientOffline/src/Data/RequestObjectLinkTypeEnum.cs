/*
 * Three link kinds, Contains, Depends and File, fixed at 0, 1 and 2.
 */
namespace TalbeVia.Client.Offline.Data
{
    public enum RequestObjectLinkTypeEnum {
        Contains = 0,
        Depends = 1,
        File = 2
    }
}
