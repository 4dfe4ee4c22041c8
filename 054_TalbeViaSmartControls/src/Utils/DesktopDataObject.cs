using System;
using System.Windows.Forms;

namespace TalbeVia.SmartControls.Utils
{
    /// <summary>
    /// Data dragged from the desktop (the file-drop format): the dropped files are read from it by name.
    /// </summary>
    public class DesktopDataObject : IDropDataObject
    {
        private readonly IDataObject _data;

        public DesktopDataObject(IDataObject data)
        {
            _data = data;
        }

        /// <summary>
        /// Full names of the dropped files; null when the data holds no file-drop list.
        /// </summary>
        public string[] GetFileNames()
        {
            return _data.GetData(DataFormats.FileDrop) as string[];
        }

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
