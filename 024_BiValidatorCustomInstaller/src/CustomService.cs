/*
 * Installs and starts the repository's PostgreSQL and PgBouncer Windows services and the BI
 * validator's Tomcat server, either as a Windows service or directly from an interactive session.
 * Main builds the service and either calls OnStart itself or hands it to the Service Control
 * Manager. OnStart reads the INSTALLPOSTGRES and BISERVER app settings and runs the matching steps
 * in order: PostgreSQL, then PgBouncer, then Tomcat. Each step either adopts an existing service,
 * in some branches rewriting its config from templates, or runs an install batch file and then
 * polls the new service until it runs. Most failures are caught and logged, so later steps still
 * run.
 */
using System;
using System.Configuration;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.ServiceProcess;
using System.Text;
using System.Windows.Forms;
using NodaTime;
using Npgsql;
using System.IO;
using System.Diagnostics;
using ICSharpCode.SharpZipLib.Zip;
using System.Reflection;
using System.Security.AccessControl;
using Microsoft.Win32;

namespace BiValidatorCustomInstaller
{
    /// <summary>
    /// Windows service whose only real work happens in OnStart; OnStop is empty, so stopping it
    /// undoes none of the installs.
    /// </summary>
    class CustomService : ServiceBase
    {
        /// <summary>
        /// Designer container, created in InitializeComponent and released in Dispose.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Builds the service and sets its ServiceName through the designer code.
        /// </summary>
        public CustomService()
        {
            // A failure here is logged and also shown in a message box, and construction still
            // completes, so Main goes on with a service whose name may not be set.
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                CustomService.ErrorLogReporting.WriteToLog(CustomLogLevel.Error, ex.Message);
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
           
        }

        /// <summary>
        /// Folder holding the running assembly. Log files, postgresql_template.conf and the Tomcat
        /// tree under Server are all looked up relative to it.
        /// </summary>
        public static string TargetLocation
        {
            get
            {
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
        }
        /// <summary>
        /// Sibling folder named Repository next to the install folder. For example, an assembly in
        /// C:\App\bin gives C:\App\Repository, which holds the pgsql and pgbouncer subfolders.
        /// </summary>
        public static string RepositoryLocation
        {
            get
            {
                return Path.GetFullPath(Path.Combine(TargetLocation, "..", "Repository"));
            }
        }
        /// <summary>
        /// Reads the ERRORMESSAGETEMPLATE app setting, or null when it is absent.
        /// </summary>
        private static string ErrorMessageTemplate
        {
            get
            {
                return ConfigurationSettings.AppSettings["ERRORMESSAGETEMPLATE"];
            }
        }

        /// <summary>
        /// Entry point for all install work. args is never read, so Start can pass null.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            var methodName = MethodBase.GetCurrentMethod().Name;
            // The Info level is kept in a local so each progress line below uses the same level.
            CustomLogLevel l = CustomService.CustomLogLevel.Info;
            CustomService.ErrorLogReporting.WriteToLog(l, methodName + " Entry:");
            try
            {
                CustomService.ErrorLogReporting.WriteToLog(l, " TargetLocation:" + TargetLocation);
                CustomService.ErrorLogReporting.WriteToLog(l, " RepositoryLocation:" + RepositoryLocation);
                // Setting values are logged before use, which shows in the Info log which branches
                // were taken.
                var _installPG = ConfigurationSettings.AppSettings["INSTALLPOSTGRES"];
                CustomService.ErrorLogReporting.WriteToLog(l, " INSTALLPOSTGRES:" + _installPG);

                // The comparison is exact and case-sensitive, so a value such as "True" or "yes"
                // skips the database steps.
                if (_installPG == "true")
                {
                    // PostgreSQL is handled before PgBouncer, so the database service has had its
                    // chance to start before PgBouncer is installed or restarted.
                    InstallPostgreSqlService();
                    InstallPGBouncerService();
                }

                var _installBIServer = ConfigurationSettings.AppSettings["BISERVER"];
                CustomService.ErrorLogReporting.WriteToLog(l, " BISERVER:" + _installBIServer);

                if (_installBIServer == "true")
                {
                    // Runs only when BISERVER is exactly "true", independent of the PostgreSQL
                    // steps.
                    StartBIValidatorServer();
                }


            }
            catch (Exception ex)
            {
                // Only the stack trace is logged, not the message. Each called step also catches
                // its own errors, so this mostly sees failures in the logging and settings reads.
                CustomService.ErrorLogReporting.WriteToLog(CustomLogLevel.Error, ex.StackTrace);
            }
            CustomService.ErrorLogReporting.WriteToLog(l, methodName + " Exit:");
        }



