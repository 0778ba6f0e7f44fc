/*
 * Runs the installer host in a child mono process against a throwaway home folder and target
 * folder, then checks what it left under the home's "Maf Fusion" folder. RunInstall builds the
 * command line, points HOME at the temporary home, and fails the test with the child's standard
 * error text when the exit code is not zero. The one test seeds a shipped Setup folder in the
 * target and a user's copy of one file in the home before the run. It deletes the whole temporary
 * root in finally, whether the run passed or failed.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace MafFusion.Tests
{
    public class InstallerTests
    {
        /// <summary>Runs the installer's host as the setup program would, with HOME (Mono's
        /// Personal folder) in a temporary folder.</summary>
        static void RunInstall(string home, string target)
        {
            // Both paths are wrapped in quotes so that a folder with spaces stays one argument;
            // standard error is redirected so that its text can become the assertion message.
            ProcessStartInfo start = new ProcessStartInfo("mono",
                "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "InstallExample.exe")
                + "\" \"" + target + "\"") { UseShellExecute = false, RedirectStandardError = true };
            start.EnvironmentVariables["HOME"] = home;
            // MONO_IOMAP=all asks Mono to map Windows-style separators and letter case, so the
            // host's backslash paths resolve on a case-sensitive file system.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(start))
            {
                process.WaitForExit();
                // The error text is read only after the process has exited, and it appears only
                // when the exit code is not zero.
                Assert.True(process.ExitCode == 0, process.StandardError.ReadToEnd());
            }
        }

        [Fact]
        public void InstallMakesTheFoldersAndCommitCopiesWithoutOverwriting()
        {
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string home = Path.Combine(root, "home"), target = Path.Combine(root, "target");
            string fusion = Path.Combine(home, "Maf Fusion");
            // b.set is present in both the target and the user's folder, while a.set is only in
            // the target, so a.set must be copied and b.set must keep the user's text.
            Directory.CreateDirectory(Path.Combine(target, "Setup"));
            File.WriteAllText(Path.Combine(target, "Setup", "a.set"), "shipped");
            File.WriteAllText(Path.Combine(target, "Setup", "b.set"), "shipped");
            Directory.CreateDirectory(Path.Combine(fusion, "Setup"));
            File.WriteAllText(Path.Combine(fusion, "Setup", "b.set"), "user's");
            try
            {
                RunInstall(home, target);

                // All four folders must exist after the install, and the folder's name serves as
                // the failure message.
                foreach (string folder in new[] { "Setup", "Data Log", "Csv Files", "Firmware Updates" })
                    Assert.True(Directory.Exists(Path.Combine(fusion, folder)), folder);
                Assert.Equal("shipped", File.ReadAllText(Path.Combine(fusion, "Setup", "a.set")));
                Assert.Equal("user's", File.ReadAllText(Path.Combine(fusion, "Setup", "b.set")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
