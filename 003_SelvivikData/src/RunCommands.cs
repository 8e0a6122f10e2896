using System.Diagnostics;
using System.Text;
using Selvivik.Common.Logging;

namespace Selvivik.Data
{
    /// <summary>
    /// Runs an outside command-line program (PDF compare, pdftotext …) and waits for it to end.
    /// </summary>
    public static class RunCommands
    {
        /// <summary>
        /// Starts the program without a window and waits for it to exit. With redirect, what it writes
        /// to standard output is returned and its standard error goes to the debug log; without, the
        /// program writes where it likes and an empty string is returned. A program that cannot start
        /// throws.
        /// </summary>
        public static string GetCommandOutputSimple(ProcessStartInfo startInfo, bool redirect = true)
        {
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardOutput = redirect;
            startInfo.RedirectStandardError = redirect;
            var output = new CommandOutput();
            using (var process = new Process { StartInfo = startInfo })
            {
                var error = new StringBuilder();
                if (redirect)
                {
                    // Standard error is read on its own thread so that neither pipe fills up and blocks the program.
                    process.ErrorDataReceived += (sender, e) => { if (e.Data != null) error.AppendLine(e.Data); };
                }
                process.Start();
                if (redirect)
                {
                    process.BeginErrorReadLine();
                    output.Output = process.StandardOutput.ReadToEnd();
                }
                process.WaitForExit();
                output.Error = error.ToString();
            }
            if (output.Error.Length > 0)
                Logger4Net.Write(LogLevel.Debug, output.Error);
            return output.Output;
        }
    }
}
