/*
 * Initializes AppKit, switches OneNoteServiceAccess into dev mode when the first argument starts
 * with "dev" in any case, then runs the app.
 */
using System;

using AppKit;

namespace Hello_Mac
{
    internal static class MainClass
    {
        static void Main(string[] args)
        {
            NSApplication.Init();

            OneNoteServiceAccess.IsDevEnvironment = args != null
                                                    && args.Length != 0
                                                    && args[0].StartsWith("dev", StringComparison.OrdinalIgnoreCase);

            NSApplication.Main(args);
        }
    }
}
