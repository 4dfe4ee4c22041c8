using System;
using System.Data;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Строка таблицы файлов документа для подписания (DocumentSigning): имя с расширением, значок, статус и сам файл.
    /// </summary>
    public class FileViewModel
    {
        private readonly long _id;
        private readonly Document _document;

        public FileViewModel(DataRow row, Document document)
        {
            _id = row.AsLong("ID");
            _document = document;
            string ext = row.AsString("Extension");
            FileName = string.IsNullOrEmpty(ext) ? row.AsString("Name") : String.Concat(row.AsString("Name"), '.', ext.ToLower());
            IconId = ImageManager.Instance["FileGroup", ext];
            Status = row.AsString("NameStatus");
        }

        /// <summary> Имя файла с расширением. </summary>
        public string FileName { get; private set; }

        /// <summary> Индекс значка типа файла. </summary>
        public int IconId { get; private set; }

        public string Status { get; private set; }

        /// <summary> Файл документа этой строки (null, если его нет в списке файлов документа). </summary>
        public IFileSource File
        {
            get { return CommonUtils.Cast<IRuntimeObjectList>(_document["FILES"])[(CompoundKey)_id] as IFileSource; }
        }
    }
}
