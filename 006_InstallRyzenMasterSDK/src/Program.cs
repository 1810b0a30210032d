using System;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.IO;
using System.ServiceProcess;

namespace InstallRyzenMasterSDK
{
    class Program
    {
        [DllImport("GetProductdll.dll")]
        public static extern int GetProductID_PCI();

        /// <summary>
        /// Folder of the running executable; CopyFileToFolder copies from here.
        /// </summary>
        private static string strCurrentPath = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
        private static string targetDirectory = @"C:\Program Files (x86)\ControlCenter\DCHU\";
        private static string[] fileEntries = null;

        const int SW_HIDE = 0;
        const int SW_SHOW = 5;

        [DllImport("kernel32.dll")]
        static extern IntPtr GetConsoleWindow();

        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        static void Main(string[] args)
        {
           
            //hide cmd windows
            var hwnd = GetConsoleWindow();
            ShowWindow(hwnd, SW_HIDE);

            //Get Productid
            if (IsSupportRyzenMaster())
            {
                // GetDevices lists driver services only, and the name test is a case-insensitive
                // substring match.
                ServiceController[] serviceController = ServiceController.GetDevices();
                bool AMD_Ryzen = false;
                foreach (ServiceController _service in serviceController) {
                    if (_service.ServiceName.ToLower().Contains("amdryzenmasterdriverv16"))
                    {
                        AMD_Ryzen = true;
                        DebugLog.WriteDbgLog2Outlog("InstallRyzenMasterSDK, AMD Service AMDRyzenMasterDriverV16 exist. status=" + _service.Status.ToString());
                        break;
                    }
                }
                byte[] myInstallVer = new byte[4];
                // Bytes 0 to 3 hold major, minor, build and revision in that order. The native
                // status is ignored, so a read that returns nothing leaves 0.0.0.0.
                DCHU.ReadAppSettings(0, 40, 4, ref myInstallVer[0]);//從 installer 讀取現有已安裝 SDK的Version
                DebugLog.WriteDbgLog2Outlog("InstallRyzenMasterSDK, AMD Ryzen Master Driver Installed Version:" + myInstallVer[0].ToString() + "." + myInstallVer[1].ToString() + "." + myInstallVer[2].ToString() + "." + myInstallVer[3].ToString());
                int major = 1; 
                int minor = 6;
                int build = 0;
                int revision = 0;

                Version myCurrentVer = new Version(major,minor,build,revision);
                // Each part is a byte from 0 to 255, so the Version constructor never rejects
                // them.
                Version myInstallVersion = new Version(myInstallVer[0], myInstallVer[1], myInstallVer[2], myInstallVer[3]);

                if (myInstallVersion < myCurrentVer && !AMD_Ryzen)
               {
                    if (!System.IO.Directory.Exists(targetDirectory))
                    {
                        System.IO.Directory.CreateDirectory(targetDirectory);
                    }
                    // Listed once, before any copy, so every missing-file check tests the same
                    // snapshot.
                    fileEntries = System.IO.Directory.GetFiles(targetDirectory);
                    CopyFileIfMissing(fileEntries, "AMDRyzenMasterDriver.inf");
                    CopyFileIfMissing(fileEntries, "AMDRyzenMasterDriver.sys");
                    CopyFileIfMissing(fileEntries, "Device.dll");
                    CopyFileIfMissing(fileEntries, "Platform.dll");
                    CopyFileIfMissing(fileEntries, "DriverUtility.bat");
                   
                    // This process does not start DriverUtility.bat; it only writes the batch
                    // file's path with -i into a PowerBiosServerLog entry, and that entry is
                    // dropped if the log does not exist.
                    DebugLog.WriteDbgLog2Inlog("w_arg254^"+ targetDirectory+"DriverUtility.bat -i");
                    //目前版本為1.6
                    myInstallVer[0] = Convert.ToByte(major); 
                    myInstallVer[1] = Convert.ToByte(minor); 
                    myInstallVer[2] = Convert.ToByte(build); 
                    myInstallVer[3] = Convert.ToByte(revision); 
                    // Reached only if every copy above succeeded; a copy exception ends Main first
                    // and leaves the stored version unchanged, so the next run tries again.
                    DCHU.WriteAppSettings(0, 40, 4, ref myInstallVer[0]);
                    DebugLog.WriteDbgLog2Outlog("InstallRyzenMasterSDK, install AMD Ryzen Master Driver done, Version:" + myInstallVer[0].ToString() + "." + myInstallVer[1].ToString() + "." + myInstallVer[2].ToString() + "." + myInstallVer[3].ToString());
                }
            }
            else {
                DebugLog.WriteDbgLog2Outlog("InstallRyzenMasterSDK, IsSupportRyzenMaster = false.");
            }
        }

        /// <summary>
        /// Returns true only for the single ID in AMD_Desktop.Support_RyzenMaster_AMD; every other
        /// value returns false.
        /// </summary>
        private static bool IsSupportRyzenMaster()
        {
            int ProductId = Program.GetProductID_PCI();
            switch (ProductId)
            {
                case (int)AMD_Desktop.Support_RyzenMaster_AMD.NH5xAx: //#NH5xAx
                    return true;
                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// Matches by case-insensitive substring on full paths, so a file such as Device.dll.bak
        /// also counts as present and prevents the copy.
        /// </summary>
        private static void CopyFileIfMissing(string[] allFiles, string fileName)
        {

            for (int i = 0; i < allFiles.Length; i++)
            {
                if (allFiles[i].ToLower().Contains(fileName.ToLower()))
                    return;
            }

            CopyFileToFolder(fileName, targetDirectory);

        }

        private static void CopyFileToFolder(string fileName, string targetDirectory)
        {
            // Overwrites any existing target; a missing source file throws, and nothing here
            // catches it.
            File.Copy(Path.Combine(strCurrentPath, fileName), Path.Combine(targetDirectory, fileName), true);
        }
    }
}
