/*
 * Reaches the installer service's internal logging and command-running methods by reflection on
 * the BiValidatorCustomInstaller assembly. It checks what each one leaves behind: a log line in a
 * file beside the assembly, and a process call that must return. The nested types are found by
 * their CLR names, in which "+" separates the outer class from the nested one.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

namespace Selvivik.Tests
{
    public class CustomServiceLogTests
    {
        [Fact]
        public void WriteToLog_AppendsATimestampedLineToTheDaysInfoLogBesideTheExe()
        {
            // CustomService is internal to the service program, so its log writer is reached by name.
            var program = Assembly.Load("BiValidatorCustomInstaller");
            var log = program.GetType("BiValidatorCustomInstaller.CustomService+ErrorLogReporting");
            var info = Enum.Parse(program.GetType("BiValidatorCustomInstaller.CustomService+CustomLogLevel"), "Info");
            var message = "log rule " + Guid.NewGuid();

            // WriteToLog is static, so it is invoked with a null target. The Guid in the message
            // lets the line be told apart from lines that earlier runs wrote.
            var written = (bool)log.GetMethod("WriteToLog").Invoke(null, new[] { info, message });

            Assert.True(written);
            var line = Directory.GetFiles(Path.GetDirectoryName(program.Location), "InfoLog_*.txt")
                .SelectMany(File.ReadAllLines).Single(l => l.Contains(message));
            // The expected line is a date of two, two and four digits, then the time, a space, a
            // tab and the message.
            Assert.Matches(new Regex(@"^\d\d-\d\d-\d{4} \d\d:\d\d:\d\d \t" + message + "$"), line);
        }

        [Fact]
        public void ExecuteCommand_ReturnsWhenTheScriptWritesMuchToItsErrorStream()
        {
            // An install script writing more to its error stream than a pipe holds.
            var service = Assembly.Load("BiValidatorCustomInstaller").GetType("BiValidatorCustomInstaller.CustomService");
            var execute = service.GetMethod("ExecuteCommand", BindingFlags.NonPublic | BindingFlags.Static);
            // The shell prints 100 lines of 1000 zero-padded digits each, about 100 KB, to its
            // error stream.
            var run = System.Threading.Tasks.Task.Run(() => execute.Invoke(null, new object[] { "sh", "-c \"printf '%01000d\\n' $(seq 100) >&2\"", null, true }));

            // Wait returns false after 30 seconds if the call has not returned, which bounds a
            // hang.
            Assert.True(run.Wait(TimeSpan.FromSeconds(30)));
        }
    }
}
