using System.Diagnostics;

namespace ModularDriverWizard
{
    /// <summary>
    /// Restarts the computer, so that an added registry entry or an installed driver takes effect.
    /// </summary>
    static class SystemRebooter
    {
        public static void RebootNow()
        {
            // /r asks for a restart and /t 0 gives it no countdown.
            Process.Start("shutdown.exe", "/r /t 0");
        }
    }
}
