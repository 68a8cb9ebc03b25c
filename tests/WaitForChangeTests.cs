/*
 * Runs the built WaitForChange.dll as a separate dotnet process inside a fresh temporary
 * directory, changes files or writes to its standard input while it waits, then checks its exit
 * code and output. Every test goes through Run, which acts after a fixed delay and fails if the
 * process outlives its time limit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace WaitForChange
{
    public class WaitForChangeTests
    {
        /// <summary>
        /// xUnit builds a new class instance per test, so each test gets its own empty directory.
        /// </summary>
        private readonly string dir = Directory.CreateTempSubdirectory().FullName;

        // Starts the program in dir with standard input kept open, gives it time to set up its
        // watchers, then does touch and waits for the program to end.
        private Process Run(Action<Process> touch, params string[] args)
        {
            string program = Path.Combine(AppContext.BaseDirectory, "WaitForChange.dll");
            ProcessStartInfo info = new ProcessStartInfo("dotnet", args.Prepend(program));
            info.WorkingDirectory = dir;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            Process process = Process.Start(info);
            // Any change made before setup finishes may go unseen.
            Thread.Sleep(5000);
            touch(process);
            if (!process.WaitForExit(30000))
            {
                // Killing before failing keeps a hung process from outliving the test.
                process.Kill();
                Assert.Fail("still waiting");
            }
            return process;
        }

        [Fact]
        public void NoArgumentsPrintsUsage()
        {
            Process process = Run(p => { });
            Assert.StartsWith("Usage:", process.StandardOutput.ReadToEnd());
            Assert.Equal(0, process.ExitCode);
        }

        [Fact]
        public void WritingTheNthFileExits3NMinus2()
        {
            string b = Path.Combine(dir, "b");
            File.WriteAllText(Path.Combine(dir, "a"), "");
            File.WriteAllText(b, "");
            // Per the name's 3N-2: writing b (N=2) gives 4, writing a (N=1) gives 1.
            Assert.Equal(4, Run(p => File.AppendAllText(b, "x"), "a", b).ExitCode);
            Assert.Equal(1, Run(p => File.AppendAllText(Path.Combine(dir, "a"), "x"), "a", b).ExitCode);
        }

        [Fact]
        public void CreatingAndDeletingTheSecondFileExit5And6()
        {
            string b = Path.Combine(dir, "b");
            Assert.Equal(5, Run(p => File.Create(b).Dispose(), "a", b).ExitCode);
            // This run relies on the file the previous run created.
            Assert.Equal(6, Run(p => File.Delete(b), "a", b).ExitCode);
        }

        [Fact]
        public void ALineOnStandardInputExits0()
        {
            Assert.Equal(0, Run(p => p.StandardInput.WriteLine(), "a").ExitCode);
        }
    }
}
