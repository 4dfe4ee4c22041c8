/*
 * Reports a critical finding for each child link of a repository entity whose child entity
 * declares no model keys. The reported table comes from the root join of the child's entity,
 * reached after CommonTools.CastDown to IServerChild. The details give the parent and the child
 * joined as "entity.child".
 */
using System.Collections.Generic;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
using TalbeVia.Repository;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Tests
{
	public sealed class R002 : IMetadataTest
	{
		public const string ID = "R002";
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

			foreach (IEntity entity in context.Repository.Entities)
			{
				foreach (IChild child in entity.Childs)
				{
					// An empty ModelKeys collection on the child's entity is the only condition
					// tested, so entities without children produce nothing.
					if (child.Entity.ModelKeys.Count == 0)
					{
						result.Add(TestResult.AttributeTestResult(ID, Severity.Critical,
							CommonTools.CastDown<IServerChild, IChild>(child).Entity.RootJoin.Table, null, child.Entity.Name, null,
							"У сущности чайлда отсутствует модельный ключ", entity + "." + child));
					}
				}
			}

			return result;
		}
	}
}
