using System;
using System.Runtime.InteropServices;
using Xunit.Runner.InProc.SystemConsole;

namespace DalsaLor.Tests
{
    /// <summary>
    /// xunit's entry point, ended with _exit: Mono at times aborts while it shuts down after the run.
    /// </summary>
    static class Program
    {
        [DllImport("libc")]
        static extern void _exit(int status);

        static int Main(string[] args)
        {
            int result = ConsoleRunner.Run(args).GetAwaiter().GetResult();
            Console.Out.Flush();
            _exit(result);
            return result;
        }
    }
}
