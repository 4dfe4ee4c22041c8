/*
 * Reads and writes values in one INI file, chosen at construction, by section and key through the
 * Windows kernel32 private-profile functions.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace GarroTor
{
    class IniClass
    {
        public string path;
        
        [DllImport("kernel32")]
        static extern long WritePrivateProfileString(string section,string key, string val,string filePath);

        [DllImport("kernel32")]
        static extern int GetPrivateProfileString(string section,string key, string def, 
            StringBuilder retVal, int size, string filePath);
          
        public IniClass(string INIPath)
        {
            path = INIPath;
        }
      
        public void IniWriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, this.path);
        }
      
        public string IniReadValue(string Section, string Key)
        {
            StringBuilder temp = new StringBuilder(255);

            // The 255-character buffer returns at most 254 characters, so longer values come back
            // cut short. A missing key or file yields the empty default.
            int i = GetPrivateProfileString(Section, Key, "", temp, 255, this.path);
            return temp.ToString();
        }
    }
}
