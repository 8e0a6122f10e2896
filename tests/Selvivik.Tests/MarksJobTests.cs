/*
 * Checks that a marks job whose JSON data lists one item with Selected set to false ends in the
 * Failed status once Set has run.
 */
using System;
using System.Text;
using Selvivik.CommonControls.Model;
using Xunit;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;

namespace Selvivik.Tests
{
    public class MarksJobTests
    {
        [Fact]
        public async System.Threading.Tasks.Task SettingMarksOfWhichNoneIsSelectedFails()
        {
            var job = new MarksJob(Guid.NewGuid());
            job.Data = Encoding.UTF8.GetBytes("[{\"Name\":\"Region\",\"Selected\":false}]");

            await job.Set(null);

            Assert.Equal(RunStatus.Failed, job.Status);
        }
    }
}
