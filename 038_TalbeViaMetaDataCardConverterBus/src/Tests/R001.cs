/*
 * Validates the server module named "FlexCards" in the repository. For each of its server entities
 * it reports a missing root table, each join with no table, and each attribute of the concrete
 * Attribute type with no column. A missing module is the only case that stops the check, returning
 * a single error at once; all other problems are collected while checking continues.
 */
using System;
using System.Collections.Generic;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
using TalbeVia.Repository;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Methods;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Tests
{
	public sealed class R001 : IMetadataTest
	{
		public const string ID = "R001";
		public const TestCategory Category = TestCategory.RepositoryBasic;

		string IMetadataTest.ID
		{
			get { return ID; }
		}

		TestCategory IMetadataTest.Category
		{
			get { return Category; }
		}

		public bool RequireDatabaseSchema
		{
			get { return false; }
		}

		public bool RequireMetadata
		{
			get { return false; }
		}

		public bool RequireRepository
		{
			get { return true; }
		}

		public IList<TestResult> Check(TestContext context)
		{
			List<TestResult> result = new List<TestResult>();

			var module = context.Repository.GetServerModule("FlexCards");
			if (module == null)
			{
				result.Add(TestResult.AttributeTestResult(ID, Severity.Error, null, null, null, null,
					"Модуль гибких карточек не найден", null));
				return result;
			}

			foreach (TalbeVia.Server.Repository.Interfaces.IServerEntity entity in module.ServerEntities)
			{
				// A null RootJoin is handled the same as an empty table name, so both give the
				// missing-table error, and the entity's joins and attributes are still checked
				// afterwards.
				var table = entity.RootJoin == null ? null : entity.RootJoin.Table;
				if (String.IsNullOrEmpty(table))
				{
					result.Add(TestResult.AttributeTestResult(ID, Severity.Error, null, null, entity.Name, null,
						"У сущности отсутствует таблица", null));
				}

				foreach (IJoin join in entity.Joins)
				{
					// The join alias goes into the details so the offending join can be told apart
					// from the entity's other joins.
					if (String.IsNullOrEmpty(join.Table))
					{
						result.Add(TestResult.AttributeTestResult(ID, Severity.Error, null, null, entity.Name, null,
							"У джоина отсутствует таблица", "join.Alias: " + join.Alias));
					}
				}

				foreach (IAttribute attribute in entity.Attributes)
				{
					// Attributes of any other IAttribute implementation fail this cast and are not
					// checked for a column.
					TalbeVia.Server.Repository.Attribute attr = attribute as TalbeVia.Server.Repository.Attribute;
					if (attr != null && string.IsNullOrEmpty(attr.Column))
					{
						result.Add(TestResult.AttributeTestResult(ID, Severity.Error, null, null, entity.Name, attr.Name,
							"У атрибута не задан столбец", null));
					}
				}
			}

			return result;
		}
	}
}
