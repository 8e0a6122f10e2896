using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Selvivik
{
    /// <summary>
    /// Finds the module of a plan's TaskName among the assemblies Selvivik.TestPlans.&lt;name&gt;.dll
    /// beside the program and creates its ITestPlanTask class. Returns null when no module serves the name.
    /// </summary>
    public static class TestPlanTaskFactory
    {
        public static ITestPlanTask CreateWizardTask(string taskName)
        {
            if (string.IsNullOrEmpty(taskName))
                return null;
            // Power BI stress plans are run by the Power BI report module.
            string module = taskName.Equals("PowerBIStress", StringComparison.OrdinalIgnoreCase) ? "PowerBIReport" : taskName;
            string file = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "Selvivik.TestPlans.*.dll")
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f).Equals("Selvivik.TestPlans." + module, StringComparison.OrdinalIgnoreCase));
            if (file == null)
                return null;
            Type type = Assembly.LoadFrom(file).GetExportedTypes()
                .FirstOrDefault(t => typeof(ITestPlanTask).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract);
            return type == null ? null : (ITestPlanTask)Activator.CreateInstance(type);
        }
    }
}
