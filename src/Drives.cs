using System.Collections.Generic;
using System.IO;

namespace Config
{
    public class Drives
    {
        /// <summary>
        /// The drives listed in drives.ini, in file order, that are ready now and have a size;
        /// Linux reports /proc, /sys and the like as ready drives of 0 bytes.
        /// </summary>
        public static List<DriveInfo> GetReadyDrives()
        {
            List<DriveInfo> drives = new List<DriveInfo>();
            foreach (string[] entry in new Config().ReadDrivesConfig())
            {
                DriveInfo drive = new DriveInfo(entry[0]);
                if (drive.IsReady && drive.TotalSize > 0)
                {
                    drives.Add(drive);
                }
            }

            return drives;
        }
    }
}
