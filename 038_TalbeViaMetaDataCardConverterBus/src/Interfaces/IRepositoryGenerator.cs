/*
 * Generates repository content from a metadata model, either into a RepositoryClass or into XML
 * module documents keyed by name, and calculates a repository version from a modules path.
 */
namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces
{
    using System.Collections.Generic;
    using System.Xml;
    using TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas;
    using TalbeVia.Server.Repository;

    public interface IRepositoryGenerator
    {
        void Generate(RepositoryClass repository, MetadataModel metadata);

        void GenerateXmlPhase(IDictionary<string, XmlDocument> xmlModules, MetadataModel metadata);

        void CalculateVersion(RepositoryClass repository, string modulesPath);
    }
}
