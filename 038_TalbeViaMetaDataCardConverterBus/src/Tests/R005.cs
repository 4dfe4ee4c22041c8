/*
 * Checks the database-backed methods of each repository entity for agreement between the declared
 * return type and the result parameter among the extra database parameters. Methods that are not
 * IDatabaseMethod are ignored. A void method with a result parameter gets a warning. A scalar,
 * non-Object return with no result parameter gets an error, and one whose result parameter has a
 * different data type gets a warning.
 */
using System.Collections.Generic;
using System.Linq;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
using TalbeVia.Repository;
using TalbeVia.Server.Repository.Methods;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Tests
{
	public sealed class R005 : IMetadataTest
	{
		public const string ID = "R005";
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
				foreach (TalbeVia.Repository.Interfaces.IMethod method in entity.Methods.Values)
				{
					IDatabaseMethod dbMethod = method as IDatabaseMethod;
					if (dbMethod != null)
					{
						IExtendedDataType returnType = dbMethod.ReturnType;
						// Only the first parameter flagged IsResult is considered, both here and
						// in the scalar branch.
						if (returnType.IsVoid)
						{
							IDatabaseParameter resultParameter = dbMethod.ExtraDatabaseParameters.FirstOrDefault(p => p.IsResult);
							if (resultParameter != null)
							{
								result.Add(TestResult.AttributeTestResult(ID, Severity.Warning, null, null, entity.Name, dbMethod.Name,
									"У void-метода объявлен параметр результата",
									resultParameter.Name));
							}
						}
						else if (!returnType.IsList && returnType.DataType != DataTypes.Object)
						{
							// List returns and Object returns never reach this branch, so they are
							// never required to declare a result parameter.
							IDatabaseParameter resultParameter = dbMethod.ExtraDatabaseParameters.FirstOrDefault(p => p.IsResult);
							if (resultParameter == null)
							{
								result.Add(TestResult.AttributeTestResult(ID, Severity.Error, null, null, entity.Name, dbMethod.Name,
									"Метод возвращает значение, но параметр результата не объявлен",
									null));
							}
							else if (resultParameter.DataType.DataType != returnType.DataType)
							{
								// Only the DataType values are compared. The details string joins
								// the return type, method, result parameter type and parameter,
								// each through its ToString.
								result.Add(TestResult.AttributeTestResult(ID, Severity.Warning, null, null, entity.Name, dbMethod.Name,
									"Тип возвращаемого значения метода не совпадает с типом параметра результата",
									returnType + " " + dbMethod + "; " + resultParameter.DataType + " " + resultParameter));
							}
						}
					}
				}
			}

			return result;
		}
	}
}
