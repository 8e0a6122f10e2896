/*
 * Checks that ParametersJob.Compare_Parameters returns Success and leaves the job's Status at
 * Success when given two equal lists of Tableau list parameters.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Model;
using Selvivik.Entities;
using Xunit;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;

namespace Selvivik.Tests
{
    public class ParametersJobTests
    {
        [Fact]
        public void EqualListParametersReadFromTwoCapturesMatch()
        {
            const string json = "[{\"Name\":\"Region\",\"AllowableValuesType\":\"list\"," +
                "\"CurrentValue\":{\"value\":\"East\",\"formattedValue\":\"East\"}," +
                "\"AllowableValues\":[{\"value\":\"East\",\"formattedValue\":\"East\"},{\"value\":\"West\",\"formattedValue\":\"West\"}]}]";
            var job = new ParametersJob(Guid.NewGuid());

            // Both lists are deserialized from one JSON string, so every field, including the
            // current and allowable values, is equal between the two captures.
            var status = job.Compare_Parameters(JsonConvert.DeserializeObject<List<TableauParameter>>(json),
                JsonConvert.DeserializeObject<List<TableauParameter>>(json));

            Assert.Equal(RunStatus.Success, status);
            Assert.Equal(RunStatus.Success, job.Status);
        }
    }
}
