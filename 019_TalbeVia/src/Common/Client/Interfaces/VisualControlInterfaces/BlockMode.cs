/*
 * Three levels, None, Wait and Block, with implicit values 0 to 2.
 */
namespace TalbeVia.Common.Client.Interfaces.VisualControlInterfaces
{
    public enum BlockMode
    {
        None,
        Wait,
        Block,
    }
}
