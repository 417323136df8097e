/*
 * Creates the settings folder and two files on first use, then reads them back as lists whose
 * meaning depends on line order. The static constructor runs before any instance exists, so both
 * files are present by the time ReadConfig or ReadDrivesConfig opens them. The settings file holds
 * key=value lines, and only the values are returned. The drive file holds one name|value line per
 * drive, and each line is returned split into its fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;

namespace Config
{
    public class Config
    {
        /// <summary>
        /// CommonApplicationData is machine-wide, so every user account on the machine reads the
        /// same two files.
        /// </summary>
        public static string appData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        public static string appFolder = appData + @"\DiskSpaceChecker";
        public static string appFile = appFolder + @"\config.ini";
        public static string appFileDrives = appFolder + @"\drives.ini";
        public static string[] drivesConfig;

        /// <summary>
        /// Existing files are never overwritten, so edited settings survive restarts.
        /// </summary>
        static Config()
        {
            if (!Directory.Exists(appFolder))
            {
                Directory.CreateDirectory(appFolder);
            }

            if (!File.Exists(appFile))
            {
                StreamWriter sw = new StreamWriter(appFile);
                // Callers index the values by position, so this key order defines the indices: 0
                // Port through 9 IsBodyHtml.
                sw.Write("Port=\r\nHost=\r\nEnableSSL=False\r\nmailAddress=\r\npassword=\r\nFrom=\r\nTo=\r\nSubject=\r\nBody=\r\nIsBodyHtml=False");
                sw.Close();
                sw.Dispose();
            }

            if (!File.Exists(appFileDrives))
            {
                StreamWriter sw = new StreamWriter(appFileDrives);
                DriveInfo[] allDrives = DriveInfo.GetDrives();
                foreach (DriveInfo d in allDrives)
                {
                    // The file is written only when absent, so a drive that is not ready at first
                    // run is never added later.
                    if (d.IsReady == true)
                    {
                        // Produces lines such as "C:\|0".
                        sw.WriteLine(d.Name + "|" + "0");
                    }
                }
                sw.Close();
                sw.Dispose();
            }
        }

        public List<string> ReadConfig()
        {
            List<string> fileConfig = new List<string>();
            StreamReader sr = new StreamReader(appFile);
            string fileLine;
            while (!sr.EndOfStream)
            {
                fileLine = sr.ReadLine();
                // Keeps the text after the first '=' and turns '|' into a line break, so
                // "Body=Hi|Bye" yields Hi and Bye on two lines. A line with no '=' gets IndexOf
                // -1, which becomes start index 0, so the whole line is kept.
                fileConfig.Add(fileLine.Substring(fileLine.IndexOf("=") + 1).Replace("|", Environment.NewLine));
            }
            
            sr.Close();
            sr.Dispose();

            return fileConfig;
        }

        public List<string[]> ReadDrivesConfig()
        {
            List<string[]> fileConfig = new List<string[]>();
            StreamReader sr = new StreamReader(appFileDrives);
            while (!sr.EndOfStream)
            {
                string fileLine = sr.ReadLine();
                // Skipping blank lines means a trailing newline adds no empty entry.
                if (fileLine != "")
                {
                    fileConfig.Add(fileLine.Split('|'));
                }
            }

            sr.Close();
            sr.Dispose();

            return fileConfig;
        }
    }
}
