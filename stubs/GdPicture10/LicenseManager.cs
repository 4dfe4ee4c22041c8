// Stand-in for GdPicture10.LicenseManager: the stand-in library has no licensing of its own.
namespace GdPicture10
{
    public class LicenseManager
    {
        /// <summary>
        /// Takes the key the program registers; the stand-in does not use it.
        /// </summary>
        public void RegisterKEY(string key)
        {
        }
    }
}
