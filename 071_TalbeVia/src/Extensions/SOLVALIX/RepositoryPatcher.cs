/*
 * Removes the MAKERDEP reference from DOCUMENT_2008 when that entity exists as an Entity.
 * UpdateData(true) is then called whether or not anything changed.
 */
using TalbeVia.Server.Repository;
using Entity = TalbeVia.Server.Repository.Entity;
using TalbeVia.Repository;
using TalbeVia.Server.Repository.Interfaces;


namespace TalbeVia.Extensions.SOLVALIX
{
    public class RepositoryPatcher : IRepositoryPatcher
    {
        #region IRepositoryPatcher Members

        public void Patch(TalbeVia.Server.Repository.RepositoryClass repository)
        {
            var entity = repository.GetEntity("DOCUMENT_2008") as Entity;

            if (entity != null)
            {
                entity.RemoveReference("MAKERDEP");
            }

            repository.UpdateData(true);    
        }

        #endregion
    }
}
