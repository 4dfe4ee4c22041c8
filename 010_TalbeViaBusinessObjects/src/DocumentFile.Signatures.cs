using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.BusinessObjects
{
    public sealed partial class DocumentFile
    {
        /// <summary>Внешние подписи версий файла.</summary>
        public IObjectList VersionsExternalSignatures
        {
            get { return base["VersionsExternalSignatures"]; }
        }

        /// <summary>
        /// Проверка подписей всех версий файла: результат проверки каждой подписи записывается в ее строку.
        /// </summary>
        public void CheckVersionsSignatures()
        {
            foreach (FileVersion version in Versions)
                version.CheckVersionSignature();
        }
    }
}
