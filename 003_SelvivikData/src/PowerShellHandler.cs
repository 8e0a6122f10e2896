/*
 * Runs a script on one shared PowerShell instance and returns either its output rendered as
 * trimmed text or the last error message it raised.
 */
using System.Management.Automation;
using System.Text;

namespace  Selvivik.Data
{
    public static class PowerShellHandler
    {
        /// <summary>
        /// Created once and reused by every call, so calls must not overlap; the command list is
        /// cleared before and after each script.
        /// </summary>
        private static readonly PowerShell _ps = PowerShell.Create();

        public static string Command(string script)
        {
            string errorMsg = string.Empty;
            _ps.Commands.Clear();
            _ps.AddScript(script);
            // Out-String renders the script's objects as formatted text, so psOutput holds
            // strings.
            _ps.AddCommand("Out-String");

            // Collect output
            var psOutput = new PSDataCollection<PSObject>();
            _ps.Streams.Error.DataAdded += (sender, e) =>
            {
                // Each new error overwrites errorMsg, so only the latest one is kept.
                errorMsg = ((PSDataCollection<ErrorRecord>)sender)[e.Index].ToString();
            };

            var asyncObject = _ps.BeginInvoke<PSObject, PSObject>(null, psOutput);

            // Wait for the asynchronous it to complete
            _ps.EndInvoke(asyncObject);

            StringBuilder stringBuilder = new StringBuilder();

            //Process/File Output
            foreach (PSObject output in psOutput)
            {
                stringBuilder.AppendLine(output.BaseObject.ToString());
            }

            // Remove the script and any added commands to the pipeline.
            _ps.Commands.Clear();

            // Any recorded error replaces the output entirely, even when the script also produced
            // output.
            if(!string.IsNullOrEmpty(errorMsg))
            {
                return errorMsg;
            }

            return stringBuilder.ToString() == null ? string.Empty : stringBuilder.ToString().Trim();
        }

    }
}
