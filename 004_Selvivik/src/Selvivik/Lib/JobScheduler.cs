/*
 * Schedules test plan runs as Quartz jobs stored in the database of the repository selected in
 * TreeModelData, and creates, updates, deletes, lists and exports those jobs. Methods that touch
 * the store call GetScheduler, which builds a new factory from ConfigureSchedulerProperties, so
 * each call uses the current repository's type, connection string and provider. When no scheduler
 * can be built, those methods return quietly, with an empty result or with false. A job's key is
 * the schedule's job name plus a group that GetGroupName derives from the plan's task name, and
 * its trigger is named "T_" plus the job name in the same group. An expression ending in " ? * ?
 * *" runs once on the start date, with its first three fields read as seconds, minutes and hours;
 * any other expression becomes a cron trigger bounded by start and end times.
 */
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Quartz;
using Quartz.Impl;
using Quartz.Impl.Matchers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Serialization;

namespace Selvivik.Lib
{
    public class JobScheduler
    {
        /// <summary>
        /// The single shared object, created on the first read of Instance and reused after that.
        /// </summary>
        private static JobScheduler instance;
        /// <summary>
        /// Overwritten with a newly obtained scheduler on every read of SchedulerInstance; the
        /// other methods here work with their own local scheduler instead.
        /// </summary>
        private IScheduler _SchedulerInstance;
        public static JobScheduler Instance
        {
            get
            {
                if (instance == null)
                {
                    if (instance == null)
                    {
                        instance = new JobScheduler();
                    }
                }
                return instance;
            }
        }

        public IScheduler SchedulerInstance
        {
            get
            {
                // Each read calls GetScheduler again, so the result follows the currently selected
                // repository and is null when the scheduler cannot be built.
                return _SchedulerInstance = GetScheduler();
            }
        }

        /// <summary>
        /// Schedule the testplan with cron expression
        /// </summary>
        /// <param name="testPlan"></param>
        /// <param name="sch_model"></param>
        public void ScheduleJob(TestPlan testPlan, ScheduleModel sch_model)
        {
            try
            {
                // A null scheduler means building it failed and was already logged, so the method
                // returns without adding a job and without raising an error.
                var sched = GetScheduler();
                if (sched == null)
                {
                    return;
                }
                AddJob(sched, testPlan, sch_model, sch_model.Is_Benchmark);
            }
            catch (Exception ex)
            {
                // The failure is logged at Info level with the job name and then rethrown, so
                // errors such as an existing job key or an invalid cron expression reach the
                // caller.
                Logger4Net.Write(LogLevel.Info, string.Format(" Error occured while scheduling the job : {0} exception {1}", sch_model.JobName,ex.Message));
                throw ex;
            }
        }   
        
        /// <summary>
        /// Get the scheduler
        /// </summary>
        /// <returns></returns>
        private IScheduler GetScheduler()
        {
            IScheduler sched = null;
            try
            {
                // The settings are rebuilt on every call from the selected repository, so
                // switching repositories changes which database the next scheduler uses.
                NameValueCollection properties = ConfigureSchedulerProperties();
                ISchedulerFactory sf = new StdSchedulerFactory(properties);

                // Blocks on Quartz's asynchronous factory call because every method of this class
                // is synchronous.
                sched = sf.GetScheduler().GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                // Any failure, such as an unreachable database or an invalid setting, is logged
                // and turned into null; the methods below check for null before using the
                // scheduler.
                Logger4Net.WriteException(ex);
                sched = null;
            }
            return sched;
        }

