/*
 * Keeps a list of test types with category flags and builds new test instances for any requested
 * categories.
 */
using System;
using System.Collections.Generic;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;


namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Providers
{
	public sealed class TestRepository : ITestRepository
	{
		private struct TestEntry
		{
			public TestCategory Category;
			public Type TestType;
		}

		private readonly IList<TestEntry> _tests = new List<TestEntry>();


		public IList<IMetadataTest> GetTests(TestCategory category)
		{
			var result = new List<IMetadataTest>();
            foreach (TestEntry entry in _tests)
            {
				// Categories act as bit flags: an entry is included if it shares any bit with the
				// request, e.g. entry 3 and request 2.
				if((entry.Category & category) == 0)
					continue;
                // Each call creates new instances through the public parameterless constructor, so
                // no instance is shared between calls.
                var test = (IMetadataTest)Activator.CreateInstance(entry.TestType);
				result.Add(test);
            }

			return result;
		}

		public void Register(TestCategory category, string id, Type type)
		{
			_tests.Add( new TestEntry{Category = category, TestType = type} );
		}

		public void Register<TTest>(TestCategory category, string id) where TTest : IMetadataTest
		{
			Register(category, id, typeof(TTest));
		}

	}
}
