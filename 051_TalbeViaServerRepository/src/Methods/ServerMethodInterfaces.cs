/*
 * Extends the shared method and parameter contracts with database details. A method names its
 * procedure, lists extra parameters and maps external parameter names to database parameters. Each
 * parameter carries an order, a result flag and a default value held as text.
 */
using System;
using System.Collections.Generic;

using TalbeVia.Repository;
using TalbeVia.Repository.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.Server.Repository.Methods
{
	public interface IDatabaseMethod : IMethod
	{
        String ProcedureName { get; }

        IList<IDatabaseParameter> ExtraDatabaseParameters { get; }

        IDictionary<String, IDatabaseParameter> ExternalParameterMap { get; }

        String ListColumnName { get; }

        IDatabaseParameter GetDatabaseParameter(String name);
	}
	public interface IDatabaseParameter : IParameter
	{
        Int32 Order { get; }
        Boolean IsResult { get; }
        String DefaultValue { get; }

	}
}
