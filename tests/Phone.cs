using System;
using System.IO;
using ValreVo.App.Example;
using Xamarin.Essentials;

namespace ValreVo.Tests
{
    /// <summary>
    /// Runs the device console on a freshly installed app and returns what the device showed.
    /// </summary>
    static class Phone
    {
        public static string Run(string lines, params string[] options)
        {
            Preferences.Clear();
            SecureStorage.RemoveAll();
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(TextWriter.Synchronized(output));
            try
            {
                DeviceConsole.Run(options, new StringReader(lines));
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }
    }
}
