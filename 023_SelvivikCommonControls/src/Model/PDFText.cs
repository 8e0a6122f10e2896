/*
 * Gets the text of a PDF held in memory. The bytes are written to a file in the Temp folder under
 * the application directory, PDFDateParser.ReadTextFromPdf reads that file, and the file is then
 * deleted. Any failure is logged and the method returns an empty string. A private helper runs an
 * external command and returns its output.
 */
using System;
using System.Diagnostics;
using System.IO;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Common;

namespace Selvivik.CommonControls.Model
{
    public class PDFText
    {
        public static string GetTextFromPDF(Byte[] data)
        {
            var text = string.Empty;

            try
            {
                string tempDatafolder = Path.Combine(ConfigurationHelper.AppDirectory, "Temp");
                var extn = ".pdf";
                // A new GUID for each call keeps calls from writing to or deleting each other's
                // files.
                var guidFileName = Guid.NewGuid().ToString() + extn;

                var fullFileName = Path.Combine(tempDatafolder, guidFileName);
                if (!File.Exists(fullFileName))
                {
                    if (!Directory.Exists(tempDatafolder))
                    {
                        Directory.CreateDirectory(tempDatafolder);
                    }

                    using (FileStream stream = new FileStream(fullFileName, FileMode.Create, FileAccess.Write))
                    {
                        stream.Write(data, 0, data.Length);
                        stream.Close();
                    }
                }

                // This inner try ensures the file is deleted even when reading fails. The error
                // then reaches the outer catch, so the caller gets empty text.
                try
                {
                    text = PDFDateParser.ReadTextFromPdf(fullFileName);
                }
                finally
                {
                    if (File.Exists(fullFileName))
                    {
                        File.Delete(fullFileName);
                    }
                }

            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }


            return text;

        }

        private static string CompareTextCommand(string comamnd, string argument)
        {
            var output = string.Empty;
            try
            {
                // The command is wrapped in quotes so that a path containing spaces stays one
                // program name. The argument string is passed on unchanged.
                ProcessStartInfo processInfo = new ProcessStartInfo("\"" + comamnd + "\"", argument);
                output = RunCommands.GetCommandOutputSimple(processInfo, true);

            }
            catch (Exception exception)
            {
                // On failure the caller gets an empty string, the same result as a command that
                // printed nothing.
                output = string.Empty;
                Logger4Net.WriteException(exception);
            }
            return output;
        }
    }
}
