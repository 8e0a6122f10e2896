using System.Diagnostics;
using Selvivik.Data;

namespace Selvivik.Common
{
    /// <summary>
    /// Runs an outside program (such as the PDF compare tool) without a window and returns when it
    /// has ended; a program that cannot start throws.
    /// </summary>
    public static class CommandExecution
    {
        public static void ExecuteExe(string fileName, string arguments)
        {
            RunCommands.GetCommandOutputSimple(new ProcessStartInfo(fileName, arguments), false);
        }
    }
}
