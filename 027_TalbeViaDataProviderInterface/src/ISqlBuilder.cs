/*
 * IDataProvider.CreateSqlBuilder returns this builder bound to one command. Each Prepare method
 * sets up that command for one statement kind. All of them except PrepareCall report success as a
 * bool.
 */
using System.Data;
using TalbeVia.Server.DataLayer;

namespace TalbeVia.DataProvider.Interface
{
    public interface ISqlBuilder
    {
        IDbCommand Command { get; }

        bool IsForInConstraint
        {
            get;
            set;
        }

        bool ForceReferencedJoins
        {
            get;
            set;
        }

        bool PrepareCreate();
        bool PrepareDelete();
        bool PrepareSelect();
        bool PrepareSelectCount();
        void PrepareCall();
        bool PrepareUpdate();

        bool UseParameters { get; }
    }
}
