using System;

public static class CommandLineUtil
{
    /// <summary>
    /// The value after name on the command line, or null.
    /// </summary>
    public static string GetArg(string name)
    {
        string[] args = Environment.GetCommandLineArgs();

        for (int i = 0; i < args.Length - 1; i++)
        {
            if (args[i].Equals(name))
            {
                return args[i + 1];
            }
        }

        return null;
    }
}
