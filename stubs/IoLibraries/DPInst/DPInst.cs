// Stand-in for Microsoft's DPInst (Driver Package Installer), which installs the driver packages (.inf files)
// in the folder given with /PATH into Windows. It installs nothing: it names the .inf files in that folder and
// waits for Enter before it exits, so that the wizard's wait for it to finish can be seen. /LM is accepted.
using System;
using System.IO;

namespace DPInst
{
    class Program
    {
        static int Main(string[] args)
        {
            string path = null;
            for (int i = 0; i < args.Length; i++)
            {
                if ((String.Compare(args[i], "/PATH", true) == 0) && (i + 1 < args.Length))
                {
                    path = args[++i];
                }
            }
            if (path == null)
            {
                Console.WriteLine("DPInst stand-in: no /PATH <folder> was given.");
            }
            else if (!Directory.Exists(path))
            {
                Console.WriteLine(String.Format("DPInst stand-in: the folder {0} does not exist.", path));
            }
            else
            {
                Console.WriteLine(String.Format("DPInst stand-in: driver packages in {0}:", path));
                foreach (string infFile in Directory.GetFiles(path, "*.inf"))
                {
                    Console.WriteLine("    " + Path.GetFileName(infFile));
                }
                Console.WriteLine("Nothing is installed: this is a stand-in for DPInst.");
            }
            Console.WriteLine("Press Enter to exit.");
            Console.ReadLine();
            // Always returns 0, unlike DPInst, whose exit code packs install counts and failure
            // flags.
            return 0;
        }
    }
}
