/*
 * Runs the built MultipleThreads.dll as a child process in a fresh temp folder with a rewritten
 * copy of the shipped config, expects exit code 0, then checks the statistics.txt it leaves there.
 * The helpers run in the order PrepareRunFolder, Start, AssertExitsWithZero, AssertStatistics, and
 * the last one deletes the folder. The final test calls Helper.StartWork in-process and changes
 * Config.DefaultConfig, which the whole test process shares.
 */
namespace MultipleThreads.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Threading;
    using Xunit;

    public class JobTests
    {
        /// <summary>
        /// The shipped config, with the work module read from the run folder itself.
        /// </summary>
        private static string PrepareRunFolder(string runModelName)
        {
            // A unique folder for each run keeps the tests' configs and statistics apart.
            string dir = Path.Combine(Path.GetTempPath(), "MultipleThreads.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "Config"));
            foreach (string file in new[] { "MultipleThreads.dll", "MultipleThreads.runtimeconfig.json", "Sunny.Lib.dll", "SampleWork.dll" })
            {
                File.Copy(Path.Combine(AppContext.BaseDirectory, file), Path.Combine(dir, file));
            }
            string config = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Config", "config.xml"));
            // Each replacement needs this exact text in the shipped config and silently does
            // nothing without it; FilePath "." loads SampleWork.dll from the folder it was copied
            // into.
            config = config.Replace(">Timed<", ">" + runModelName + "<").Replace("<MultipleThreadAmount>4<", "<MultipleThreadAmount>2<").Replace("<FilePath>plugins<", "<FilePath>.<");
            File.WriteAllText(Path.Combine(dir, "Config", "config.xml"), config);
            return dir;
        }

        /// <summary>
        /// Uses the Unix env tool, so the kill -INT sent in RunWithoutTimeLimitStopsOnCtrlC acts
        /// like Ctrl+C.
        /// </summary>
        private static Process Start(string dir)
        {
            // A process started from a background job may inherit SIGINT as ignored.
            ProcessStartInfo info = new ProcessStartInfo("env", "--default-signal=INT dotnet MultipleThreads.dll");
            info.WorkingDirectory = dir;
            return Process.Start(info);
        }

        private static void AssertExitsWithZero(Process process, string failure)
        {
            // A child still running after 60 seconds is killed, so it does not outlive the test.
            if (!process.WaitForExit(60000))
            {
                process.Kill();
                Assert.Fail(failure);
            }
            Assert.Equal(0, process.ExitCode);
        }

        private static void AssertStatistics(string dir, int threadAmount)
        {
            string statistics = File.ReadAllText(Path.Combine(dir, "statistics.txt"));
            Assert.Contains("ThreadAmount:" + threadAmount + "\r\n", statistics);
            Match counts = Regex.Match(statistics, @"success:(\d+), failed:(\d+)");
            Assert.True(int.Parse(counts.Groups[1].Value) > 0, statistics);
            Assert.Equal("0", counts.Groups[2].Value);
            // Reached only when every assertion passed, so a failed run keeps its folder.
            Directory.Delete(dir, true);
        }

        [Fact]
        public void TimedRunStopsByItselfAndAppendsStatistics()
        {
            string dir = PrepareRunFolder("Timed");
            using (Process process = Start(dir))
            {
                AssertExitsWithZero(process, "the timed run did not stop by itself");
            }
            AssertStatistics(dir, 2);
        }

        [Fact]
        public void RunWithoutTimeLimitStopsOnCtrlC()
        {
            string dir = PrepareRunFolder("UntilCtrlC");
            using (Process process = Start(dir))
            {
                // Still running after three seconds is taken as proof that this model has no time
                // limit.
                Thread.Sleep(3000);
                Assert.False(process.HasExited, "the run without time limit stopped by itself");
                Process.Start("kill", "-INT " + process.Id).WaitForExit();
                AssertExitsWithZero(process, "Ctrl+C did not stop the run");
            }
            // This model is expected to use one thread per processor, not the configured 2.
            AssertStatistics(dir, Environment.ProcessorCount);
        }

        [Fact]
        public void FailedCallsReturnFalseAndLogTheirCause()
        {
            string logPath = Path.Combine(AppContext.BaseDirectory, "log.txt");
            // Logger.DefaultFileLogger appends to log.txt in this base directory, so deleting it
            // first leaves only this test's entries.
            File.Delete(logPath);
            WorkInfo work = new WorkInfo { FilePath = ".", Module = "SampleWork.dll", ClassName = "SampleWork.Work", EntryMethod = "Run", MethodParameters = "42" };
            Config.DefaultConfig.SelectedWorkInfo = work;
            Assert.True(Helper.StartWork());

            work.MethodParameters = "7";
            Assert.False(Helper.StartWork());

            work.MethodParameters = "not a number";
            Assert.False(Helper.StartWork());
            // The runtime's own message is read rather than hardcoded, since its text can vary.
            string formatMessage = Assert.Throws<FormatException>(() => int.Parse("not a number")).Message;
            Assert.Contains(formatMessage, File.ReadAllText(logPath));

            work.ClassName = "SampleWork.Missing";
            Assert.False(Helper.StartWork());
            Assert.Contains("Could not find specified class: SampleWork.Missing", File.ReadAllText(logPath));

            work.ClassName = "SampleWork.Work";
            work.EntryMethod = "Missing";
            Assert.False(Helper.StartWork());
            Assert.Contains("Could not find method: Missing", File.ReadAllText(logPath));

            work.Module = "Missing.dll";
            // A missing module does not give false: the exception reaches the caller.
            Assert.Throws<FileNotFoundException>(() => Helper.StartWork());
        }
    }
}
