using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;

namespace MafFusionInstallClass
{
    /// <summary>
    /// Does the setup program's part: gives InstallerMafFusion the install folder as DP_TargetDir
    /// (with its trailing separator), then calls Install and Commit with the saved state.
    /// Usage: InstallExample.exe TARGET_FOLDER
    /// </summary>
    static class InstallExample
    {
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("Usage: InstallExample.exe TARGET_FOLDER");
                return 2;
            }
            InstallerMafFusion installer = new InstallerMafFusion { Context = new InstallContext() };
            string target = Path.GetFullPath(args[0]).TrimEnd(Path.DirectorySeparatorChar);
            installer.Context.Parameters["DP_TargetDir"] = target + Path.DirectorySeparatorChar;
            Hashtable state = new Hashtable();
            installer.Install(state);
            installer.Commit(state);
            Console.WriteLine("Installed into " + Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            return 0;
        }
    }
}
