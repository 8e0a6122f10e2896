using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Selvivik.Common.Configuration;

namespace Selvivik.Common
{
    /// <summary>
    /// State the whole program shares: the message texts (from the data file AlertMessages.txt),
    /// whether it runs as the server or on the desktop, and the signed-in user.
    /// </summary>
    public class GlobalSharedData
    {
        private const string MessagesResource = "Selvivik.Common.AlertMessages.txt";

        private static readonly Lazy<GlobalSharedData> instance = new Lazy<GlobalSharedData>(() => new GlobalSharedData());

        public static GlobalSharedData Instance { get { return instance.Value; } }

        /// <summary>The signed-in user's use of the program.</summary>
        public UserManager UserManager { get; } = new UserManager();

        private GlobalSharedData()
        {
            var sections = LoadSections(typeof(GlobalSharedData).Assembly.GetManifestResourceStream(MessagesResource));
            ErrorMessageCodeCollection = new MessageCodeCollection(sections["Error"]);
            InfoMessageCodeCollection = new MessageCodeCollection(sections["Info"]);
            HelpLinkCodeCollection = new HelpLinkCodeCollection(sections["HelpLink"]);
        }

        /// <summary>
        /// Reads the data file: a line "[Section]" starts a section, every other line that is
        /// not empty or a "#" comment is "key&lt;TAB&gt;text"; "\n" in a text is a line break.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> LoadSections(Stream stream)
        {
            var sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            foreach (string name in new[] { "Error", "Info", "HelpLink" })
                sections[name] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (stream == null)
                return sections;
            Dictionary<string, string> current = sections["Error"];
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0 || line.StartsWith("#"))
                        continue;
                    if (line.StartsWith("[") && line.TrimEnd().EndsWith("]"))
                    {
                        string name = line.Trim().Trim('[', ']');
                        if (!sections.TryGetValue(name, out current))
                            sections[name] = current = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        continue;
                    }
                    int tab = line.IndexOf('\t');
                    if (tab > 0)
                        current[line.Substring(0, tab).Trim()] = line.Substring(tab + 1).Trim().Replace("\\n", Environment.NewLine);
                }
            }
            return sections;
        }

        public MessageCodeCollection ErrorMessageCodeCollection { get; private set; }

        public MessageCodeCollection InfoMessageCodeCollection { get; private set; }

        public HelpLinkCodeCollection HelpLinkCodeCollection { get; private set; }

        /// <summary>True when the program runs scheduled jobs as the server, with no one to answer dialogs.</summary>
        public bool IsServer { get; set; }

        public bool IsBenchmark { get; set; }

        /// <summary>True when an executive agent is set up to run test cases; a run without one asks first.</summary>
        public bool IsConfiguredToRun { get; set; }

        /// <summary>The program's themes; the selected one names the folder its images are read from.</summary>
        public ThemeCollection ThemeCollection { get; } = new ThemeCollection();

        /// <summary>The user a scheduled run is made for, and the id of that server run (0: none).</summary>
        public string ScheduleUser { get; set; }

        public int Server_runid { get; set; }

        public string LoginUserName { get; set; }

        public string LoginPassword { get; set; }

        public string MailAddress { get; set; }

        public bool CanNavigate { get; set; }

        public int CurrentTestPlanExecutionReports { get; set; }

        public string AppName
        {
            get
            {
                Assembly entry = Assembly.GetEntryAssembly();
                var product = entry == null ? null : (AssemblyProductAttribute)Attribute.GetCustomAttribute(entry, typeof(AssemblyProductAttribute));
                return product == null || string.IsNullOrEmpty(product.Product) ? "Selvivik" : product.Product;
            }
        }

        /// <summary>Title of the program's information dialogs.</summary>
        public static string INFO_WINDOW_TITLE { get { return Instance.AppName; } }

        /// <summary>The folder the program runs from.</summary>
        public string ApplicationPath { get { return ConfigurationHelper.ExecutingDirectory; } }

        /// <summary>The program's folder for temporary files (TEMP in the user's data folder).</summary>
        public string AppTempPath
        {
            get
            {
                string folder = Path.Combine(ConfigurationHelper.AppDirectory, "TEMP");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }
    }
}
