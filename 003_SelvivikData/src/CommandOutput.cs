/*
 * Holds a command's output text and error text, both starting as empty strings.
 */
namespace Selvivik.Data
{
    public class CommandOutput
    {
        public string Error { get; set; }
        public string Output { get; set; }

        public CommandOutput()
        {
            Error = "";
            Output = "";
        }
    }
}
