// The add-on's start as the client starts it: the exe attaches to the stand-in client, builds its
// menus and hooks its handlers, then carries out the user's actions until quit ends it. The menu offers the
// screens a user opens by themselves, not those that show only what their opener hands them.
using System.Diagnostics;
using System.IO;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Start
{
    public class StartTests
    {
        [Fact]
        public void TheStartedAddOnShowsItsMenuAndEndsOnQuit()
        {
            string exe = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "CylaLia.ProcessForce.UI.exe");
            var info = new ProcessStartInfo("mono", "\"" + exe + "\"")
            {
                WorkingDirectory = Path.GetDirectoryName(exe),
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            // The add-on's company database as tools/pg-start.sh makes it.
            info.EnvironmentVariables["SBO_DI_CONNECTION"] = "Host=127.0.0.1;Username=postgres;Database=sbo";
            using (Process process = Process.Start(info))
            {
                process.StandardInput.Write("menu DORBEFEN_MENU\nmenu DORBEFEN_NONE\nquit\n");
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000));

                Assert.Contains("MENU DORBEFEN_MENU: ", output);
                Assert.Contains("DORBEFEN_21 \"Shift\"", output);
                Assert.DoesNotContain("DORBEFEN_SEMI_CREA_RPT", output);
                Assert.Contains("ERROR: no menu DORBEFEN_NONE", output);
                Assert.Equal(0, process.ExitCode);
            }
        }
    }
}
