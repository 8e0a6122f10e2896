/*
 * Starts and shuts down the WPF application. The constructor loads settings from the executable's
 * config file into ConfigSharedData, sets culture and a dark Fluent theme, hooks assembly
 * resolution for CefSharp and initializes the embedded Chromium engine before the XAML is loaded.
 * On startup, bundled zip packages (an embedded database engine, browser drivers, a browser
 * profile and a Chromium build) are unpacked next to the executable when missing or when
 * RewriteFolders is set. The bootstrapper then runs, and cache and old-file cleanup follow the
 * ClearCache setting. Startup, cleanup and exit all read the settings loaded at construction
 * through ConfigSharedData.Instance.ConfigSettings. On exit, subscribers to the application-closed
 * event may veto cleanup; otherwise open BI sessions are logged off in parallel, chromedriver
 * processes are killed on a background thread, CefSharp is shut down and the process kills itself.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using CefSharp;
using CefSharp.Wpf;
using Telerik.Windows.Controls;

#region Selvivik
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.Controls.Browser.Handlers;
using Selvivik.Entities;
using Selvivik.Common.Helper;
using Selvivik.Data;
using System.ComponentModel;
#endregion Selvivik

namespace Selvivik.BusinessIntelligence
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public App()
        {
            // Runs first because OnStartup, CleanUp and OnExit all read
            // ConfigSharedData.Instance.ConfigSettings, which this call fills, and because it sets
            // Logger.LogPath; a failure here is only logged and construction continues.
            InitializeConfigurations();
            ConfigurationHelper.SetCultureSettings();
            SetUITheme();
            // The handler must be attached before InitializeCefSharp runs, because the CefSharp
            // assemblies sit in an x86 or x64 subfolder and are found only through Resolver.
            AppDomain.CurrentDomain.AssemblyResolve += Resolver;
            InitializeCefSharp();
            InitializeComponent();
        }

        /// <summary>
        /// NoInlining keeps the CefSharp type references inside this separate method, so the JIT
        /// resolves those assemblies only when the method is first called, which is after Resolver
        /// has been attached in the constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void InitializeCefSharp()
        {
            try
            {
                // Rendering is windowless, with a multi-threaded message loop, session cookies
                // kept, and verbose CEF logging written to the named log file.
                CefSettings cfg = new CefSettings
                {
                    PersistSessionCookies = true,
                    LogSeverity = LogSeverity.Verbose,
                    RemoteDebuggingPort = 0,
                    MultiThreadedMessageLoop = true,
                    ExternalMessagePump = false,
                    WindowlessRenderingEnabled = true,
                    LogFile = "Cef_BiValidator.log"
                };

                cfg.SetOffScreenRenderingBestPerformanceArgs();
                // GPU acceleration is disabled on top of the off-screen performance arguments set
                // just above.
                cfg.DisableGpuAcceleration();

                // Application.Current is already this instance here, because the base Application
                // constructor has run before the App constructor body.
                var processHandler = new CefBrowserProcessHandler
                (
                    Application.Current.Dispatcher,
                    "www.google.com",
                    null
                );

                Cef.Initialize(cfg, true, processHandler);
            }
            catch(Exception ex)
            {
                // Any failure in building the settings or initializing is only logged, so the
                // application keeps starting without a working browser engine.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Only requests for assemblies whose name begins with "CefSharp" are handled; every other
        /// request returns null, so the runtime's normal resolution failure applies. Example:
        /// "CefSharp.Core, Version=..., Culture=neutral" becomes "CefSharp.Core.dll" under
        /// ApplicationBase\x64 in a 64-bit process, or under ApplicationBase\x86 otherwise.
        /// </summary>
        static Assembly Resolver(object sender, ResolveEventArgs args)
        {
            try
            {
                Logger4Net.Write(LogLevel.Debug, "Main" + args.Name);
                if (args.Name.StartsWith("CefSharp"))
                {
                    Logger4Net.Write(LogLevel.Debug, args.Name);
                    // Splitting with a limit of 2 keeps only the simple name before the first
                    // comma, dropping the version, culture and key token.
                    var assemblyName = args.Name.Split(new[] { ',' }, 2)[0] + ".dll";
                    var archSpecificPath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase,Environment.Is64BitProcess
                        ? "x64"
                        : "x86", assemblyName);
                    Logger4Net.Write(LogLevel.Debug, archSpecificPath);
                    if(File.Exists(archSpecificPath))
                    {
                        Logger4Net.Write(LogLevel.Debug, archSpecificPath);

                        // LoadFile loads from this exact path, so the architecture subfolder copy
                        // is used whatever lies in the normal probing paths.
                        return Assembly.LoadFile(archSpecificPath);
                    }

                    Logger4Net.Write(LogLevel.Debug, "File doesn't exist");


                    return null;
                }

                return null;
            }
            catch(Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            // Reached only when logging or path building threw inside the try.
            return null;
        }

        private static void SetUITheme()
        {
            // The Fluent theme with the dark color preset is applied application-wide before
            // InitializeComponent loads any XAML.
            StyleManager.ApplicationTheme = new FluentTheme();
            FluentPalette.LoadPreset(FluentPalette.ColorVariation.Dark);
        }

        /// <summary>
        /// Load configuration data
        /// </summary>
        private void InitializeConfigurations()
        {
            // The config file is looked up by its fixed name in
            // ConfigurationHelper.ExecutingDirectory, and only the first match is used.
            try
            {
                String fileName = "";
                string directory = ConfigurationHelper.ExecutingDirectory;
                String[] files = Directory.GetFiles(directory, "Selvivik.BusinessIntelligence.exe.config");

                if(files.Length > 0)
                {
                    fileName = files[0];
                }
                else
                {
                    fileName = "";
                }

                // LoadConfiguration rethrows XML and parsing errors, which land in the catch
                // below, so none of the log-folder setup runs in that case.
                CustomProperty properties = LoadConfiguration(fileName);

                ConfigSharedData.Instance.Properties_Collection = properties;

                String strLogFileFolderPath = string.Empty;
                String LogPath = string.Empty;

                strLogFileFolderPath = ConfigSharedData.Instance.ConfigSettings["LogFileFolderPath"];

                // A value starting with "/" is treated as relative, and two folders are derived
                // from it. Example: "/Logs" gives LogPath = AppData\Logs and strLogFileFolderPath
                // = <exe folder>\Logs. Any other value is used unchanged for both.
                if(strLogFileFolderPath.StartsWith("/"))
                {
                    LogPath = Path.Combine(ConfigurationHelper.AppData, strLogFileFolderPath.Trim('/').Trim('\\'));
                    var executionpath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    strLogFileFolderPath = Path.Combine(executionpath, strLogFileFolderPath.Trim('/').Trim('\\'));
                }
                else
                {
                    LogPath = strLogFileFolderPath;
                }

                var folder = new DirectoryInfo(strLogFileFolderPath);
                var folder2 = new DirectoryInfo(LogPath);
                if(!Directory.Exists(strLogFileFolderPath))
                {
                    Directory.CreateDirectory(strLogFileFolderPath);
                }

                // The copy from the executable-side folder into LogPath runs only on the start
                // that first creates LogPath, not on later starts.
                if(!Directory.Exists(LogPath))
                {
                    Directory.CreateDirectory(LogPath);
                    // Moving Log folder values to appdata
                    if(Directory.Exists(strLogFileFolderPath))
                    {
                        ConfigurationHelper.CopyAll(folder, folder2);
                    }
                }

                // When the setting starts with "/", Logger writes to the AppData-side folder, not
                // to the executable-side one.
                Logger.LogPath = LogPath;
            }
            catch(Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, "Unable to load configuration data");
            }
        }

        /// <summary>
        /// Startup event handler
        /// </summary>
        /// <param name="e"></param>
        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                // Packages are unpacked before the bootstrapper runs, so modules started by Run
                // find the files already on disk.
                ExtractDBFiles();

                ProductDetails productDetails = new ProductDetails();
                Logger4Net.Write(LogLevel.Info, string.Format("Product : {0} ,ProductVersion : {1} ", productDetails.Product, productDetails.Version));

                Bootstrapper bootstrapper = new Bootstrapper();
                bootstrapper.Run();

                // Both unhandled-exception handlers are attached only after bootstrapper.Run
                // returns, so exceptions thrown during Run reach the outer catch instead.
                DispatcherUnhandledException += App_DispatcherUnhandledException;
                this.Dispatcher.UnhandledException += Dispatcher_UnhandledException;

                // clear the IECache and browser history before starting modules.
                try
                {
                    bool clearCache = false;
                    // Any exception in this block, including one from reading the setting, is
                    // swallowed so the rest of startup continues.
                    Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["ClearCache"].ToString(), out clearCache);
                    if(clearCache)
                    {
                        Entities.Cookie_Container.SetBrowserFeatureControl();
                        // CleanUp deletes files by age, and it runs only when ClearCache is true.
                        CleanUp();
                        Process.Start("rundll32.exe", "InetCpl.cpl,ClearMyTracksByProcess 2");

                        clearIECache();
                    }
                }
                catch { }
                try
                {
                    // Runs on every start whatever ClearCache says; it has its own try so that a
                    // failure does not skip the window handler registration below.
                    Entities.Cookie_Container.CleanUpOldProfiles();
                }
                catch { }
                // The class handler fires for the Loaded event of every Window created after this
                // point.
                EventManager.RegisterClassHandler(typeof(Window), FrameworkElement.LoadedEvent, new RoutedEventHandler(WindowLoaded));
            }
            catch(Exception ex)
            {
                Logger4Net.Write(LogLevel.Error, ex.Message);
                Logger4Net.WriteException(ex);
            }
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            var window = e.Source as Window;
            // The 100 ms sleep blocks the UI thread before focus moves to the first focusable
            // element of the window, through that window's own dispatcher.
            System.Threading.Thread.Sleep(100);
            window.Dispatcher.Invoke(new Action(() => window.MoveFocus(new TraversalRequest(FocusNavigationDirection.First))));
        }

        /// <summary>
        /// Delete the contents of IECache folder
        /// </summary>
        private void clearIECache()
        {
            var folder = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache));
            Logger4Net.Write(LogLevel.Debug, "Clearing IE Cache.");
            // Only files are deleted, recursively; the cache's folder tree itself remains.
            ClearFolder(folder);
        }


        /// <summary>
        /// GetEnumType - returns enumeration type by enum name
        /// </summary>
        /// <param name="enumName"></param>
        /// <returns></returns>
        public static Type GetEnumType(string enumName)
        {
            // enumName must be a namespace-qualified type name. Only assemblies already loaded
            // into the AppDomain are searched, and the first enum match wins. The method returns
            // null when nothing matches, including when the only type with that name is not an
            // enum.
            foreach(var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var type = assembly.GetType(enumName);
                if(type != null && type.IsEnum)
                    return type;
            }
            return null;
        }

        /// <summary>
        /// enumValueOf - returns enum value matching the given description
        /// </summary>
        /// <param name="description"></param>
        /// <param name="enumType"></param>
        /// <returns></returns>
        public static object enumValueOf(String description, Type enumType)
        {
            string[] names = Enum.GetNames(enumType);
            foreach(string name in names)
            {
                // Each member's description, or its name when it has no Description attribute, is
                // compared with case-sensitive string equality. Example: a member Dark with
                // [Description("Dark mode")] matches "Dark mode" but not "Dark".
                if(descriptionValueOf((Enum)Enum.Parse(enumType, name)).Equals(description))
                {
                    return Enum.Parse(enumType, name);
                }
            }

            // When nothing matches, the first member's name is returned as a string, or null for
            // an enum without members.
            return names.FirstOrDefault();
        }

        /// <summary>
        /// descriptionValueOf - returns enum description as string value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string descriptionValueOf(Enum value)
        {
            // Looks up the field named after the value. Only the first Description attribute
            // counts, and without one the member name is returned.
            FieldInfo fi = value.GetType().GetField(value.ToString());

            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if(attributes.Length > 0)
            {
                return attributes[0].Description;
            }
            else
            {
                return value.ToString();
            }
        }

        /// <summary>
        /// Load the application configuration data
        /// </summary>
        /// <param name="configurationFile"></param>
        /// <returns></returns>
        public CustomProperty LoadConfiguration(String configurationFile)
        {
            // Reads every add element under configuration/BIValidatorConfiguration/BISettings into
            // one CustomProperty, with every entry placed in the "BISettings" category.
            CustomProperty property = new CustomProperty();
            try
            {
                XmlDocument doc = new XmlDocument();
                // Setting XmlResolver to null stops the document from fetching external DTDs or
                // entities while it loads.
                doc.XmlResolver = null;
                doc.Load(configurationFile);

                XmlNode root = doc.SelectSingleNode("configuration");

                XmlNodeList nodes = doc.SelectNodes("configuration/BIValidatorConfiguration/BISettings/add");

                if(nodes.Count != 0 && nodes != null)
                {
                    for(Int32 i = 0; i < nodes.Count; i++)
                    {
                        XmlAttribute key = nodes[i].Attributes["key"];
                        XmlAttribute value = nodes[i].Attributes["value"];
                        XmlAttribute description = nodes[i].Attributes["description"];
                        // Entries that lack a key or a value are skipped silently. A missing
                        // description falls back to the key attribute, so the key text doubles as
                        // the description.
                        if(key != null && value != null)
                        {
                            if(description == null)
                            {
                                description = key;
                            }
                            Type type;
                            bool enumFlag = false;
                            try
                            {
                                // A missing or unparsable is_enum attribute throws inside this try
                                // and leaves enumFlag false, so the entry is treated as a plain
                                // value.
                                var isEnumAttribute = nodes[i].Attributes["is_enum"];
                                string isEnumValue = isEnumAttribute.Value.ToString();
                                enumFlag = Boolean.Parse(isEnumValue);
                            }
                            catch { }
                            if(enumFlag)
                            {
                                try
                                {
                                    var typeAttribute = nodes[i].Attributes["type"];
                                    string typeValue = typeAttribute.Value.ToString();
                                    // GetEnumType returns null instead of throwing when no loaded
                                    // enum matches, so the String fallback in the catch applies
                                    // only when the type attribute is missing.
                                    type = GetEnumType(typeValue);
                                }
                                catch
                                {
                                    type = typeof(String);
                                }
                            }
                            else
                            {
                                try
                                {
                                    var typeAttribute = nodes[i].Attributes["type"];
                                    string typeValue = typeAttribute.Value.ToString();
                                    // Type.GetType needs an assembly-qualified name for types
                                    // outside mscorlib and the calling assembly, and it returns
                                    // null rather than throwing when the type is not found. Only a
                                    // missing type attribute falls back to String.
                                    type = System.Type.GetType(typeValue);
                                }
                                catch
                                {
                                    type = typeof(String);
                                }
                            }
                            if(enumFlag)
                            {
                                // Enum entries store the converted value, so the config text must
                                // equal a member's description or name, as in the "Dark mode"
                                // example above.
                                object enumValue =  enumValueOf(value.Value, type);

                                property.AddProperty(key.Value.ToString(), enumValue, description.Value.ToString(), "BISettings",  type, false, false,enumFlag);
                            }
                            else
                            {
                                // Non-enum values are stored as their raw string while the type
                                // argument carries the declared type. Example: value="true" with
                                // type="System.Boolean" stays the string "true".
                                property.AddProperty(key.Value.ToString(), value.Value.ToString(), description.Value.ToString(), "BISettings",type, false, false,enumFlag);
                            }

                        }
                    }
                }
                doc = null;
            }
            catch(Exception ex)
            {
                // Any failure propagates to the caller, where InitializeConfigurations logs it.
                throw ex;
            }
            
            return property;
        }

        /// <summary>
        /// ClearFolder - Clean up function when application starts, clears the files from folders
        /// </summary>
        /// <param name="folder"></param>
        private void ClearFolder(DirectoryInfo folder)
        {
            // Files that cannot be deleted, such as files in use, are skipped. Subfolders are
            // visited after the files at this level, and no folder itself is removed.
            foreach(FileInfo file in folder.GetFiles())
            {
                try
                {
                    file.Delete();
                }
                catch(Exception exc)
                {
                }
            }
            foreach(DirectoryInfo subfolder in folder.GetDirectories())
            {
                ClearFolder(subfolder);
            }
        }

        /// <summary>
        /// Extract required embedded dll and exe file to execution path
        /// </summary>
        static void ExtractDBFiles()
        {
            try
            {
                // With RewriteFolders true, every package is unzipped on each start. Otherwise a
                // package is unzipped only when its marker is missing: fbembed.dll for the
                // database engine, or the folder named after the package. For ChromeDriverServer,
                // chromium and GeckoDriverServer, a folder that holds no top-level files also
                // counts as missing.
                bool reloadDBEngine = false;
                bool canRes = Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["RewriteFolders"].ToString(), out reloadDBEngine);


                // The Firebird package follows process bitness, like Resolver.
                bool is64BitProcess = Environment.Is64BitProcess;
                string firebirdZipPath = string.Empty;
                if(is64BitProcess)
                {
                    firebirdZipPath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "Firebird-2.5.2.26540-0_x64_embed.zip");
                }
                else
                {
                    firebirdZipPath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "Firebird-2.5.2.26539-0_Win32_embed.zip");
                }
                if(reloadDBEngine)
                {
                    // Every package unzips into the executable's folder, which is also where the
                    // marker checks below look.
                    FileHelper.UnzipfileToDirectory(firebirdZipPath, ConfigurationHelper.ExecutingDirectory);
                }
                else
                {
                    if(!File.Exists(Path.Combine(ConfigurationHelper.ExecutingDirectory, "fbembed.dll")))
                    {
                        FileHelper.UnzipfileToDirectory(firebirdZipPath, ConfigurationHelper.ExecutingDirectory);
                    }
                }

                string IEDriverZipPath = string.Empty;
                // The driver, profile and browser packages use fixed file names with no bitness
                // variant.
                IEDriverZipPath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "IEDriverServer_32.zip");

                if(reloadDBEngine)
                {
                    FileHelper.UnzipfileToDirectory(IEDriverZipPath, ConfigurationHelper.ExecutingDirectory);
                }
                else
                {
                    if(!Directory.Exists(Path.Combine(ConfigurationHelper.ExecutingDirectory, "IEDriverServer")))
                    {
                        FileHelper.UnzipfileToDirectory(IEDriverZipPath, ConfigurationHelper.ExecutingDirectory);
                    }
                }

                string ChromeDriverZipPath = string.Empty;
                ChromeDriverZipPath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "ChromeDriverServer.zip");

                if(reloadDBEngine)
                {
                    FileHelper.UnzipfileToDirectory(ChromeDriverZipPath, ConfigurationHelper.ExecutingDirectory);
                }
                else
                {
                    if(!Directory.Exists(Path.Combine(ConfigurationHelper.ExecutingDirectory, "ChromeDriverServer")))
                    {
                        FileHelper.UnzipfileToDirectory(ChromeDriverZipPath, ConfigurationHelper.ExecutingDirectory);
                    }
                    else
                    {
                        // Directory.GetFiles without a search option counts only top-level files,
                        // so a folder that holds only subfolders still triggers a fresh unzip.
                        var filesInChrome = Directory.GetFiles(Path.Combine(ConfigurationHelper.ExecutingDirectory, "ChromeDriverServer"));
                        if(filesInChrome.Length == 0)
                            FileHelper.UnzipfileToDirectory(ChromeDriverZipPath, ConfigurationHelper.ExecutingDirectory);
                    }
                }

                string FirefoxProfile_zip = string.Empty;
                FirefoxProfile_zip = Path.Combine(ConfigurationHelper.ExecutingDirectory, "FirefoxProfile.zip");

                if(reloadDBEngine)
                {
                    FileHelper.UnzipfileToDirectory(FirefoxProfile_zip, ConfigurationHelper.ExecutingDirectory);
                }
                else
                {
                    if(!Directory.Exists(Path.Combine(ConfigurationHelper.ExecutingDirectory, "FirefoxProfile")))
                    {
                        FileHelper.UnzipfileToDirectory(FirefoxProfile_zip, ConfigurationHelper.ExecutingDirectory);
                    }
                }

                //chromium
                string chromiumPath = string.Empty;
                chromiumPath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "chromium.zip");

                if(reloadDBEngine)
                {
                    FileHelper.UnzipfileToDirectory(chromiumPath, ConfigurationHelper.ExecutingDirectory);
                }
                else
                {
                    if(!Directory.Exists(Path.Combine(ConfigurationHelper.ExecutingDirectory, "chromium")))
                    {
                        FileHelper.UnzipfileToDirectory(chromiumPath, ConfigurationHelper.ExecutingDirectory);
                    }
                    else
                    {
                        var files = Directory.GetFiles(Path.Combine(ConfigurationHelper.ExecutingDirectory, "chromium"));
                        if(files.Length == 0)
                            FileHelper.UnzipfileToDirectory(chromiumPath, ConfigurationHelper.ExecutingDirectory);
                    }
                }

                string GeckoDriverZipPath = string.Empty;
                GeckoDriverZipPath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "GeckoDriverServer_32.zip");
                if(reloadDBEngine)
                {
                    FileHelper.UnzipfileToDirectory(GeckoDriverZipPath, ConfigurationHelper.ExecutingDirectory);
                }
                else
                {
                    if(!Directory.Exists(Path.Combine(ConfigurationHelper.ExecutingDirectory, "GeckoDriverServer")))
                    {
                        FileHelper.UnzipfileToDirectory(GeckoDriverZipPath, ConfigurationHelper.ExecutingDirectory);
                    }
                    else
                    {
                        var filesInGK = Directory.GetFiles(Path.Combine(ConfigurationHelper.ExecutingDirectory, "GeckoDriverServer"));
                        if(filesInGK.Length == 0)
                            FileHelper.UnzipfileToDirectory(GeckoDriverZipPath, ConfigurationHelper.ExecutingDirectory);
                    }
                }


            }
            catch(Exception ex)
            {
                // One try covers every package, so an exception from any unzip stops the packages
                // after it and is only logged.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Handle unhandled exceptions
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // ExceptionObject is typed object, so its ToString text, which includes the stack
                // trace when it is an Exception, is the only detail logged.
                Logger4Net.Write(LogLevel.Fatal, "CurrentDomain_UnhandledException: " + e.ExceptionObject.ToString());
            }
            catch(Exception exc)
            {
                Logger4Net.WriteException(exc);
            }
        }

        /// <summary>
        /// Handle unhandled exceptions
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Dispatcher_UnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                // Handled is never set here, so after logging, the exception follows the
                // dispatcher's default unhandled path. Both dispatcher handlers are attached in
                // OnStartup, so a single exception is logged once by each of them.
                if(e != null && e.Exception != null)
                {
                    Logger4Net.Write(LogLevel.Fatal, "Dispatcher_UnhandledException: " + e.Exception.ToString());
                    Logger4Net.WriteException(e.Exception);
                }
            }
            catch(Exception exc)
            {
                Logger4Net.WriteException(exc);
            }
        }

        private void CleanUp()
        {
            try
            {
                try
                {
                    LogWriter.Write("CleanUp Started in location");
                    LogWriter.Write(ConfigurationHelper.AppDirectory);
                }
                catch { }

                // CleanUpInterval is a day offset added to now. An empty value becomes -1, so
                // files created more than one day ago are deleted. "-7" deletes files older than a
                // week, while a positive value such as "3" puts the cutoff in the future and
                // matches nearly every file. A non-numeric value throws and reaches the catch
                // below.
                string interval = ConfigSharedData.Instance.ConfigSettings["CleanUpInterval"];
                var num = int.Parse(string.IsNullOrEmpty(interval) ? "-1" : interval);
                var filepathlist = new List<string>
                {
                    Logger.LogPath,
                    Path.Combine(ConfigurationHelper.AppDirectory, "Dashboard"),
                    Path.Combine(ConfigurationHelper.AppDirectory, "Report"),
                    Path.Combine(ConfigurationHelper.AppDirectory, "Catalog"),
                    Path.Combine(ConfigurationHelper.AppDirectory, "Files"),
                    Path.Combine(ConfigurationHelper.AppDirectory, "PerformanceCheck"),
                    Path.Combine(ConfigurationHelper.AppDirectory, "PhyQuery"),
                    Path.Combine(ConfigurationHelper.AppDirectory, "Upgrade"),
                    Path.Combine(ConfigurationHelper.AppDirectory, "TEMP")
                };

                foreach(var filepath in filepathlist)
                {
                    if(Directory.Exists(filepath))
                    {
                        var DirInfo = new DirectoryInfo(filepath);
                        // The listed folders are searched recursively, but only files are deleted;
                        // emptied folders stay.
                        var fileInfos = DirInfo.GetFiles("*.*", SearchOption.AllDirectories);
                        var files = fileInfos.Where(f => f.CreationTime < DateTime.Now.AddDays(num)).ToArray();
                        foreach(var file in files)
                        {
                            try
                            {
                                File.Delete(file.FullName);
                            }
                            catch { }
                        }
                    }
                }
                // The AppDirectory root is cleaned with the same cutoff, but only at its top
                // level, so its other subfolders are left alone.
                if(Directory.Exists(ConfigurationHelper.AppDirectory))
                {
                    var DirInfo = new DirectoryInfo(ConfigurationHelper.AppDirectory);
                    var fileInfos = DirInfo.GetFiles("*.*");
                    var files = fileInfos.Where(f => f.CreationTime < DateTime.Now.AddDays(num)).ToArray();
                    foreach(var file in files)
                    {
                        try
                        {
                            File.Delete(file.FullName);
                        }
                        catch { }
                    }
                }
            }
            catch(Exception exc)
            {
                Logger4Net.WriteException(exc);
                // The nested try keeps a failure of the secondary loggers from escaping CleanUp.
                try
                {
                    Logger.WriteError(Logger.FormatException(exc));

                    //Writing error to the log file.
                    LogWriter.WriteLine("  Error: " + (exc.InnerException == null ? exc.Message : exc.InnerException.Message));
                }
                catch { }
            }
        }

        /// <summary>
        /// Handle unhandled exceptions
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                // Like Dispatcher_UnhandledException, this handler only logs at Fatal level and
                // leaves Handled unset.
                if(e != null && e.Exception != null)
                {
                    Logger4Net.Write(LogLevel.Fatal, "App_DispatcherUnhandledException: " + e.Exception.ToString());
                    Logger4Net.WriteException(e.Exception);
                }
            }
            catch(Exception exc)
            {
                Logger4Net.WriteException(exc);
            }
        }

        /// <summary>
        /// Closing existing sessions
        /// </summary>
        /// <param name="collection"></param>
        private void CloseExistingConnections(BIModelCollection collection)
        {
            Int32 concurSize = 0;
            // The parallelism limit comes from this setting. An unparsable value or 0 gives 1, and
            // -1 means no limit; any other negative value makes the MaxDegreeOfParallelism setter
            // throw.
            Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["ParallelExecutioinCount"].ToString(), out concurSize);
            var pOptions = new System.Threading.Tasks.ParallelOptions();
            pOptions.MaxDegreeOfParallelism = concurSize == 0 ? 1 : concurSize;
            // Each recursive call builds its own options, so the limit applies per loop, and a
            // parent loop together with its nested child loops can exceed it.
            System.Threading.Tasks.Parallel.ForEach(collection, pOptions, (BIModel model, System.Threading.Tasks.ParallelLoopState loopstate) =>
            {
                // Server, connection, universe and folder-type nodes log off through the service
                // context that matches their software type, and only when a session id exists;
                // then the method recurses into their children.
                if(model.ModelType == BIModelType.Universe || model.ModelType == BIModelType.Server || model.ModelType == BIModelType.Element || model.ModelType == BIModelType.Connection || model.ModelType == BIModelType.Folder || model.ModelType == BIModelType.UniverseFolder || model.ModelType == BIModelType.ConnectionFolder || model.ModelType == BIModelType.TopFolder)
                {
                    if(model.BI_Type.softwareType == BISoftware.OBIEE)
                    {
                        if(!String.IsNullOrEmpty(model.SessionId))
                            BIServiceContext.Instance.Logoff(model);
                    }
                    else if(model.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    {
                        if(!String.IsNullOrEmpty(model.SessionId))
                            SAPBOServiceContext.Instance.Logoff(model);
                    }
                    else if(model.BI_Type.softwareType == BISoftware.COGNOS)
                    {
                        if(!String.IsNullOrEmpty(model.SessionId))
                            CognosServiceContext.Instance.Logoff(model);
                    }
                    else if(model.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        if(!String.IsNullOrEmpty(model.SessionId))
                            TableauServiceContext.Instance.Logoff(model);
                    }
                    else if(model.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                    {
                        if(!String.IsNullOrEmpty(model.SessionId))
                            BIPublisherServiceContext.Instance.Logoff(model);
                    }
                    else if(model.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    {
                        if(!String.IsNullOrEmpty(model.SessionId))
                            MicroStrategyServiceContext.Instance.Logoff(model);
                    }
                    // Only these container-like types are descended into; children of other model
                    // types are not visited.
                    if(model.Children.Count > 0)
                    {
                        this.CloseExistingConnections(model.Children);
                    }
                }
                else
                {
                    //clean the old info so that the new data will be fetched.
                    model.SessionId = string.Empty;
                    // For every other model type no logoff call is made. The session id, web
                    // session and both cookie containers are reset and the cookie timestamp
                    // restarts, so later use begins a new session.
                    model.wSession = null;
                    model.Cookie = new System.Net.CookieContainer();
                    model.Additional_cookie = new System.Net.CookieContainer();
                    model.CookieSession_CreatedTime = DateTime.Now;
                }
            });
        }



        /// <summary>
        /// Exit function
        /// </summary>
        /// <param name="e"></param>
        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                var closeEventArgs = new CommonEventArgs()
                {
                    isApplicationClose = true,
                    Close = true
                };
                // Subscribers can set Close to false on these shared args. In that case all
                // cleanup below, base.OnExit and the self-kill are skipped.
                EventsHandler.RaiseOnApplicationClosed(this, closeEventArgs);
              

                if (closeEventArgs.Close)
                {
                    #region Cleanup datagrid conections
                    try
                    {
                        try
                        {
                            // A list snapshot of the tree collection is taken before logging off.
                            // Any exception stops the remaining logoffs and is ignored.
                            var collection = new BIModelCollection((TreeModelData.Instance.Collection).ToList());
                            CloseExistingConnections(collection);
                        }
                        catch
                        {

                        }
                    }
                    catch
                    {
                    }

                    #endregion


                    #region cleanup
                    try
                    {
                        bool clearCache = false;
                        Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["ClearCache"].ToString(), out clearCache);
                        if (clearCache)
                        {
                            // The same cache clearing as at startup, but without CleanUp or the
                            // browser feature-control call.
                            Process.Start("rundll32.exe", "InetCpl.cpl,ClearMyTracksByProcess 2");

                            clearIECache();
                        }
                    }
                    catch
                    {
                    }
                    #endregion



                    System.Threading.Thread killDriversThread = null;
                    #region KillChromeDrivers
                    try
                    {
                        // This runs on a background thread while the browser shuts down; the exit
                        // waits for it below before the process ends.
                        // The method has no await, so the driver cleanup runs synchronously on
                        // that thread.
                        killDriversThread = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                        {
                            KillChromeDrivers();

                        }))
                        { IsBackground = true };
                        killDriversThread.Start();
                    }
                    catch { }
                    #endregion

                    #region Shutdowns browser
                    try
                    {
                        // Cef.Shutdown runs on the UI thread while the driver cleanup thread works
                        // in parallel.
                        Cef.Shutdown();
                    }
                    catch (Exception exc)
                    {
                        Logger4Net.WriteException(exc);
                    }
                    #endregion

                    base.OnExit(e);

                    if (killDriversThread != null)
                    {
                        // Join blocks until the driver cleanup thread ends, so the chromedriver
                        // processes are handled before the process kills itself.
                        killDriversThread.Join();
                    }

                    var _currentProcess = Process.GetCurrentProcess();
                    if (_currentProcess != null)
                    {
                        // Kill ends the process abruptly instead of letting the normal shutdown
                        // path finish; WaitForExit only blocks until that happens.
                        _currentProcess.Kill();
                        _currentProcess.WaitForExit();
                    }
                }
            }
            catch (Exception exc)
            {
                // Exceptions that escape the cleanup steps are logged, and exit continues.
                Logger4Net.WriteException(exc);
            }
        }



        async System.Threading.Tasks.Task KillChromeDrivers()
        {
            // The Selenium driver pools are disposed before any remaining chromedriver process is
            // killed together with its process tree.
            Entities.SeleniumDriverPoolManager.Instance.DisposeAllPools();
            // SuppressFinalize on the pool manager singleton stops any finalizer of it from
            // running later, after its pools have already been disposed.
            GC.SuppressFinalize(Entities.SeleniumDriverPoolManager.Instance);

            try
            {
                foreach (var process in Process.GetProcessesByName("chromedriver"))
                {
                    try
                    {
                        Entities.ProcessUtilities.KillProcessTree(process);
                    }
                    catch
                    {
                        // If killing the tree through the process object throws, the fallback ends
                        // the tree by process name instead.
                        Entities.ProcessUtilities.EndProcessTree(process.ProcessName);
                    }
                }
            }
            catch
            {

            }
        }
    }
}