        /// <summary>
        /// Configures the Quartz scheduler properties
        /// </summary>
        /// <returns></returns>
        public NameValueCollection ConfigureSchedulerProperties()
        {
            // The database-specific keys come from the switch, and the keys after it are the same
            // for every repository type.
            var p = new NameValueCollection();

            var select_repository = TreeModelData.Instance.SelectedRepository;
            try
            {
                // Only the delegate and useProperties differ per database; every type names the
                // myDS data source configured below. An unlisted type, or a failure reading the
                // repository, leaves these three keys unset.
                switch (TreeModelData.Instance.SelectedRepository.DBType)
                {
                    case SupportedDBType.Firebird:
                        p["quartz.jobStore.useProperties"] = "true";
                        p["quartz.jobStore.dataSource"] = "myDS";
                        p["quartz.jobStore.driverDelegateType"] = "Quartz.Impl.AdoJobStore.StdAdoDelegate";
                        break;
                    case SupportedDBType.FirebirdLocal:
                        p["quartz.jobStore.useProperties"] = "true";
                        p["quartz.jobStore.dataSource"] = "myDS";
                        p["quartz.jobStore.driverDelegateType"] = "Quartz.Impl.AdoJobStore.StdAdoDelegate";
                        break;
                    case SupportedDBType.SqlServer:
                        p["quartz.jobStore.useProperties"] = "true";
                        p["quartz.jobStore.dataSource"] = "myDS";
                        p["quartz.jobStore.driverDelegateType"] = "Quartz.Impl.AdoJobStore.StdAdoDelegate";
                        break;
                    case SupportedDBType.PostgreSql:
                        p["quartz.jobStore.dataSource"] = "myDS";
                        p["quartz.jobStore.driverDelegateType"] = "Quartz.Impl.AdoJobStore.PostgreSQLDelegate";
                        p["quartz.jobStore.useProperties"] = "false";
                        break;
                    case SupportedDBType.Oracle:
                        p["quartz.jobStore.useProperties"] = "true";
                        p["quartz.jobStore.dataSource"] = "myDS";
                        p["quartz.jobStore.driverDelegateType"] = "Quartz.Impl.AdoJobStore.StdAdoDelegate";
                        break;
                }
            }
            catch (Exception ex)
            {

            }

            // Quartz's ADO job store reads and writes tables whose names start with this prefix in
            // the repository database, so those tables must exist there.
            p["quartz.jobStore.tablePrefix"] = "QRTZ_";
            // Quartz 3 stores a JobDataMap through a serializer that must be named.
            p["quartz.serializer.type"] = "binary";

            // The scheduler name is fixed and is stored with every job row, so only jobs saved
            // under this name are visible through this class.
            p["quartz.scheduler.instanceName"] = "SelvivikScheduler";
            p["quartz.scheduler.instanceId"] = "Instance1";

            // Five worker threads run due jobs, so at most five test plans execute at the same
            // time within this scheduler.
            p["quartz.threadPool.type"] = "Quartz.Simpl.SimpleThreadPool, Quartz";
            // JobStoreTX commits its own database transactions, and the row-update lock handler
            // set below serializes access through the store's locks table.
            p["quartz.jobStore.type"] = "Quartz.Impl.AdoJobStore.JobStoreTX, Quartz";

            p["quartz.threadPool.threadCount"] = "5";
            p["quartz.threadPool.threadPriority"] = "Normal";
            p["quartz.jobStore.lockHandler.type"] = "Quartz.Impl.AdoJobStore.UpdateLockRowSemaphore, Quartz";

            // Both values come from the same selected repository as the delegate above, so the
            // data source, the delegate and the provider describe one database.
            p["quartz.dataSource.myDS.connectionString"] = GetConnectionString();
            p["quartz.dataSource.myDS.provider"] = GetDataProvider();



            return p;
        }

