/*
 * Reports facts about the running app from its own assembly and base folder: the name with a short
 * version, the folder it runs from, and the names of the assemblies it references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Hello_Mac
{
    public static class MacUtils
    {
        static Assembly App => typeof(MacUtils).Assembly;

        /// <summary>
        /// The app's name and version, for example "HelloMac version 1.0.0".
        /// </summary>
        public static string GetAppVersionInfo()
        {
            return App.GetName().Name + " version " + App.GetName().Version.ToString(3);
        }

        public static string GetCurrentAppLocation()
        {
            return AppContext.BaseDirectory;
        }

        public static List<string> GetReferencedAssemblies()
        {
            return App.GetReferencedAssemblies().Select(a => a.Name).ToList();
        }
    }
}
