using System.Diagnostics;

namespace Selvivik.Data
{
    public partial class TableauServiceContext
    {
        /// <summary>
        /// Runs a command-line program (tabcmd through cmd) in the given working directory and
        /// waits for it to end; with readOutput, what it writes is returned.
        /// </summary>
        public string ExecuteCommand(string command, string argument, string workingDirectory, bool readOutput)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(command, argument);
            if (!string.IsNullOrEmpty(workingDirectory))
            {
                startInfo.WorkingDirectory = workingDirectory;
            }
            return RunCommands.GetCommandOutputSimple(startInfo, readOutput);
        }
    }
}
