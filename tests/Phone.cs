using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ValreVo.App.Example;
using Xamarin.Essentials;

namespace ValreVo.Tests
{
    /// <summary>
    /// Runs the device console on a freshly installed app and returns what the device showed.
    /// </summary>
    static class Phone
    {
        public static string Run(string lines, params string[] options) => Run(new StringReader(lines), options);

        public static string Run(TextReader input, params string[] options)
        {
            Preferences.Clear();
            SecureStorage.RemoveAll();
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(TextWriter.Synchronized(output));
            try
            {
                DeviceConsole.Run(options, input);
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        /// <summary>
        /// The lines the device printed that start with prefix, such as a tag.
        /// </summary>
        public static string[] Lines(string output, string prefix) => output.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith(prefix)).ToArray();
    }

    /// <summary>
    /// Console lines, with steps of the test's own between them: each runs when the console reaches it.
    /// </summary>
    class Script : TextReader
    {
        readonly Queue<object> steps;

        public Script(params object[] steps)
        {
            this.steps = new Queue<object>(steps);
        }

        public override string ReadLine()
        {
            while (steps.Count > 0 && steps.Peek() is Action step)
            {
                steps.Dequeue();
                step();
                Android.OS.Phone.WaitIdle();
            }
            return steps.Count > 0 ? (string)steps.Dequeue() : null;
        }
    }
}
