/*
 * Creates a throwaway PostgreSQL database and runs the Quartz table script in it. It then points
 * the shared settings, the selected repository and the login at that database, schedules a plan
 * and reads the trigger back through the scheduler. The singletons are filled before ScheduleJob
 * is called. The finally block stops the scheduler and then drops the database, whether the test
 * passes or fails.
 */
using System;
using System.IO;
using System.Linq;
using Npgsql;
using Quartz;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Xunit;

namespace Selvivik.Tests
{
    /// <summary>
    /// JobScheduler keeps its jobs in the selected repository's database: on PostgreSQL, Quartz's
    /// ADO job store over the QRTZ_ tables of Scripts/PostgreSQL/02_QUARTZ.sql.
    /// </summary>
    public class JobSchedulerTests
    {
        [PostgresFact]
        public void ScheduleJob_StoresTheCronTriggerOfThePlan_InTheRepository()
        {
            // With pooling off, disposing a connection really closes it, so no pooled session is
            // left on the server.
            var server = new NpgsqlConnectionStringBuilder(RepositorySchemaTests.ServerSetting) { Pooling = false };
            // Twelve hex characters from a Guid keep the database name unique for each run.
            string name = "selvivik_quartz_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            Admin(server, "CREATE DATABASE " + name);
            try
            {
                var store = new NpgsqlConnectionStringBuilder(server.ConnectionString) { Database = name };
                using (var conn = new NpgsqlConnection(store.ConnectionString))
                using (var cmd = new NpgsqlCommand(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scripts", "PostgreSQL", "02_QUARTZ.sql")), conn))
                {
                    conn.Open();
                    cmd.ExecuteNonQuery();
                }
                var settings = new CustomProperty();
                // The template takes five values: host, port, database, user name and password.
                // The Oracle keys are added with empty values.
                settings.AddProperty("Postgres_ConnectionString_Template", "Host={0};Port={1};Database={2};Username={3};Password={4};Persist Security Info=true;", "", "", typeof(string), false, true, false);
                foreach (var key in new[] { "OracleConnectionString_SID", "OracleConnectionString_Service", "Oracle_OCI_ConnectionString_SID", "Oracle_OCI_ConnectionString_Service" })
                    settings.AddProperty(key, "", "", "", typeof(string), false, true, false);
                ConfigSharedData.Instance.Properties_Collection = settings;
                // Password may be null in the builder, so an empty string is used instead.
                TreeModelData.Instance.SelectedRepository = new Repository { DBType = SupportedDBType.PostgreSql, Name = "test", Host = server.Host, Port = server.Port, Database = name, UserName = server.Username, Password = server.Password ?? "" };
                TreeModelData.Instance.LoginCredentials = new LoginUserModel { LoginUserName = "tester", UserId = 1 };

                var plan = new TestPlan { Id = 42, Name = "Nightly plan", TaskName = TPType.Security.ToString() };
                var schedule = new ScheduleModel { JobName = "Nightly run", Expression = "0 30 2 ? * MON-FRI *", StartDate = DateTime.Now.AddDays(1).ToString() };
                // The trigger is read back under job "Nightly_run", with the space of the job name
                // replaced, in the "Security" group taken from TaskName. The trigger's name is
                // "T_" followed by that job name.
                JobScheduler.Instance.ScheduleJob(plan, schedule);

                var trigger = JobScheduler.Instance.SchedulerInstance.GetTriggersOfJob(new JobKey("Nightly_run", "Security")).GetAwaiter().GetResult().Single();
                Assert.Equal("T_Nightly_run", trigger.Key.Name);
                Assert.Equal("0 30 2 ? * MON-FRI *", ((ICronTrigger)trigger).CronExpressionString);
                // The cron expression fires at 02:30:00 on weekdays. The next fire time is
                // converted from UTC to local time, in which the expression is checked here.
                DateTime next = trigger.GetNextFireTimeUtc().Value.LocalDateTime;
                Assert.Equal(new TimeSpan(2, 30, 0), next.TimeOfDay);
                Assert.NotEqual(DayOfWeek.Saturday, next.DayOfWeek);
                Assert.NotEqual(DayOfWeek.Sunday, next.DayOfWeek);
                // The plan's name is looked up again by the job's name and group.
                Assert.Equal("Nightly plan", JobScheduler.Instance.GetTestPlanName("Nightly_run", "Security"));
            }
            finally
            {
                JobScheduler.Instance.StopScheduler();
                // WITH (FORCE) ends the sessions still open on the database, such as the job
                // store's, so that the drop can go ahead.
                Admin(server, "DROP DATABASE IF EXISTS " + name + " WITH (FORCE)");
            }
        }

        /// <summary>
        /// Runs a single statement on a new connection to the server's configured database. CREATE
        /// DATABASE and DROP DATABASE cannot run inside a transaction block.
        /// </summary>
        private static void Admin(NpgsqlConnectionStringBuilder server, string sql)
        {
            using (var conn = new NpgsqlConnection(server.ConnectionString))
            using (var cmd = new NpgsqlCommand(sql, conn))
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }
    }
}
