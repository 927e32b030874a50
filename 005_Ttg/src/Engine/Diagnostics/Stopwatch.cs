/*
 * Debug-only timer built on one shared System.Diagnostics.Stopwatch. Start records a label and
 * restarts the clock; Stop halts it and prints the label and elapsed milliseconds in a color that
 * grades the duration. Because the clock and label are static, a second Start restarts the single
 * measurement.
 */
using System;
using System.Diagnostics;

namespace Jalbebex.Ttg.Engine.Diagnostics
{
    public static class Stopwatch
    {
        private static readonly System.Diagnostics.Stopwatch stopwatch;
        private static string text;

        static Stopwatch()
        {
            stopwatch = new System.Diagnostics.Stopwatch();
        }

        [Conditional("DEBUG")]
        public static void Start(string processText = null)
        {
            text = processText;
            stopwatch.Reset();
            stopwatch.Start();
        }

        [Conditional("DEBUG")]
        public static void Stop()
        {
            stopwatch.Stop();

            long elapsedTime = stopwatch.ElapsedMilliseconds;
            ConsoleColor originalConsoleColor = Console.ForegroundColor;
            // The thresholds are inclusive: 5000 ms prints green, 7500 ms prints yellow and 10001
            // ms prints red.
            if (elapsedTime <= 5000)
            {
                Console.ForegroundColor = ConsoleColor.Green;
            }
            else if (elapsedTime <= 10000)
            {
                Console.ForegroundColor = ConsoleColor.Yellow;
            }
            else
            {
                Console.ForegroundColor = ConsoleColor.Red;
            }
            Console.WriteLine("{0}: {1} ms", text ?? "Elapsed time", elapsedTime);
            Console.ForegroundColor = originalConsoleColor;
        }
    }
}
