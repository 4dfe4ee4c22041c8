/*
 * Extends IRepositoryManager with named XML module documents that can be loaded and saved, their
 * path, server and final version loading, and saving by view.
 */
namespace TalbeVia.MetaData.CardConverter.BusinessLogic
{
    using System.Collections.Generic;
    using System.Xml;
    using TalbeVia.Repository;

    public interface IRGenRepositoryManager : IRepositoryManager
    {
        IDictionary<string, XmlDocument> XmlModules { get; }

        void LoadXmlModules();

        void SaveXmlModules();

        void LoadServerVersion();

        void Save(bool generateByView);

        void LoadFinalVersion();

        string ModulesPath { get; }
    }
}
