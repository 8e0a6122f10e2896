/*
 * Job whose content type is meta; Benchmark, Run and Set each return null instead of a task, so
 * callers must check for null before awaiting.
 */
using System.Threading.Tasks;
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Model.Functional;

namespace Selvivik.CommonControls.Model
{
	public class SummaryJob : JobBase
	{
		public override DataStoreType ContentType => DataStoreType.meta;

		public SummaryJob()
		{
		}

		public override Task Benchmark(ITestCaseModel testCase)
		{
			return null;
		}

		public override Task Run(ITestCaseModel testCase)
		{
			return null;
		}

		public override Task Set(ITestCaseModel testCase)
		{
			return null;
		}
	}
}
