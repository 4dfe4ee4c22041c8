/*
 * File-system operations behind an interface: temp file naming, read-only open, copy, delete,
 * byte-array write and an existence check.
 */
using System.IO;

namespace TalbeVia.BusinessObjects.Files
{
    public interface IIOHelper
    {
        string GetTempFileName();
        Stream OpenFileReadOnly(string fileName);
        void CopyFile(string sourceName, string targetName);
        void DeleteFile(string fileName);
        void WriteFileContent(string fileName, byte[] content);
        bool ExistsFile(string tempFileName);
    }
}
