using System;

namespace ZALVETIA.Essentials
{
    /// <summary>
    /// Reads parameters from the process's command line, written "-name value" or "-name=value".
    /// </summary>
    public static class CommandLineHelper
    {
        /// <summary>
        /// Sets <paramref name="value"/> to the parameter's value and returns true if the command line
        /// holds the parameter (names ignore case); leaves it as it was otherwise.
        /// </summary>
        public static bool GetParam(string name, ref string value)
        {
            var args = Environment.GetCommandLineArgs();
            for (var i = 1; i < args.Length; i++)
            {
                if (!args[i].StartsWith("-"))
                    continue;
                var arg = args[i].TrimStart('-');
                if (arg.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    value = i + 1 < args.Length ? args[i + 1] : "";
                    return true;
                }
                if (arg.StartsWith(name + "=", StringComparison.OrdinalIgnoreCase))
                {
                    value = arg.Substring(name.Length + 1);
                    return true;
                }
            }
            return false;
        }
    }
}
