using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Threading;

namespace Selvivik.Common.Configuration
{
    /// <summary>
    /// The program's folders and the culture its threads work in.
    /// </summary>
    public static class ConfigurationHelper
    {
        private static CultureInfo appCulture;

        /// <summary>The folder the program runs from (drivers and tools ship beside it).</summary>
        public static string ExecutingDirectory
        {
            get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); }
        }

        /// <summary>The user's data folder of the program (reports, temp files, logs); made when missing.</summary>
        public static string AppDirectory
        {
            get
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Selvivik");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public static string AppData
        {
            get { return AppDirectory; }
        }

        /// <summary>
        /// Gives the calling thread, and threads started later, the culture of the first call
        /// (the start's UI thread), so that numbers and dates are read and written alike everywhere.
        /// </summary>
        public static void SetCultureSettings()
        {
            if (appCulture == null)
                appCulture = Thread.CurrentThread.CurrentCulture;
            CultureInfo.DefaultThreadCurrentCulture = appCulture;
            Thread.CurrentThread.CurrentCulture = appCulture;
        }

        /// <summary>Names of the connection strings of the program's configuration file.</summary>
        public static IList<string> ConnectionStringNames
        {
            get
            {
                var names = new List<string>();
                foreach (ConnectionStringSettings settings in ConfigurationManager.ConnectionStrings)
                    names.Add(settings.Name);
                return names;
            }
        }

        /// <summary>The connection string of this name in the configuration file, or null.</summary>
        public static string ConnectionString(string name)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[name];
            return settings == null ? null : settings.ConnectionString;
        }

        /// <summary>Copies every file and subfolder of source into target, overwriting.</summary>
        public static void CopyAll(DirectoryInfo source, DirectoryInfo target)
        {
            Directory.CreateDirectory(target.FullName);
            foreach (FileInfo file in source.GetFiles())
                file.CopyTo(Path.Combine(target.FullName, file.Name), true);
            foreach (DirectoryInfo folder in source.GetDirectories())
                CopyAll(folder, target.CreateSubdirectory(folder.Name));
        }
    }
}
