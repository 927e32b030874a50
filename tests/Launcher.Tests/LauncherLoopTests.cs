/*
 * Drives LauncherLoop.Run with delegates that answer from queues and record each call. The
 * recorded sequence shows which program, window or restart each window result and exit code leads
 * to.
 */
using System.Collections.Generic;
using Jalbebex.Launcher.Core;
using Xunit;

namespace Launcher.Tests
{
    public class LauncherLoopTests
    {
        /// <summary>
        /// Window results and exit codes are taken from the queues in order. Dequeue on an empty
        /// queue throws, so a loop that asks for more than a test supplies fails that test.
        /// </summary>
        private static List<string> Run(Queue<string> windowResults, Queue<int> exitCodes)
        {
            var calls = new List<string>();
            LauncherLoop.Run(
                () =>
                {
                    calls.Add("window");
                    return windowResults.Dequeue();
                },
                (fileName, commandLine) =>
                {
                    // File name and command line are joined by a space, so an empty command line
                    // leaves a trailing space, as in "Ttg.exe ".
                    calls.Add(fileName + " " + commandLine);
                    return exitCodes.Dequeue();
                },
                () => calls.Add("restart"));
            return calls;
        }

        [Fact]
        public void ExitCodesOfTheProgramsChooseWhatRunsNext()
        {
            // Rescue restores an emergency backup and asks for TLH to Go, which restarts itself with Program.Restart(2),
            // then asks for Rescue (4), which returns to the launcher window (1); the window is closed.
            var calls = Run(new Queue<string>(new[] { "/e", null }), new Queue<int>(new[] { 2, 2, 4, 1 }));

            Assert.Equal(new[] { "window", "Rescue.exe /e", "Ttg.exe ", "Ttg.exe ", "Rescue.exe /e", "window" }, calls);
        }

        [Fact]
        public void WindowCommandLineGoesToTheMainProgramAndRestartEndsTheLoop()
        {
            var calls = Run(new Queue<string>(new[] { "/sync", "/m" }), new Queue<int>(new[] { 1, 8 }));

            // Exit code 1 from the main program returns to the window; 8 from Rescue calls
            // restart, and nothing runs after it.
            Assert.Equal(new[] { "window", "Ttg.exe /sync", "window", "Rescue.exe /m", "restart" }, calls);
        }

        [Fact]
        public void OtherExitCodeEndsTheLoop()
        {
            var calls = Run(new Queue<string>(new[] { string.Empty }), new Queue<int>(new[] { 0 }));

            // Exit code 0 ends the loop without reopening the window.
            Assert.Equal(new[] { "window", "Ttg.exe " }, calls);
        }
    }
}
