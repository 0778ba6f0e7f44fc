/*
 * Custom setup actions for a Windows installer package: Install records the install target
 * directory in the saved state and creates a "Maf Fusion" folder tree under the user's Documents
 * folder, and Commit copies files from matching subfolders of the target directory into that tree.
 * Commit depends on Install having run first, because it reads the "TargetDir" entry that Install
 * stored. Rollback and Uninstall only defer to the base Installer, so created folders and copied
 * files stay in place.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;

namespace MafFusionInstallClass
{
    [RunInstaller(true)]
    public partial class InstallerMafFusion : Installer
    {
        public InstallerMafFusion()
        {
            InitializeComponent();
        }

        protected override void OnAfterInstall(IDictionary savedState)
        {
            base.OnAfterInstall(savedState);
        }
        
        public override void Install(IDictionary stateSaver)        // Install method
        {
            base.Install(stateSaver);
            // The saved state is how the target directory reaches Commit; if the DP_TargetDir
            // parameter is missing, ToString is called on null and the install fails.
            stateSaver.Add("TargetDir", Context.Parameters["DP_TargetDir"].ToString());

            /************************ Create the Folders ************************/
            // folders go into the user's Documents folder
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            // create Maf Fusion subdirectory
            string newFolderName = path + "\\Maf Fusion";
            if (!Directory.Exists(newFolderName))
            {
                Directory.CreateDirectory(newFolderName);
            }


            // Setup Folder
            string dataPath = path + "\\Maf Fusion\\Setup";
            // The parent Maf Fusion folder is created just above, though CreateDirectory would
            // also create any missing parent on its own.
            if (!Directory.Exists(dataPath))
            {
                Directory.CreateDirectory(dataPath);
            }

            //  Data Log Folder
            dataPath = path + "\\Maf Fusion\\Data Log";
            if (!Directory.Exists(dataPath))
            {
                Directory.CreateDirectory(dataPath);
            }

            //  CSV Files Folder
            dataPath = path + "\\Maf Fusion\\Csv Files";
            if (!Directory.Exists(dataPath))
            {
                Directory.CreateDirectory(dataPath);
            }

            //  Firmware Updates Folder
            dataPath = path + "\\Maf Fusion\\Firmware Updates";
            if (!Directory.Exists(dataPath))
            {
                Directory.CreateDirectory(dataPath);
            }
        }
        
        public override void Commit(IDictionary savedState)     // Commit method
        {
            base.Commit(savedState);

            string sourcePath = savedState["TargetDir"].ToString();
            // The name is appended with no separator, so it forms a subfolder path only when
            // TargetDir ends with a backslash, e.g. "C:\App\" gives "C:\App\CSV Files".
            sourcePath = sourcePath + "CSV Files";

            // copy stuffs
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Maf Fusion\\Csv Files";

            // If either folder is absent the copy is skipped silently, and the commit does not
            // fail.
            if (Directory.Exists(sourcePath) && Directory.Exists(path))
            {
                Copy(sourcePath, path);
            }

            // Setup Folder
            sourcePath = savedState["TargetDir"].ToString();
            sourcePath = sourcePath + "Setup";

            // copy stuffs
            path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Maf Fusion\\Setup";

            if (Directory.Exists(sourcePath) && Directory.Exists(path))
            {
                Copy(sourcePath, path);
            }

            // Firmware Updates Folder
            sourcePath = savedState["TargetDir"].ToString();
            sourcePath = sourcePath + "Firmware Updates";

            // copy stuffs
            path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Maf Fusion\\Firmware Updates";

            if (Directory.Exists(sourcePath) && Directory.Exists(path))
            {
                Copy(sourcePath, path);
            }
        }

        public override void Rollback(IDictionary savedState)   // Rollback method
        {
            base.Rollback(savedState);
        }

        public override void Uninstall(IDictionary savedState)  // Uninstall method
        {
            base.Uninstall(savedState);
        }

        /// <summary>
        /// Copies only the top-level files of sourceDir without walking subfolders, and skips any
        /// file whose name already exists in targetDir, so existing files are never overwritten.
        /// </summary>
        private void Copy(string sourceDir, string targetDir)
        {
            // Creates targetDir only if it is absent; every caller has already checked that it
            // exists, so for them this call changes nothing.
            Directory.CreateDirectory(targetDir);

            foreach (var file in Directory.GetFiles(sourceDir))
            {
                if (!File.Exists(Path.Combine(targetDir, Path.GetFileName(file))))
                {
                    File.Copy(file, Path.Combine(targetDir, Path.GetFileName(file)));
                }
            }
        }
    }
}