        /// <summary>
        /// Registers the bundled Tomcat as a Windows service by running its service.bat install
        /// from Tomcat's bin folder. If that folder is missing, nothing runs and only the path is
        /// logged.
        /// </summary>
        private void StartBIValidatorServer()
        {
            var methodName = MethodBase.GetCurrentMethod().Name;
            CustomLogLevel l = CustomService.CustomLogLevel.Info;
            CustomService.ErrorLogReporting.WriteToLog(l, methodName + " Entry:");
            try
            {
                // Example: with TargetLocation C:\App\bin this is
                // C:\App\bin\Server\apache-tomcat\bin.
                var servicePath = Path.Combine(TargetLocation, "Server", "apache-tomcat", "bin");
                CustomService.ErrorLogReporting.WriteToLog(l, " servicePath:" + servicePath);

                // The working directory must be this bin folder, because service.bat is named
                // without a path. The batch file's own output is appended by cmd to
                // BIValidatorServerInstallation.log in that folder.
                if (Directory.Exists(servicePath))
                    ExecuteCommand("cmd", "/c service.bat install >> BIValidatorServerInstallation.log", servicePath, true);
            }
            catch (Exception ex)
            {
                CustomService.ErrorLogReporting.WriteToLog(CustomLogLevel.Error, ex.StackTrace);
            }
            CustomService.ErrorLogReporting.WriteToLog(l, methodName + " Exit:");
        }

