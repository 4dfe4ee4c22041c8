/*
 * Declares ComReleased, a parameterless void delegate type for notifications.
 */
using UserManagerClient;
using System.Windows.Forms;

namespace GarroTor
{
    public delegate void ComReleased();
}
