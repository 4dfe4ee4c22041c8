using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Windows.Forms;
using TalbeVia.CommonTypes.Utils;
using ClientConstants = Talbevia.Client.CommonTypes.Constants;
using IDataObject = System.Windows.Forms.IDataObject;

namespace TalbeVia.SmartControls.Utils
{
    /// <summary>
    /// Data dragged from Outlook: the files exist only as data (a FileGroupDescriptor with their names and
    /// one FileContents entry per file), so they are written to the temp folder and read from there by name.
    /// </summary>
    public class OutlookDataObject : IDropDataObject
    {
        // FILEGROUPDESCRIPTORA: the file count, then one FILEDESCRIPTORA per file with its ANSI name at offset 72.
        private const int DescriptorSize = 332;
        private const int NameOffset = 72;
        private const int NameSize = 260;

        private readonly IDataObject _data;

        public OutlookDataObject(IDataObject data)
        {
            _data = data;
        }

        /// <summary>
        /// Writes the dragged files into a new temp folder under their own names (long names shortened) and
        /// returns their full names; null when the data holds no file descriptor.
        /// </summary>
        public string[] GetFileNames()
        {
            var descriptor = _data.GetData(ClientConstants.DropFromOutlookFile) as MemoryStream;
            if (descriptor == null)
                return null;
            byte[] bytes = descriptor.ToArray();
            int count = BitConverter.ToInt32(bytes, 0);
            string folder = Directory.CreateDirectory(Path.Combine(FileUtils.TempPath, Guid.NewGuid().ToString("N"))).FullName;
            var names = new string[count];
            for (int i = 0; i < count; i++)
            {
                string name = Encoding.Default.GetString(bytes, 4 + i * DescriptorSize + NameOffset, NameSize);
                name = name.Substring(0, name.IndexOf('\0') < 0 ? name.Length : name.IndexOf('\0'));
                names[i] = Path.Combine(folder, CutName(name));
                using (Stream contents = GetContents(i))
                using (FileStream file = File.Create(names[i]))
                    contents.CopyTo(file);
            }
            return names;
        }

        private static string CutName(string name)
        {
            if (name.Length <= ClientConstants.FileNameMaxLenght)
                return name;
            int head = ClientConstants.FileNameMaxLenght - ClientConstants.CutNameSeparator.Length - ClientConstants.FileNameLastLength;
            return name.Substring(0, head) + ClientConstants.CutNameSeparator + name.Substring(name.Length - ClientConstants.FileNameLastLength);
        }

        /// <summary>
        /// Contents of the file with the given index. The OLE data object is asked for it by index; data
        /// without an OLE object gives only its single FileContents entry.
        /// </summary>
        private Stream GetContents(int index)
        {
            var ole = _data as System.Runtime.InteropServices.ComTypes.IDataObject;
            if (ole == null)
                return (Stream)_data.GetData("FileContents");
            var format = new FORMATETC
            {
                cfFormat = (short)DataFormats.GetFormat("FileContents").Id,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = index,
                tymed = TYMED.TYMED_ISTREAM | TYMED.TYMED_HGLOBAL
            };
            STGMEDIUM medium;
            ole.GetData(ref format, out medium);
            try
            {
                if (medium.tymed == TYMED.TYMED_ISTREAM)
                {
                    var stream = (IStream)Marshal.GetObjectForIUnknown(medium.unionmember);
                    System.Runtime.InteropServices.ComTypes.STATSTG stat;
                    stream.Stat(out stat, 1);
                    var buffer = new byte[stat.cbSize];
                    stream.Read(buffer, buffer.Length, IntPtr.Zero);
                    Marshal.ReleaseComObject(stream);
                    return new MemoryStream(buffer);
                }
                // HGLOBAL: a block of memory of its own size.
                IntPtr data = GlobalLock(medium.unionmember);
                try
                {
                    var buffer = new byte[(long)GlobalSize(medium.unionmember)];
                    Marshal.Copy(data, buffer, 0, buffer.Length);
                    return new MemoryStream(buffer);
                }
                finally
                {
                    GlobalUnlock(medium.unionmember);
                }
            }
            finally
            {
                ReleaseStgMedium(ref medium);
            }
        }

        [DllImport("ole32.dll")]
        private static extern void ReleaseStgMedium(ref STGMEDIUM medium);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalLock(IntPtr handle);

        [DllImport("kernel32.dll")]
        private static extern bool GlobalUnlock(IntPtr handle);

        [DllImport("kernel32.dll")]
        private static extern UIntPtr GlobalSize(IntPtr handle);

        public object GetData(string format, bool autoConvert) { return _data.GetData(format, autoConvert); }
        public object GetData(string format) { return _data.GetData(format); }
        public object GetData(Type format) { return _data.GetData(format); }
        public void SetData(string format, bool autoConvert, object data) { _data.SetData(format, autoConvert, data); }
        public void SetData(string format, object data) { _data.SetData(format, data); }
        public void SetData(Type format, object data) { _data.SetData(format, data); }
        public void SetData(object data) { _data.SetData(data); }
        public bool GetDataPresent(string format, bool autoConvert) { return _data.GetDataPresent(format, autoConvert); }
        public bool GetDataPresent(string format) { return _data.GetDataPresent(format); }
        public bool GetDataPresent(Type format) { return _data.GetDataPresent(format); }
        public string[] GetFormats(bool autoConvert) { return _data.GetFormats(autoConvert); }
        public string[] GetFormats() { return _data.GetFormats(); }
    }
}
