using System;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Selvivik.Common.Data;
using Xunit;

namespace Selvivik.Tests
{
    /// <summary>
    /// How a repository call hands a date to its procedure: a date the entities' TypeHelper does
    /// not take for one (an unset date, a year before 1900) goes as NULL.
    /// </summary>
    public class DBParameterTests
    {
        [Fact]
        public void SetParameter_SendsUnsetAndOldDatesAsNull_AndNamesAMissingParameter()
        {
            var command = new SqlCommand("INSERT_TESTPLAN_RUN");
            command.Parameters.Add(new SqlParameter("V_RUN_DATE", null));

            DB.SetParameter(command, "V_RUN_DATE", new DateTime(2024, 5, 17));
            Assert.Equal(new DateTime(2024, 5, 17), command.Parameters["V_RUN_DATE"].Value);

            DB.SetParameter(command, "V_RUN_DATE", DateTime.MinValue);
            Assert.Equal(SqlDateTime.Null, command.Parameters["V_RUN_DATE"].Value);
            DB.SetParameter(command, "V_RUN_DATE", new DateTime(1899, 12, 31));
            Assert.Equal(SqlDateTime.Null, command.Parameters["V_RUN_DATE"].Value);

            var missing = Assert.Throws<Exception>(() => DB.SetParameter(command, "V_END_DATE", DateTime.Now));
            Assert.Equal("Parameter V_END_DATE not found for stored procedure INSERT_TESTPLAN_RUN.", missing.Message);
        }
    }
}
