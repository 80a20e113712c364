// Stand-in for the IO Libraries' IoRegistry: the IO Libraries' install folder is taken to be the folder
// that holds the running program, where the build puts the stand-ins of the driver template and driver files.
using System;

namespace Agilent.TMFramework.Connectivity
{
    public static class IoRegistry
    {
        // Ends in a backslash on Windows.
        public static string IolsInstallDir
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }
    }
}
