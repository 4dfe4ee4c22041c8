// Stand-in for GdPicture10.LicenseManager: the stand-in library needs no key, so a key is only accepted.
namespace GdPicture10
{
    public class LicenseManager
    {
        /// <summary>
        /// Accepts the key the program registers; nothing is checked or stored.
        /// </summary>
        public void RegisterKEY(string key)
        {
        }
    }
}