        /// <summary>
        /// Makes sure a PostgreSQL service runs. It adopts a service named
        /// SelvivikETLValidatorDatabase_10.3 or SelvivikRepositoryDatabase when one exists;
        /// otherwise it installs SelvivikRepositoryDatabase from Repository\pgsql, writes its
        /// postgresql.conf from the template and then starts it.
        /// </summary>
        private static void InstallPostgreSqlService()
        {
            var methodName = MethodBase.GetCurrentMethod().Name;
            CustomLogLevel l = CustomService.CustomLogLevel.Info;
            CustomService.ErrorLogReporting.WriteToLog(l, methodName + " Entry:");
            try
            {
                // When both service names exist, the SelvivikETLValidatorDatabase_10.3 branch wins.
                // Only that branch calls CreateRepositoryDatabase.
                var services = ServiceController.GetServices().Where(x => x.ServiceName == "SelvivikETLValidatorDatabase_10.3" || x.ServiceName == "SelvivikRepositoryDatabase").ToList();
                // A count above zero means at least one of the two names is registered, and the
                // branches below decide which one to use.
                if (services.Count > 0)
                {
                    if (services.Where(s => s.ServiceName == "SelvivikETLValidatorDatabase_10.3").Count() > 0)
                    {
                        CustomService.ErrorLogReporting.WriteToLog(l, " SelvivikETLValidatorDatabase_10.3 service exists.");
                        ServiceController SelvivikETLValidatorDatabase_10 = new ServiceController("SelvivikETLValidatorDatabase_10.3");

                        // Any postgres.exe still running is killed first, whichever server it
                        // belongs to. The service is then started through the polling helper.
                        if (SelvivikETLValidatorDatabase_10.Status != ServiceControllerStatus.Running)
                        {
                            KillAllRunningProcesss("postgres.exe");
                            StartWinService(SelvivikETLValidatorDatabase_10);
                            CustomService.ErrorLogReporting.WriteToLog(l, " SelvivikRepositoryDatabase service status :" + SelvivikETLValidatorDatabase_10.Status.ToString());
                        }

                        // Runs even when the service was already running, so the repository
                        // database is checked on every start through this branch.
                        CreateRepositoryDatabase();
                    }
                    else if (services.Where(s => s.ServiceName == "SelvivikRepositoryDatabase").Count() > 0)
                    {
                        CustomService.ErrorLogReporting.WriteToLog(l, " SelvivikRepositoryDatabase service exists.");
                        ServiceController SelvivikRepositoryDatabase = new ServiceController("SelvivikRepositoryDatabase");
                        // Unlike the branch above, this branch has its own try, so a failed kill
                        // or start is logged here and the method still writes its exit line
                        // through the normal path.
                        if (SelvivikRepositoryDatabase.Status != ServiceControllerStatus.Running)
                        {
                            try
                            {
                                KillAllRunningProcesss("postgres.exe");
                                StartWinService(SelvivikRepositoryDatabase);
                                CustomService.ErrorLogReporting.WriteToLog(l, " SelvivikRepositoryDatabase service status :" + SelvivikRepositoryDatabase.Status.ToString());
                            }
                            catch (Exception ex)
                            {
                                CustomService.ErrorLogReporting.WriteToLog(CustomLogLevel.Error, ex.StackTrace);
                            }

                        }
                    }
                }
                else
                {
                    // Fresh install path, taken when neither service name is registered.
                    CustomService.ErrorLogReporting.WriteToLog(l, " No postgres service found.");

                    // Called on the install folder, not on Repository. Any exception from it skips
                    // the whole fresh install and lands in the outer catch.
                    GrantAccess(TargetLocation);

                    string servicePath = RepositoryLocation;
                    servicePath = Path.Combine(RepositoryLocation, "pgsql");
                    // readOutput is true, so this waits for the batch file to finish before the
                    // service is looked up by name. The batch file's output goes to Server.log in
                    // the pgsql folder.
                    ExecuteCommand("cmd", "/c PostgreSql_Install.bat install >> Server.log", servicePath, true);
                    ServiceController SelvivikRepositoryDatabase = new ServiceController("SelvivikRepositoryDatabase");
                    // The config is written after the install but before the start below, so the
                    // first start already uses the configured time zone.
                    ConfigurePostgresTimeZone("SelvivikRepositoryDatabase");
                    if (SelvivikRepositoryDatabase != null && SelvivikRepositoryDatabase.Status != ServiceControllerStatus.Running)
                    {
                        KillAllRunningProcesss("postgres.exe");
                        StartWinService(SelvivikRepositoryDatabase);
                        CustomService.ErrorLogReporting.WriteToLog(l, " SelvivikRepositoryDatabase service status :" + SelvivikRepositoryDatabase.Status.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                CustomService.ErrorLogReporting.WriteToLog(CustomLogLevel.Error, ex.StackTrace);
            }
            CustomService.ErrorLogReporting.WriteToLog(l, methodName + " Exit:");
        }

        /// <summary>
        /// Kills every running process whose name matches, with the extension dropped first, as
        /// GetProcessesByName expects. For example, "postgres.exe" becomes "postgres". The count
        /// found is logged; zero matches is not an error.
        /// </summary>
        private static void KillAllRunningProcesss(string processName)
        {
            var methodName = MethodBase.GetCurrentMethod().Name;
            CustomLogLevel l = CustomService.CustomLogLevel.Info;
            CustomService.ErrorLogReporting.WriteToLog(l, methodName + " Entry:");
            var processes = System.Diagnostics.Process.GetProcessesByName(Path.GetFileNameWithoutExtension(processName));
            CustomService.ErrorLogReporting.WriteToLog(l, string.Format("{0} {1}'s of {2}", methodName, processes.Length, processName));
            foreach (var process in processes)
            {
                try
                {
                    // A process that is exiting meanwhile, as a stopping service does, cannot be
                    // killed; the failure is logged and the caller still starts its service.
                    process.Kill();
                }
                catch (Exception ex)
                {
                    CustomService.ErrorLogReporting.WriteToLog(CustomLogLevel.Error, ex.Message);
                }
            }
            CustomService.ErrorLogReporting.WriteToLog(l, methodName + " Exit:");
        }

        /// <summary>
        /// Polls the service until it reports Running, at most STATUSCHECKITERATION times, one
        /// second apart. Start is called only while the status is Stopped, so a service already in
        /// StartPending is just waited on.
        /// </summary>
        private static void StartWinService(ServiceController service)
        {
            var methodName = MethodBase.GetCurrentMethod().Name;
            CustomLogLevel l = CustomService.CustomLogLevel.Info;
            CustomService.ErrorLogReporting.WriteToLog(l, methodName + " Entry:");
            CustomService.ErrorLogReporting.WriteToLog(l, "Starting Service : " + service.ServiceName);
            try
            {
                int retryCount = 1;
                // If the setting is missing or not an integer, TryParse sets retryCount to 0, the
                // loop never runs and the service is not started. With a value of 3, the service
                // gets up to three one-second checks.
                int.TryParse(ConfigurationSettings.AppSettings["STATUSCHECKITERATION"], out retryCount);
                while (retryCount != 0)
                {
                    // Refresh is needed because ServiceController caches Status. Without it, the
                    // checks would keep seeing the status from when the controller was created.
                    service.Refresh();
                    if (service.Status == ServiceControllerStatus.Stopped)
                    {
                        service.Start();
                    }
                    System.Threading.Thread.Sleep(1000);
                    service.Refresh();
                    if (service.Status == ServiceControllerStatus.Running)
                    {
                        break;
                    }
                    // The loop also ends after the last attempt even if the service never reached
                    // Running. Callers only log the final status; they do not fail.
                    retryCount--;
                }
            }
            catch (Exception ex)
            {
                CustomService.ErrorLogReporting.WriteToLog(CustomLogLevel.Error, ex.StackTrace);
            }
            CustomService.ErrorLogReporting.WriteToLog(l, methodName + " Exit:");
        }


        /// <summary>
        /// Makes sure a PgBouncer service runs. It restarts SelvivikETLValidatorpgbouncer_1.8.1
        /// with a rewritten config, starts SelvivikRepositoryPgBouncer when it is stopped, or
        /// installs SelvivikRepositoryPgBouncer from Repository\pgbouncer.
        /// </summary>
        private static void InstallPGBouncerService()
        {
            var methodName = MethodBase.GetCurrentMethod().Name;
            CustomLogLevel l = CustomService.CustomLogLevel.Info;
            CustomService.ErrorLogReporting.WriteToLog(l, methodName + " Entry:");
            try
            {
                var services = ServiceController.GetServices().Where(x => x.ServiceName == "SelvivikETLValidatorpgbouncer_1.8.1" || x.ServiceName == "SelvivikRepositoryPgBouncer").ToList();
                // Default config folder. Only the first branch below replaces it with the folder
                // of the registered executable.
                var servicePath = Path.Combine(RepositoryLocation, "pgbouncer");
                GrantAccess(RepositoryLocation);
                if (services.Count > 0)
                {
                    if (services.Where(s => s.ServiceName == "SelvivikETLValidatorpgbouncer_1.8.1").Count() > 0)
                    {
                        CustomService.ErrorLogReporting.WriteToLog(l, " SelvivikETLValidatorpgbouncer_1.8.1 service exists.");
                        ServiceController pgbouncerService = new ServiceController("SelvivikETLValidatorpgbouncer_1.8.1");
                        // The registered command line is cut at its first '-', and the directory
                        // of the part before it becomes the config folder, so pgbouncer.ini is
                        // written next to that executable rather than under Repository.
                        var location = GetServiceInstallPath("SelvivikETLValidatorpgbouncer_1.8.1");
                        var path = location.Split('-');
                        servicePath = Path.GetDirectoryName(path[0]);
                        // Only this branch and a fresh install rewrite pgbouncer.ini; the
                        // SelvivikRepositoryPgBouncer branch starts the service with its existing
                        // file.
                        ConfigureRepositoryForPgBouncer(servicePath);
                        if (pgbouncerService.Status != ServiceControllerStatus.Running)
                        {
                            KillAllRunningProcesss("pgbouncer.exe");
                            // Start is issued here, so by the time StartWinService looks the
                            // status is usually no longer Stopped. The helper then only polls, and
                            // does not start the service a second time.
                            pgbouncerService.Start();
                            StartWinService(pgbouncerService);
                            CustomService.ErrorLogReporting.WriteToLog(l, " SelvivikETLValidatorpgbouncer_1.8.1 service status :" + pgbouncerService.Status.ToString());
                        }
                        else if (pgbouncerService.Status == ServiceControllerStatus.Running)
                        {
                            // A running service is stopped and any leftover pgbouncer.exe is
                            // killed, so the restart below loads the pgbouncer.ini just rewritten.
                            pgbouncerService.Stop();
                            KillAllRunningProcesss("pgbouncer.exe");
                            try
                            {
                                // Bounded, so a service that never reports stopped does not hold the install;
                                // StartWinService then starts it once it reports stopped, within its retries.
                                pgbouncerService.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(60));
                            }
                            catch (System.ServiceProcess.TimeoutException ex)
                            {
                                CustomService.ErrorLogReporting.WriteToLog(CustomLogLevel.Error, ex.Message);
                            }
                            StartWinService(pgbouncerService);
                            CustomService.ErrorLogReporting.WriteToLog(l, " SelvivikETLValidatorpgbouncer_1.8.1 service status :" + pgbouncerService.Status.ToString());
                        }
                    }
                    else if (services.Where(s => s.ServiceName == "SelvivikRepositoryPgBouncer").Count() > 0)
                    {
                        CustomService.ErrorLogReporting.WriteToLog(l, " SelvivikRepositoryPgBouncer service exists.");
                        ServiceController pgbouncerService = new ServiceController("SelvivikRepositoryPgBouncer");
                        // Only starts the service when it is not running; a running instance is
                        // left alone.
                        if (pgbouncerService.Status != ServiceControllerStatus.Running)
                        {
                            CustomService.ErrorLogReporting.WriteToLog(l, "starting SelvivikRepositoryPgBouncer service.");
                            KillAllRunningProcesss("pgbouncer.exe");
                            StartWinService(pgbouncerService);
                            CustomService.ErrorLogReporting.WriteToLog(l, " SelvivikRepositoryPgBouncer service status :" + pgbouncerService.Status.ToString());
                        }
                    }
                }
                else
                {
                    CustomService.ErrorLogReporting.WriteToLog(l, " No PGBouncer service found.");

                    // The config is built before the install batch runs. The batch file may
                    // therefore rely on pgbouncer.ini already existing in the same folder.
                    GrantAccess(RepositoryLocation);
                    ConfigureRepositoryForPgBouncer(servicePath);
                    // Unlike the PostgreSQL install, this batch file's output is not appended to a
                    // log file by cmd.
                    ExecuteCommand("cmd", "/c PGBouncer_Install.bat install ", servicePath, true);
                    ServiceController pgbouncerService = new ServiceController("SelvivikRepositoryPgBouncer");
                    if (pgbouncerService != null && pgbouncerService.Status != ServiceControllerStatus.Running)
                    {
                        KillAllRunningProcesss("pgbouncer.exe");
                        StartWinService(pgbouncerService);
                        CustomService.ErrorLogReporting.WriteToLog(l, " SelvivikRepositoryPgBouncer service status :" + pgbouncerService.Status.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                CustomService.ErrorLogReporting.WriteToLog(CustomLogLevel.Error, ex.StackTrace);
            }
            CustomService.ErrorLogReporting.WriteToLog(l, methodName + " Exit:");
        }

        /// <summary>
        /// Builds pgbouncer.ini in ServicePath from the pgbouncer.txt template beside it. Each
        /// [LOCATIONPATH] becomes the folder path, and unless the text already mentions
        /// BIV_Repository, the PGDBCONFIGURATION setting is inserted on a new line after
        /// [databases].
        /// </summary>
        private static void ConfigureRepositoryForPgBouncer(string ServicePath)
        {
            var methodName = MethodBase.GetCurrentMethod().Name;
            CustomLogLevel l = CustomService.CustomLogLevel.Info;
            CustomService.ErrorLogReporting.WriteToLog(l, methodName + " Entry:");
            try
            {
                CustomService.ErrorLogReporting.WriteToLog(l, methodName + "Configuring PGBouncer : Inputs \n" + ServicePath);
                string content = File.ReadAllText(Path.Combine(ServicePath, "pgbouncer.txt"));
                content = content.Replace("[LOCATIONPATH]", ServicePath);
                // The check keeps the database entry from being added when the template already
                // has it. If the template has no [databases] header at all, nothing is inserted.
                if (!content.Contains("BIV_Repository"))
                {
                    content = content.Replace("[databases]", "[databases]" + Environment.NewLine + ConfigurationSettings.AppSettings["PGDBCONFIGURATION"]);
                }
                // File.Create replaces any existing pgbouncer.ini completely. A missing template
                // throws before this point, so in that case the old file is kept and only the
                // stack trace is logged.
                using (FileStream fs = File.Create(Path.Combine(ServicePath, "pgbouncer.ini")))
                {
                    byte[] title = new System.Text.UTF8Encoding(true).GetBytes(content);
                    fs.Write(title, 0, title.Length);
                }
            }
            catch (Exception ex)
            {
                CustomService.ErrorLogReporting.WriteToLog(CustomLogLevel.Error, ex.StackTrace);
            }
            CustomService.ErrorLogReporting.WriteToLog(l, methodName + " Exit:");
        }

        /// <summary>
        /// Writes postgresql.conf for the named service from postgresql_template.conf, putting a
        /// time zone name in place of each [TIME_ZONE]. The zone is the machine's default zone from
        /// the TZDB provider, or DEFAULTPSQLTIMEZONE when the running server rejects it.
        /// </summary>
        private static void ConfigurePostgresTimeZone(string serviceName)
        {
            var methodName = MethodBase.GetCurrentMethod().Name;
            CustomLogLevel l = CustomService.CustomLogLevel.Info;
            CustomService.ErrorLogReporting.WriteToLog(l, methodName + " Entry:");
            try
            {
                var location = GetServiceInstallPath(serviceName);
                // Takes the sixth space-separated token of the service's registered command line.
                // The code treats this token as the quoted data folder: the Substring calls below
                // drop its first and last character. When the lookup returned "Not Found", there
                // is no sixth token, and the IndexOutOfRangeException is caught and logged.
                var path = location.Split(' ')[5];
                CustomService.ErrorLogReporting.WriteToLog(l, methodName + "Configuring Postgres TimeZone : Inputs \n" + path);
                var currentTimezone = DateTimeZoneProviders.Tzdb.GetSystemDefault();
                CustomService.ErrorLogReporting.WriteToLog(l, string.Format(methodName + "postgres current timezone : \n" + currentTimezone));

                var postgresconf = Path.Combine(path.Substring(1, path.Length - 2), "postgresql.conf");
                var postgresTemplateConf = Path.Combine(TargetLocation, "postgresql_template.conf");
                // Without the template the method returns early, and the existing postgresql.conf
                // stays untouched.
                if (!File.Exists(postgresTemplateConf))
                {
                    CustomService.ErrorLogReporting.WriteToLog(l, methodName + "postgres config template file not found @" + postgresTemplateConf);
                    return;
                }
                var newTimezone = currentTimezone.ToString();
                ServiceController service = new ServiceController(serviceName);
                // The server is asked about the zone only while the service is running. In the
                // fresh install path it usually is not running yet, so the system zone is written
                // without a check.
                if (service.Status == ServiceControllerStatus.Running && !VerifyTimeZoneSupport(currentTimezone.ToString()))
                {
                    CustomService.ErrorLogReporting.WriteToLog(l, methodName + " timezone not supported " + currentTimezone.ToString());
                    // If VerifyTimeZoneSupport fails for any reason it returns false, so a
                    // connection failure also leads to this fallback zone.
                    newTimezone = ConfigurationSettings.AppSettings["DEFAULTPSQLTIMEZONE"];
                }
                var postgresSetting = File.ReadAllText(postgresTemplateConf);
                postgresSetting = postgresSetting.Replace("[TIME_ZONE]", newTimezone);
                using (FileStream fs = File.Create(Path.Combine(path.Substring(1, path.Length - 2), "postgresql.conf")))
                {
                    byte[] title = new System.Text.UTF8Encoding(true).GetBytes(postgresSetting);
                    fs.Write(title, 0, title.Length);
                }
            }
            catch (Exception ex)
            {
                CustomService.ErrorLogReporting.WriteToLog(CustomLogLevel.Error, ex.StackTrace);
            }
            CustomService.ErrorLogReporting.WriteToLog(l, methodName + " Exit:");
        }

        /// <summary>
        /// Reads ImagePath, the command line the Service Control Manager runs, from the service's
        /// key under HKLM\SYSTEM\CurrentControlSet\services. It returns "Not Found" when the value
        /// is absent. If the key itself does not exist, OpenSubKey returns null and the next line
        /// throws to the caller.
        /// </summary>
        private static string GetServiceInstallPath(string serviceName)
        {
            var methodName = MethodBase.GetCurrentMethod().Name;
            CustomLogLevel l = CustomService.CustomLogLevel.Info;
            CustomService.ErrorLogReporting.WriteToLog(l, methodName + " Entry: inputs \n serviceName = " + serviceName);
            var key = Registry.LocalMachine.OpenSubKey(string
              .Format(@"SYSTEM\CurrentControlSet\services\{0}", serviceName));
            if (key.GetValue("ImagePath") == null)
            {
                CustomService.ErrorLogReporting.WriteToLog(l, "Service path for " + serviceName + "= " + "Not Found");
                return "Not Found";
            }
            var rawPath = key.GetValue("ImagePath").ToString();
            CustomService.ErrorLogReporting.WriteToLog(l, "Service path for " + serviceName + "= " + rawPath);
            return rawPath;
        }

        /// <summary>
        /// Connects with the PGCONN setting and runs three SQL statements taken from app settings.
        /// DBEXIST must return a count. When that count is zero, CREATEDB and then PRIVILEGES run
        /// on the same connection.
        /// </summary>
        private static void CreateRepositoryDatabase()
        {
            var methodName = MethodBase.GetCurrentMethod().Name;
            CustomLogLevel l = CustomService.CustomLogLevel.Info;
            CustomService.ErrorLogReporting.WriteToLog(l, methodName + " Entry:");
            try
            {
                var PGCONN = ConfigurationSettings.AppSettings["PGCONN"];
                // Only whether a connection string is set is logged; its contents are masked.
                CustomService.ErrorLogReporting.WriteToLog(l, "PGCONN : \n" + (string.IsNullOrEmpty(PGCONN) ? string.Empty : "********"));
                var DBEXIST = ConfigurationSettings.AppSettings["DBEXIST"];
                CustomService.ErrorLogReporting.WriteToLog(l, "DBEXIST : \n" + DBEXIST);
                var CREATEDB = ConfigurationSettings.AppSettings["CREATEDB"];
                CustomService.ErrorLogReporting.WriteToLog(l, "CREATEDB : \n" + CREATEDB);
                var PRIVILEGES = ConfigurationSettings.AppSettings["PRIVILEGES"];
                CustomService.ErrorLogReporting.WriteToLog(l, "PRIVILEGES : \n" + PRIVILEGES);

                using (NpgsqlConnection cn = new NpgsqlConnection(PGCONN))
                {
                    var cmd = new NpgsqlCommand(DBEXIST, cn);


                    try
                    {
                        if (cn.State == ConnectionState.Closed)
                        {
                            cn.Open();
                        }

                        // The cast requires DBEXIST to return a 64-bit integer, such as
                        // PostgreSQL's count(*). Any other scalar type, or no row, throws and is
                        // logged, and no database is created.
                        var isDBExists = (Int64)cmd.ExecuteScalar();
                        // Any nonzero count leaves the database as it is, so running this on every
                        // start does not create it twice.
                        if (isDBExists == 0)
                        {
                            cmd = new NpgsqlCommand(CREATEDB, cn);
                            cmd.ExecuteNonQuery();
                            cmd = new NpgsqlCommand(PRIVILEGES, cn);
                            cmd.ExecuteNonQuery();
                        }

                        cn.Close();
                    }
                    catch (Exception ex)
                    {
                        CustomService.ErrorLogReporting.WriteToLog(CustomLogLevel.Error, ex.StackTrace);
                    }

                }
            }
            catch (Exception ex)
            {
                CustomService.ErrorLogReporting.WriteToLog(CustomLogLevel.Error, ex.StackTrace);
            }
            CustomService.ErrorLogReporting.WriteToLog(l, methodName + " Exit:");
        }

        /// <summary>
        /// Asks the server whether a time zone name is known, using the PGDBTIMEZONESUPPORTED query
        /// with [TIME_ZONE] replaced. It returns true only when the query's 64-bit count is above
        /// zero, and false on any failure.
        /// </summary>
        private static bool VerifyTimeZoneSupport(string timeZone)
        {
            var methodName = MethodBase.GetCurrentMethod().Name;
            CustomLogLevel l = CustomService.CustomLogLevel.Info;
            CustomService.ErrorLogReporting.WriteToLog(l, methodName + " Entry:");
            var result = false;
            try
            {
                var PGCONN = ConfigurationSettings.AppSettings["PGCONN"];
                CustomService.ErrorLogReporting.WriteToLog(l, "PGCONN : \n" + (string.IsNullOrEmpty(PGCONN) ? string.Empty : "********"));
                var qry = ConfigurationSettings.AppSettings["PGDBTIMEZONESUPPORTED"];
                // Single quotes are doubled as in a SQL string literal, so a name such as O'X is
                // inserted as O''X. A null name becomes an empty string.
                qry = qry.Replace("[TIME_ZONE]", (timeZone ?? string.Empty).Replace("'", "''"));
                CustomService.ErrorLogReporting.WriteToLog(l, "PGDBTIMEZONESUPPORTED : \n" + qry);

                using (NpgsqlConnection cn = new NpgsqlConnection(PGCONN))
                {
                    var cmd = new NpgsqlCommand(qry, cn);


                    try
                    {
                        if (cn.State == ConnectionState.Closed)
                        {
                            cn.Open();
                        }

                        var isTimeZoneSet = (Int64)cmd.ExecuteScalar();
                        result = isTimeZoneSet > 0;

                        cn.Close();
                    }
                    catch (Exception ex)
                    {
                        CustomService.ErrorLogReporting.WriteToLog(CustomLogLevel.Error, ex.StackTrace);
                    }

                }
            }
            catch (Exception ex)
            {
                CustomService.ErrorLogReporting.WriteToLog(CustomLogLevel.Error, ex.StackTrace);
            }
            CustomService.ErrorLogReporting.WriteToLog(l, methodName + " Exit:");
            return result;
        }

        /// <summary>
        /// Public entry into the protected OnStart, used by Main when no Service Control Manager
        /// drives the service.
        /// </summary>
        public void Start()
        {
            OnStart(null);
        }

        protected override void OnStop()
        {

        }

        /// <summary>
        /// Collects all redirected output of the commands run here, across calls, because the
        /// handler below appends to it and nothing clears it.
        /// </summary>
        static string processOutput = String.Empty;
        /// <summary>
        /// Runs a command with its arguments. When readOutput is true, it redirects stdout and
        /// stderr into processOutput through the shared handler and blocks until the process exits.
        /// Otherwise it starts the process and returns at once. Every caller here passes true.
        /// </summary>
        private static string ExecuteCommand(string command, string argument, string WorkingDirectory, bool readOutput)
        {
            var methodName = MethodBase.GetCurrentMethod().Name;
            CustomLogLevel l = CustomService.CustomLogLevel.Info;
            CustomService.ErrorLogReporting.WriteToLog(l, methodName + " Entry:");
            CustomService.ErrorLogReporting.WriteToLog(l, string.Format(" Inputs: command={0}, argument={1}, WorkingDirectory={2}, readOutput={3}", command, argument, WorkingDirectory, readOutput.ToString()));
            string newValue = string.Empty;
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(command, argument);
                // CreateNoWindow follows readOutput from the start, so a window appears only for
                // commands that are fired and forgotten.
                startInfo.CreateNoWindow = readOutput;

                if (readOutput)
                {
                    startInfo.CreateNoWindow = true;
                    startInfo.Verb = "runas";
                    // Redirection requires UseShellExecute to be false.
                    startInfo.UseShellExecute = false;
                    startInfo.RedirectStandardOutput = true;
                    startInfo.RedirectStandardError = true;
                    // With no working directory the child inherits the current one. Callers pass
                    // the folder holding their batch file, because the file is named without a
                    // path.
                    if (!string.IsNullOrEmpty(WorkingDirectory))
                    {
                        startInfo.WorkingDirectory = WorkingDirectory;
                    }
                    Process process = new Process();
                    process.StartInfo = startInfo;
                    process.OutputDataReceived += new DataReceivedEventHandler(process_OutputDataReceived);
                    process.ErrorDataReceived += new DataReceivedEventHandler(process_OutputDataReceived);
                    newValue = string.Empty;
                    process.Start();
                    // Both asynchronous reads start right after Start, so the child cannot block
                    // on a full output pipe while WaitForExit waits for it.
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();
                    process.WaitForExit();

                }
                else
                {
                    Process.Start(startInfo);
                }


            }
            catch (Exception ex)
            {
                // Only the message is logged, and the caller carries on as if the command had run.
                CustomService.ErrorLogReporting.WriteToLog(CustomLogLevel.Error, ex.Message);

            }
            CustomService.ErrorLogReporting.WriteToLog(l, methodName + " Exit:");
            return newValue;
        }

        /// <summary>
        /// Shared handler for both the output and the error stream of commands run by
        /// ExecuteCommand, so lines from the two streams end up mixed in processOutput.
        /// </summary>
        static void process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            var methodName = MethodBase.GetCurrentMethod().Name;
            CustomLogLevel l = CustomService.CustomLogLevel.Info;
            CustomService.ErrorLogReporting.WriteToLog(l, methodName + " Entry:");
            // A null Data marks the end of the stream and is ignored. Non-empty lines are appended
            // to the static processOutput with no separator.
            if (!String.IsNullOrEmpty(e.Data))
            {
                processOutput += e.Data;
                // Each line logs the whole text gathered so far, not just the new line.
                CustomService.ErrorLogReporting.WriteToLog(l, "Value:" + processOutput);
            }
            CustomService.ErrorLogReporting.WriteToLog(l, methodName + " Exit:");
        }

        /// <summary>
        /// Extracts every entry of a zip file below unzipDirectory, joining paths with backslashes.
        /// Each entry's folder is created first, and the entry's bytes are then copied in
        /// 20480-byte chunks. A failure in one entry is logged and extraction goes on with the
        /// next.
        /// </summary>
        public static string UnzipfileToDirectory(string zipFilePath, string unzipDirectory)
        {
            ZipEntry theEntry = null;
            FileStream streamWriter = null;
            String filename = "";
            try
            {
                ZipInputStream s = new ZipInputStream(File.OpenRead(zipFilePath));

                while ((theEntry = s.GetNextEntry()) != null)
                {

                    // "new" is kept as the folder name only when GetDirectoryName throws for this
                    // entry name.
                    string directoryName = "new";
                    try
                    {
                        directoryName = System.IO.Path.GetDirectoryName(theEntry.Name);

                        // create directory
                        if (!Directory.Exists(unzipDirectory + "\\" + directoryName))
                        {
                            Directory.CreateDirectory(unzipDirectory + "\\" + directoryName);
                            GrantAccess(unzipDirectory + "\\" + directoryName);
                        }
                    }
                    catch (Exception ex)
                    {
                        CustomService.ErrorLogReporting.WriteToLog(CustomService.CustomLogLevel.Error, ex.Message);
                    }

                    filename = System.IO.Path.GetFileName(theEntry.Name);

                    try
                    {
                        // Entries whose name ends in a folder separator have an empty file name;
                        // they only get their folder and no file is written.
                        if (filename != String.Empty)
                        {
                            streamWriter = File.Create(unzipDirectory + "\\" + directoryName + "\\" + filename);

                            int size = 20480;
                            byte[] data = new byte[20480];

                            while (true)
                            {
                                // Read returns 0 at the end of the current entry, not of the whole
                                // archive, which ends this copy loop.
                                size = s.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }

                            streamWriter.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        CustomService.ErrorLogReporting.WriteToLog(CustomService.CustomLogLevel.Error, ex.Message);
                    }
                }
                if (streamWriter != null)
                {
                    streamWriter.Close();
                }
                s.Close();
            }
            catch (Exception ex)
            {
                CustomService.ErrorLogReporting.WriteToLog(CustomService.CustomLogLevel.Error, ex.Message);
            }
            // The returned name is that of the last entry read. It is empty when the last entry
            // was a folder, or when the archive could not be opened.
            return filename;
        }

        /// <summary>
        /// Reads the directory's access control list and writes it back with SetAccessControl.
        /// Nothing is caught here: a missing folder or a denied read or write throws to the caller,
        /// and when it returns the result is always true.
        /// </summary>
        private static bool GrantAccess(string fullPath)
        {
            var methodName = MethodBase.GetCurrentMethod().Name;
            CustomLogLevel l = CustomService.CustomLogLevel.Info;
            CustomService.ErrorLogReporting.WriteToLog(l, methodName + " Entry:");
            CustomService.ErrorLogReporting.WriteToLog(l, " granting access to : " + fullPath);
            var dInfo = new DirectoryInfo(fullPath);
            var dSecurity = dInfo.GetAccessControl();
            dInfo.SetAccessControl(dSecurity);
            CustomService.ErrorLogReporting.WriteToLog(l, methodName + " Exit:");
            return true;
        }

        /// <summary>
        /// File logger used by every method above. Each call opens the day's file for its level,
        /// appends one line and closes the file again.
        /// </summary>
        public class ErrorLogReporting
        {

            /// <summary>
            /// Returns true when the line was written. Any I/O failure, such as a locked file or a
            /// folder that cannot be written, is swallowed and gives false, so logging never stops
            /// an install step.
            /// </summary>
            public static bool WriteToLog(CustomLogLevel loglevel, String LogMessage)
            {
                bool bresult = false;
                DateTime CurrentDateTime = DateTime.Now;
                String LogLine = BuildLogLine(CurrentDateTime, LogMessage);
                // Info and Error go to separate files, one per level per day. The name follows the
                // current culture's short date format, so the culture decides the exact file name;
                // a '/' in that format would name folders that do not exist, so it becomes '-'.
                String targetFile = Path.Combine(TargetLocation, LogFileName(loglevel).Replace('/', '-') + ".txt");
                try
                {

                    // The true argument opens the file in append mode and creates it when missing.
                    using (StreamWriter oWrite = new StreamWriter(targetFile, true))
                    {
                        oWrite.WriteLine(LogLine);
                        bresult = true;
                    }
                }
                catch
                {

                }
                return bresult;

            }
            /// <summary>
            /// Any level other than Info, which is only Error here, goes to the ErrorLog file.
            /// </summary>
            private static string LogFileName(CustomLogLevel loglevel)
            {
                if (loglevel == CustomLogLevel.Info)
                {
                    return string.Format("InfoLog_{0}", DateTime.Now.ToShortDateString());
                }
                return string.Format("ErrorLog_{0}", DateTime.Now.ToShortDateString());
            }

            /// <summary>
            /// Each line is the timestamp, a space and a tab, then the message. A message
            /// containing newlines therefore spans several lines in the file, and only its first
            /// line has a timestamp.
            /// </summary>
            private static String BuildLogLine(DateTime CurrentDateTime, String LogMessage)
            {

                StringBuilder ret = new StringBuilder("");
                ret.Append(LogFileEntryDateTime(CurrentDateTime));
                ret.Append(" \t");
                ret.Append(LogMessage);
                return ret.ToString();
            }
            /// <summary>
            /// Uses a fixed day-month-year, 24-hour format, so the timestamps inside a file do not
            /// depend on culture, unlike the file names.
            /// </summary>
            public static String LogFileEntryDateTime(DateTime CurrentDateTime)
            {
                return CurrentDateTime.ToString("dd-MM-yyyy HH:mm:ss");
            }

        }
        /// <summary>
        /// Selects the log file only; the level is not written into the log line.
        /// </summary>
        public enum CustomLogLevel
        {
            Info,
            Error
        }
        public static void Main()
        {
            // The constructor runs here in both modes, so a designer failure shows its message box
            // before either mode starts.
            CustomService myService = new CustomService();
            // In an interactive session OnStart runs directly on this thread. Otherwise the
            // Service Control Manager drives it. Mono never reports an interactive session, and
            // there is no Service Control Manager on Unix, so there OnStart runs directly too.
            if (Environment.UserInteractive || Environment.OSVersion.Platform == PlatformID.Unix)
            {
                myService.Start();

            }
            else
            {
                ServiceBase[] ServicesToRun;
                ServicesToRun = new ServiceBase[]
                {
                myService
                };
                // Run blocks until the Service Control Manager stops the service, and it calls
                // OnStart when the service is started.
                Run(ServicesToRun);
            }

        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "CustomService";
        }

        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; base.Dispose always runs afterward.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