        /// <summary>
        /// Add the job with its trigger to the scheduler
        /// </summary>
        /// <param name="sched"></param>
        /// <param name="testPlan"></param>
        private void AddJob(IScheduler sched, TestPlan testPlan, ScheduleModel Sch_model, bool is_benchmark = false)
        {
            try
            {
                // The expression is split on spaces with empty entries removed, so repeated spaces
                // do not shift the field positions read further down.
                string CronExpression = Sch_model.Expression;
                string[] time = CronExpression.Split(new String[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                string groupName = GetGroupName(testPlan);
                string jobName = Sch_model.JobName;

                // Durable, so the stored job remains in the store even after its trigger has no
                // more firings.
                IJobDetail job = JobBuilder.Create<TestPlanJob>()
                    .WithIdentity(jobName, groupName)
                       .StoreDurably()
                    .Build();

                // Every job data value is a string, because most repository types set
                // useProperties to true, and that setting only allows string values.
                job.JobDataMap["RepositoryName"] = TreeModelData.Instance.SelectedRepository.Name;
                job.JobDataMap["ScheduledUser"] = TreeModelData.Instance.LoginCredentials.LoginUserName;
                job.JobDataMap["ScheduledUserId"] = TreeModelData.Instance.LoginCredentials.UserId.ToString();

                job.JobDataMap["TestPlanName"] = testPlan.Name;
                job.JobDataMap["TestPlanId"] = testPlan.Id.ToString();

                // IsBenchmark is written only when the flag is true, as the text "True"; a job
                // that is not a benchmark simply lacks the key.
                if (is_benchmark)
                {
                    job.JobDataMap["IsBenchmark"] = is_benchmark.ToString();
                }

                ITrigger trigger = null;
                
                // Marked Local so that the cast to DateTimeOffset applies the machine's offset and
                // keeps the parsed wall-clock time.
                DateTimeOffset start_time = (DateTimeOffset)DateTime.SpecifyKind(
                    TreeModelData.Instance.ParseRequestDate(Sch_model.StartDate),
                    DateTimeKind.Local);
                DateTimeOffset end_time;
                if (Sch_model.IsEndDateSelected)
                {
                    // Only calendar dates are compared: each value is parsed, reduced to a short
                    // date string and parsed again, which drops its time of day.
                    int enddate_compare = DateTime.Compare(
                    TreeModelData.Instance.ParseRequestDate(TreeModelData.Instance.ParseRequestDate(Sch_model.EndDate).ToShortDateString()),
                    TreeModelData.Instance.ParseRequestDate(TreeModelData.Instance.ParseRequestDate(Sch_model.StartDate).ToShortDateString()));

                    // An end date before or on the start date becomes the start day at 23:59:59,
                    // so the schedule covers at least the rest of the start day; for example, a
                    // start at 14:00 on day D and an end two days earlier give an end of D at
                    // 23:59:59.
                    if (enddate_compare < 0)
                    {
                        // EndDate is written back into the model, so the caller sees the adjusted
                        // end date after scheduling.
                        Sch_model.EndDate = TreeModelData.Instance.ParseRequestDate(TreeModelData.Instance.ParseRequestDate(Sch_model.StartDate).ToShortDateString()).AddHours(23).AddMinutes(59).AddSeconds(59).ToString();
                        end_time = (DateTimeOffset)DateTime.SpecifyKind(
                             TreeModelData.Instance.ParseRequestDate(Sch_model.EndDate),
                             DateTimeKind.Local);

                    }
                    else if (enddate_compare == 0)
                    {
                        Sch_model.EndDate = TreeModelData.Instance.ParseRequestDate(TreeModelData.Instance.ParseRequestDate(Sch_model.StartDate).ToShortDateString()).AddHours(23).AddMinutes(59).AddSeconds(59).ToString();
                        end_time = (DateTimeOffset)DateTime.SpecifyKind(
                             TreeModelData.Instance.ParseRequestDate(Sch_model.EndDate),
                             DateTimeKind.Local);

                    }
                    else
                    {
                        // A later end date keeps its day but moves to 23:59:59, so runs on the
                        // last day are still included.
                        Sch_model.EndDate = TreeModelData.Instance.ParseRequestDate(TreeModelData.Instance.ParseRequestDate(Sch_model.EndDate).ToShortDateString()).AddHours(23).AddMinutes(59).AddSeconds(59).ToString();
                        end_time = (DateTimeOffset)DateTime.SpecifyKind(
                             TreeModelData.Instance.ParseRequestDate(Sch_model.EndDate),
                             DateTimeKind.Local);
                    }
                }
                else
                {
                    // Without an end date the schedule is open-ended. In UTC-5, for example, the
                    // UTC conversion clamps at MaxValue, and subtracting five hours leaves a local
                    // time whose UTC instant is exactly MaxValue.
                    DateTime toDate1 = DateTime.MaxValue;
                    DateTime out_max_date = toDate1.ToUniversalTime().Add(TimeZoneInfo.Local.BaseUtcOffset);
                    end_time = (DateTimeOffset)DateTime.SpecifyKind(out_max_date, DateTimeKind.Local);
                }


                // A one-time expression such as "0 30 14 ? * ? *" yields 0 seconds, 30 minutes and
                // 14 hours from fields 0, 1 and 2, so the job runs once at 14:30:00 on the start
                // date; the end time is not applied to this trigger.
                if (CronExpression.EndsWith(" ? * ? *"))
                {
                    DateTime oneTimeDate = new DateTime(
                     TreeModelData.Instance.ParseRequestDate(Sch_model.StartDate).Year,
                     TreeModelData.Instance.ParseRequestDate(Sch_model.StartDate).Month,
                     TreeModelData.Instance.ParseRequestDate(Sch_model.StartDate).Day,
                     Convert.ToInt32(time.ToList()[2].ToString()),
                     Convert.ToInt32(time.ToList()[1].ToString()), Convert.ToInt32(time.ToList()[0].ToString()));

                    // A repeat count of 0 makes the simple trigger fire exactly once at its start,
                    // and the conversion to DateTimeOffset treats the unspecified-kind DateTime as
                    // local time.
                    trigger = TriggerBuilder.Create()
                        .WithIdentity("T_" + jobName.ToString(), groupName)
                        .StartAt(oneTimeDate)
                        .WithSchedule(SimpleScheduleBuilder.Create()
                        .WithRepeatCount(0))
                        .Build();
                    // The job and its trigger are stored together; Quartz rejects a job key that
                    // already exists, which CheckJobName can test beforehand.
                    sched.ScheduleJob(job, trigger).GetAwaiter().GetResult();
                }
                else
                {
                    // Quartz cron expressions begin with a seconds field; an invalid expression
                    // makes WithCronSchedule throw, and the trigger fires only between start_time
                    // and end_time.
                    var icronTrigger = (ICronTrigger)
                            TriggerBuilder.Create()
                            .WithIdentity("T_" + jobName.ToString(), groupName)
                            .WithCronSchedule(CronExpression)
                            .StartAt(start_time)
                            .EndAt(end_time)
                            .Build();
                    sched.ScheduleJob(job, icronTrigger).GetAwaiter().GetResult();
                }            

                // Logged only after the store has accepted both the job and its trigger.
                Logger4Net.Write(LogLevel.Info, string.Format(" Job {0} scheduled ", Sch_model.JobName));
            }
            catch (Exception ex)
            {
                // Rethrown unchanged so that ScheduleJob can log it together with the job name.
                throw ex;
            }
        }


        /// <summary>
        /// Export the job configuration as serialized XML
        /// </summary>
        /// <param name="testPlan"></param>

        public string ExportJob(TestPlan testPlan,ScheduleModel Sch_model)
        {
            string res = string.Empty;
            try
            {
                // Builds the same job identity and job data as AddJob but stores nothing; the
                // result is XML that carries this data alongside the repository details.
                string groupName = GetGroupName(testPlan);
                string jobName = Sch_model.JobName;
                IJobDetail job = JobBuilder.Create<TestPlanJob>()
                    .WithIdentity(jobName, groupName)
                       .StoreDurably()
                    .Build();
                JobDataMap jobdata = new JobDataMap();

                job.JobDataMap["RepositoryName"] = TreeModelData.Instance.SelectedRepository.Name;
                job.JobDataMap["ScheduledUser"] = TreeModelData.Instance.LoginCredentials.LoginUserName;
                job.JobDataMap["ScheduledUserId"] = TreeModelData.Instance.LoginCredentials.UserId.ToString();

                job.JobDataMap["TestPlanName"] = testPlan.Name;
                job.JobDataMap["TestPlanId"] = testPlan.Id.ToString();

                if (Sch_model.Is_Benchmark == true)
                {
                    job.JobDataMap["IsBenchmark"] = Sch_model.Is_Benchmark.ToString();
                }

                JobDataMap data = job.JobDataMap;

                if (data == null)
                {
                    return string.Empty;
                }
                TestPlanJob.Configuration config = new TestPlanJob.Configuration();
                config.Data = new List<TestPlanJob.ConfigurationData>();

                // The casts read the name and group from the JobDetailImpl that JobBuilder
                // produces.
                config.GroupName = ((JobDetailImpl)job).Group;
                config.JobName = ((JobDetailImpl)job).Name;
                // The XML holds the repository connection string as TreeModelData builds it, plus
                // the database type as the integer value of its enum.
                config.ConnectionString = TreeModelData.Instance.GetRepositoryConnectionString(TreeModelData.Instance.SelectedRepository);
                config.DbType = (int)TreeModelData.Instance.SelectedRepository.DBType;
                // Each job data entry becomes one key and string value pair; every value set above
                // is already a string.
                foreach (string key in data.Keys)
                {
                    config.Data.Add(new TestPlanJob.ConfigurationData
                    {
                        Key = key,
                        Value = data[key].ToString()
                    });
                }
                
                res = Serialize(config);
            }
            catch (Exception ex)
            {
                // Any failure is logged, and the method returns an empty string instead of
                // throwing.
                Logger4Net.WriteException(ex);
            }
            return res;
        }       

        public string Serialize(object obj)
        {
            string res = string.Empty;
            try
            {
                // XmlSerializer works from the runtime type, so that type's public fields and
                // properties decide the XML; a null obj ends in a NullReferenceException.
                XmlSerializer ser = new XmlSerializer(obj.GetType());

                MemoryStream str = new MemoryStream();
                
                ser.Serialize(str, obj);
                str.Position = 0;
                // The bytes are decoded as UTF-8, the encoding XmlSerializer uses when it writes
                // to a stream.
                res = Encoding.UTF8.GetString(str.ToArray());
                str.Close();
            }
            catch (Exception ex)
            {
                // XmlSerializer usually wraps the real cause in an outer exception, so the inner
                // message is preferred; the original exception stays attached as the inner
                // exception of the new one.
                if (ex.InnerException != null)
                {
                    throw new Exception("Unable to serialize " + obj.GetType().FullName + ":  " + ex.InnerException.Message, ex);
                }
                throw new Exception("Unable to serialize " + obj.GetType().FullName + ":  " + ex.Message, ex);
            }
            return res;
        }

        /// <summary>
        /// Delete the job
        /// </summary>
        /// <param name="Edit_App"></param>
        public void DeleteJob(CustomAppointment Edit_App)
        {
            // Quartz also removes the job's triggers; a key that does not exist causes no error,
            // because the returned flag is not checked.
            var sched = GetScheduler();
            if(sched == null)
            {
                return;
            }	    
                JobKey jobKey = new JobKey(Edit_App.JobName, Edit_App.JobGroup);
                sched.DeleteJob(jobKey).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Update the cron expression in job(only possible when there is an existing trigger) 
        /// </summary>
        /// <param name="Edit_App"></param>
        /// <param name="Sch_model"></param>
        public void UpdateJob(CustomAppointment Edit_App, ScheduleModel Sch_model)
        {
            var sched = GetScheduler();
            if (sched == null)
            {
                return;
            }

            JobKey jobKey = new JobKey(Edit_App.JobName, Edit_App.JobGroup);
            // Every trigger of the job is replaced in turn, and a job with no triggers is left
            // unchanged.
            var triggers = sched.GetTriggersOfJob(jobKey).GetAwaiter().GetResult();

            ITrigger trigger = null;

            //update the new expression in all triggers of the job.
            string CronExpression = Sch_model.Expression;
            string[] time = CronExpression.Split(new String[] { " " }, StringSplitOptions.RemoveEmptyEntries);

            // start_time supplies only the day for a one-time trigger; the cron branch keeps the
            // existing trigger's own start and end times.
            DateTimeOffset start_time = (DateTimeOffset)DateTime.SpecifyKind(
                TreeModelData.Instance.ParseRequestDate(Sch_model.StartDate),
                DateTimeKind.Local);
            DateTimeOffset end_time;
            if (Sch_model.IsEndDateSelected)
            {
                end_time = (DateTimeOffset)DateTime.SpecifyKind(
                     TreeModelData.Instance.ParseRequestDate(Sch_model.EndDate),
                     DateTimeKind.Local);
            }
            else
            {
                // Clamped through UTC as in AddJob: a local DateTime.MaxValue cast throws in zones behind UTC.
                end_time = (DateTimeOffset)DateTime.SpecifyKind(DateTime.MaxValue.ToUniversalTime().Add(TimeZoneInfo.Local.BaseUtcOffset), DateTimeKind.Local);
            }


            foreach (var Gettrigger in triggers)
            {
                if (CronExpression.EndsWith(" ? * ? *"))
                {
                    var dt = start_time.DateTime;
                    // The day comes from the start date and the time from the expression fields,
                    // as in AddJob; for example, "15 0 9 ? * ? *" gives 09:00:15.
                    DateTime oneTimeDate = new DateTime(dt.Year, start_time.DateTime.Month, start_time.DateTime.Day, Convert.ToInt32(time.ToList()[2].ToString()), Convert.ToInt32(time.ToList()[1].ToString()), Convert.ToInt32(time.ToList()[0].ToString()));

                    // The replacement simple trigger fires once, and RescheduleJob puts it in the
                    // old trigger's place for the same job.
                    trigger = TriggerBuilder.Create()               
                                .StartAt(oneTimeDate)
                                .WithSchedule(SimpleScheduleBuilder.Create()
                                .WithRepeatCount(0))
                                .Build();
                }
                else
                {
                    // The cast requires the existing trigger to be a cron trigger, so a job that
                    // currently has a one-time trigger makes it throw; setting
                    // CronExpressionString parses the text and throws on an invalid expression.
                    var st = (ICronTrigger)Gettrigger;
                    st.CronExpressionString = CronExpression;
                    trigger = Gettrigger;
                }
                // RescheduleJob stores the new or changed trigger and computes its next firing
                // from the updated schedule.
                sched.RescheduleJob(Gettrigger.Key, trigger).GetAwaiter().GetResult();
            }

        }


        /// <summary>
        /// Get the group name by  testplan
        /// </summary>
        /// <param name="testPlan"></param>
        /// <returns></returns>
        public string GetGroupName(TestPlan testPlan)
        {

            // The group is part of every job key, so changing a returned name makes existing jobs
            // unreachable under their old key. Recognised task names map to their TPType group
            // (BIUpgrade to Upgrade, as GetTaskName maps back); any other value, null included,
            // falls back to Dashboard.
            if (testPlan.TaskName == TPType.Dashboard.ToString())
            {
                return TPType.Dashboard.ToString();
            }
            if (testPlan.TaskName == "BIUpgrade")
            {
                return TPType.Upgrade.ToString();
            }
            if (testPlan.TaskName == "BIStressTesting")
            {
                return TPType.Stress.ToString();
            }
            if (testPlan.TaskName == "BIReport")
            {
                return TPType.Report.ToString();
            }
            if (testPlan.TaskName == "BICrossEnvironment")
            {
                return TPType.Catalog.ToString();
            }
            if (testPlan.TaskName == "BIPhysicalQuery")
            {
                return TPType.PhysicalQuery.ToString();
            }
            if (testPlan.TaskName == TPType.SubjectArea.ToString())
            {
                return TPType.SubjectArea.ToString();
            }

            if (testPlan.TaskName == TPType.Performance.ToString())
            {
                return TPType.Performance.ToString();
            }
            if (testPlan.TaskName == TPType.Security.ToString())
            {
                return TPType.Security.ToString();
            }
            if (testPlan.TaskName == TPType.DataCompare.ToString())
            {
                return TPType.DataCompare.ToString();
            }
            if (testPlan.TaskName == TPType.Functional.ToString())
            {
                return TPType.Functional.ToString();
            }
            if (testPlan.TaskName == TPType.PowerBIReport.ToString())
            {
                return TPType.PowerBIReport.ToString();
            }
            if (testPlan.TaskName == TPType.PowerBIStress.ToString())
            {
                return TPType.PowerBIStress.ToString();
            }

            return TPType.Dashboard.ToString();
        }

        /// <summary>
        /// Get testplan task name from groupname
        /// </summary>
        /// <param name="taskname"></param>
        /// <returns></returns>
        public string GetTaskName(string taskname)
        {
            // Takes a group name and returns the task name that GetGroupName maps to that group,
            // so each group round-trips; for example, Stress gives "BIStressTesting" and back, and
            // an unknown value gives "Dashboard".
            if (taskname == TPType.Dashboard.ToString())
            {
                return "Dashboard";
            }
            if (taskname == TPType.Upgrade.ToString())
            {
                return "BIUpgrade";
            }
            if (taskname == TPType.Stress.ToString())
            {
                return "BIStressTesting";
            }
            if (taskname == TPType.Report.ToString())
            {
                return  "BIReport";
            }
            if (taskname == TPType.Catalog.ToString())
            {
                return "BICrossEnvironment";
            }
            if (taskname == TPType.PhysicalQuery.ToString())
            {
                return "BIPhysicalQuery";
            }
            if (taskname == TPType.SubjectArea.ToString())
            {

                return "SubjectArea";
            }

            if (taskname == TPType.Performance.ToString())
            {
                return "Performance";
            }
            if (taskname == TPType.Security.ToString())
            {
                return "Security";
            }
            if (taskname == TPType.DataCompare.ToString())
            {
                return "DataCompare";
            }
            if (taskname == TPType.Functional.ToString())
            {
                return "Functional";
            }
            if (taskname == TPType.PowerBIReport.ToString())
            {
                return "PowerBIReport";
            }
            if (taskname == TPType.PowerBIStress.ToString())
            {
                return "PowerBIStress";
            }
            return "Dashboard";
        }



        /// <summary>
        /// Get the testPlan name from jobname and jobgroup
        /// </summary>
        /// <param name="jobName"></param>
        /// <param name="jobGroup"></param>
        /// <returns></returns>
        public string GetTestPlanName(string jobName, string jobGroup)
        {
            string val = string.Empty;
            try
            {
                var sched = GetScheduler();
               
                if (sched == null)
                {
                    val = string.Empty;
                }
                else
                    {
                        // A missing job makes GetJobDetail return null, and a missing TestPlanName
                        // key makes GetString return null; either one then throws, is caught, and
                        // leaves an empty string as the result.
                        JobKey jobKey = new JobKey(jobName, jobGroup);
                        JobDataMap jdata = sched.GetJobDetail(jobKey).GetAwaiter().GetResult().JobDataMap;
                        val = jdata.GetString("TestPlanName").ToString();
                    }


            }
            catch
            {
                val = string.Empty;
            }
            return val;
        }

        /// <summary>
        /// The jobs the store holds, one appointment each for the scheduler view: the plan's name
        /// (TestPlanName of the job data) as subject, the job's key, its trigger's next run as start
        /// and the trigger's end (the next run when it has none). No scheduler gives an empty list.
        /// </summary>
        public ObservableCollection<CustomAppointment> GetAppointments()
        {
            var appointments = new ObservableCollection<CustomAppointment>();
            var sched = GetScheduler();
            if (sched == null)
            {
                return appointments;
            }
            // Sorted by group and then by name, so the list comes back in the same order on every
            // call.
            foreach (JobKey jobKey in sched.GetJobKeys(GroupMatcher<JobKey>.AnyGroup()).GetAwaiter().GetResult().OrderBy(k => k.Group).ThenBy(k => k.Name))
            {
                IJobDetail job = sched.GetJobDetail(jobKey).GetAwaiter().GetResult();
                // Only the first trigger is shown; a job without triggers appears at
                // DateTime.MinValue with an end equal to its start.
                ITrigger trigger = sched.GetTriggersOfJob(jobKey).GetAwaiter().GetResult().FirstOrDefault();
                // GetNextFireTimeUtc is null once the trigger has no further firings, which also
                // places the job at DateTime.MinValue.
                DateTimeOffset? next = trigger == null ? null : trigger.GetNextFireTimeUtc();
                DateTime start = next.HasValue ? next.Value.LocalDateTime : DateTime.MinValue;
                appointments.Add(new CustomAppointment
                {
                    Subject = job.JobDataMap.GetString("TestPlanName"),
                    JobName = jobKey.Name,
                    JobGroup = jobKey.Group,
                    Start = start,
                    End = trigger != null && trigger.EndTimeUtc.HasValue ? trigger.EndTimeUtc.Value.LocalDateTime : start
                });
            }
            return appointments;
        }

        /// <summary>
        /// The expression the job of the appointment runs by, in the form AddJob and UpdateJob
        /// read: its cron trigger's expression, or "s m h ? * ? *" of a one-time trigger's time.
        /// Empty when the job has no trigger or no scheduler can be built.
        /// </summary>
        public string GetExpression(CustomAppointment app)
        {
            var sched = GetScheduler();
            ITrigger trigger = sched == null ? null : sched.GetTriggersOfJob(new JobKey(app.JobName, app.JobGroup)).GetAwaiter().GetResult().FirstOrDefault();
            if (trigger is ICronTrigger)
            {
                return ((ICronTrigger)trigger).CronExpressionString;
            }
            if (trigger == null)
            {
                return string.Empty;
            }
            // Only the time of day survives, converted to local time; a start at 14:30:05 gives "5
            // 30 14 ? * ? *", the field order that AddJob reads back.
            DateTime at = trigger.StartTimeUtc.LocalDateTime;
            return string.Format("{0} {1} {2} ? * ? *", at.Second, at.Minute, at.Hour);
        }

        /// <summary>
        /// Get the connection string
        /// </summary>
        /// <returns></returns>
        private string GetConnectionString()
        {
            var ds = Selvivik.Data.TreeModelData.Instance.SelectedRepository;
           
            // All four Oracle templates are read from configuration up front, whatever the
            // repository's database type is.
            string OracleConnectionSIDString_Devart = ConfigSharedData.Instance.ConfigSettings["OracleConnectionString_SID"].ToString();
            string OracleConnectionServiceString_Devart = ConfigSharedData.Instance.ConfigSettings["OracleConnectionString_Service"].ToString();         
            string OracleConnectionSIDString_OCI = ConfigSharedData.Instance.ConfigSettings["Oracle_OCI_ConnectionString_SID"].ToString();
            string OracleConnectionServiceString_OCI = ConfigSharedData.Instance.ConfigSettings["Oracle_OCI_ConnectionString_Service"].ToString();
            string OracleConnectionString = string.Empty;

            // The Oracle string is chosen first, by the SID or service selection and then by the
            // driver. Its templates take the user, password, host, SID or service name and port in
            // positions 0 to 4, and the autonomous template takes the user, password and SID or
            // service name.
            if (ds.SID_IsSelected)
            {
                //Oracle SID based connection
                if (ds.OracleDriverType == OracleDriverType.Oracle_Call_Interface)
                {
                    OracleConnectionString = String.Format(OracleConnectionSIDString_OCI, ds.UserName, ds.Password, ds.Host, ds.SID, ds.Port);
                }
                else if (ds.OracleDriverType == OracleDriverType.Autonomous)
                {
                    string OracleConnectionAutonomousString_Service = ConfigSharedData.Instance.ConfigSettings["Oracle_Autonomous_ConnectionString_Service"].ToString();
                    OracleConnectionString = string.Format(OracleConnectionAutonomousString_Service, ds.UserName, ds.Password, ds.SID);
                }
                else
                {
                    OracleConnectionString = String.Format(OracleConnectionSIDString_Devart, ds.UserName, ds.Password, ds.Host, ds.SID, ds.Port);
                }
            }
            else if (ds.Service_IsSelected)
            {
                //Oracle service based connection
                if (ds.OracleDriverType == OracleDriverType.Oracle_Call_Interface)
                {
                    OracleConnectionString = String.Format(OracleConnectionServiceString_OCI, ds.UserName, ds.Password, ds.Host, ds.Service_Name, ds.Port);
                }
                else if (ds.OracleDriverType == OracleDriverType.Autonomous)
                {
                    string OracleConnectionAutonomousString_Service = ConfigSharedData.Instance.ConfigSettings["Oracle_Autonomous_ConnectionString_Service"].ToString();
                    OracleConnectionString = string.Format(OracleConnectionAutonomousString_Service, ds.UserName, ds.Password, ds.Service_Name);
                }             
                else
                {
                    OracleConnectionString = String.Format(OracleConnectionServiceString_Devart, ds.UserName, ds.Password, ds.Host, ds.Service_Name, ds.Port);
                }
            }
            else
            {
                //default
                OracleConnectionString = String.Format(OracleConnectionSIDString_Devart, ds.UserName, ds.Password, ds.Host, ds.SID, ds.Port);
            }

            try
            {
                // Firebird, SQL Server and PostgreSQL replace the Oracle string; Oracle and any
                // unlisted type keep it, and a swallowed failure in this switch also leaves the
                // Oracle string.
                switch (TreeModelData.Instance.SelectedRepository.DBType)
                {
                    case SupportedDBType.Firebird:
                        OracleConnectionString = DBManager.GetFbConnectionString(ds);                        
                        break;
                    case SupportedDBType.FirebirdLocal:
                        OracleConnectionString = DBManager.GetFbConnectionString(ds);                        
                        break;
                    case SupportedDBType.SqlServer:
                        OracleConnectionString = DBManager.GetSqlConnectionString(ds);                                              
                        break;
                    case SupportedDBType.PostgreSql:
                        string Postgres = ConfigSharedData.Instance.ConfigSettings["Postgres_ConnectionString_Template"].ToString();
                        // The PostgreSQL template takes the host, port, database, user and
                        // password in positions 0 to 4; unless SSL is disabled, an SSL Mode
                        // setting from the enum's description and the additional parameters are
                        // appended.
                        OracleConnectionString= string.Format(Postgres, ds.Host, ds.Port, ds.Database, ds.UserName, ds.Password);
                        if (ds.SSLMode != DBSSLMode.Disable)
                        {
                            string sslmode = ds.SSLMode.GetEnumDescription();
                            OracleConnectionString += string.Format("SSL Mode={0};{1}", sslmode, ds.AdditionalParameters);
                        }                        
                        break;     
                }
            }
            catch (Exception ex)
            {
               
            }         



            return OracleConnectionString;
        }

        /// <summary>
        /// Get the Getdata providerName
        /// </summary>
        /// <returns></returns>
        private string GetDataProvider()
        {  
            // Names the provider of the myDS data source; Oracle and any unlisted type give
            // "Oracle-Devart", and both Firebird types share one provider.
            string type = "Oracle-Devart";

             switch (TreeModelData.Instance.SelectedRepository.DBType)
             {
                 case SupportedDBType.Oracle:
                    type = "Oracle-Devart";
                     break;
                 case SupportedDBType.SqlServer:
                    type = "SqlServer";
                     break;
                 case SupportedDBType.Firebird:
                    type = "Firebird";
                     break;
                 case SupportedDBType.FirebirdLocal:
                    type = "Firebird";
                     break;
                 case SupportedDBType.PostgreSql:
                     type = "Npgsql";
                     break;                
             }
                   
            return type;
        }

        /// <summary>
        /// Check job name
        /// </summary>
        /// <param name="jobName"></param>
        /// <param name="groupname"></param>
        /// <returns></returns>
        public bool CheckJobName(string jobName,string groupname)
        {
            var sched = GetScheduler();

            if (sched == null)
            {
                return false;
            }
            var jobKey = new JobKey(jobName, groupname);
            // True only when a job with exactly this name and group is stored; the method also
            // returns false when no scheduler can be built.
            return sched.CheckExists(jobKey).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Stop the scheduler
        /// </summary>
        public void StopScheduler()
        {
            try
            {
                var sched = GetScheduler();
                if (sched == null)
                {
                    return;
                }
                // The appointment source is replaced with an empty collection before shutdown, and
                // an exception from either step is logged and not rethrown.
                TreeModelData.Instance.AppointmentSource = new ObservableCollection<CustomAppointment>();
                sched.Shutdown().GetAwaiter().GetResult();

                
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
