/*
 * Compares key composition between child and parent server entities in the repository. A child
 * with exactly one model key must have only parents that also have exactly one model key. Each
 * parent that does not produces an error naming the child's table, its key column and its key
 * name.
 */
using System.Collections.Generic;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
using TalbeVia.Repository;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Tests
{
	public sealed class R003 : IMetadataTest
	{
		public const string ID = "R003";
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

			foreach (TalbeVia.Server.Repository.Interfaces.IServerEntity child in context.Repository.ServerEntities)
			{
				// Children with zero or several model keys are not checked at all, so
				// SingleModelKey is read only when the count is exactly one.
				if (child.ModelKeys.Count == 1)
				{
					// A null Parents collection is skipped; otherwise one finding is added per
					// mismatching parent, so a child with two such parents yields two results.
					if (child.Parents != null)
					foreach (TalbeVia.Server.Repository.Interfaces.IServerEntity parent in child.Parents)
					{
						if (parent.ModelKeys.Count != 1)
						{
							result.Add(TestResult.AttributeTestResult(ID, Severity.Error, child.RootJoin.Table,
								child.SingleModelKey.Column, child.Name, child.SingleModelKey.Name,
								"Состав ключей у родительского и дочернего типа не совпадает", child + " : " + parent));
						}
					}
				}
			}

			return result;
		}
	}
}
