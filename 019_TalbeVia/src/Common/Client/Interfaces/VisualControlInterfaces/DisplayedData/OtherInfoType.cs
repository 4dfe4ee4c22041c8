/*
 * Three kinds of extra display info, with implicit values 0 to 2.
 */
namespace TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.DisplayedData
{
    public enum OtherInfoType
    {
        ObjectTypeName,
        ResourceName,
        ImageName
    }
}
