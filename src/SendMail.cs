/*
 * Emails a disk-usage report built from the drives returned by Drives.GetReadyDrives. One line per
 * drive is appended to the configured body. The SMTP and message fields are taken by position from
 * Config.ReadConfig. Only the send itself is guarded, and its failure is printed instead of
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;

namespace Config
{
    class SendMail
    {
        List<string> mail;

        /// <summary>
        /// Fails with an index error if config.ini has fewer than ten lines.
        /// </summary>
        public void Send(Config cfg)
        {
            List<DriveInfo> drives = Drives.GetReadyDrives();
            string body = "";
            foreach (DriveInfo drive in drives)
            {
                // Integer arithmetic truncates the results. A 500 GB drive with 125 GB free
                // reports 75% full, and sizes are shown in whole MiB after dividing by 1048576.
                body += String.Format("\nDisk is {0}% full. {1} MB of {2} MB remaining on drive {3}\n", ((drive.TotalSize - drive.AvailableFreeSpace) * 100 / drive.TotalSize), (drive.AvailableFreeSpace / (1024 * 1024)), (drive.TotalSize / (1024 * 1024)), drive.Name);
            }

            mail = cfg.ReadConfig();
            MailMessage message = new MailMessage();
            // Indices 5 to 9 are From, To, Subject, Body and IsBodyHtml, in the order of the
            // default config.ini.
            message.From = new MailAddress(mail[5]);
            message.To.Add(mail[6]);
            message.Subject = mail[7];
            message.Body = mail[8] + body;
            message.IsBodyHtml = Convert.ToBoolean(mail[9]);

            SmtpClient smtpClient = new SmtpClient();
            // An empty Port or boolean value makes Convert throw FormatException here, outside the
            // try, so nothing is sent.
            smtpClient.Port = Convert.ToInt32(mail[0]);
            smtpClient.Host = mail[1];
            smtpClient.EnableSsl = Convert.ToBoolean(mail[2]);
            smtpClient.Credentials = new System.Net.NetworkCredential(mail[3], mail[4]);

            try
            {
                smtpClient.Send(message);
            }
            catch (Exception ex)
            {
                // Because the exception is caught, the disposal below still runs after a failed
                // send.
                Console.WriteLine(ex.Message);
            }
            smtpClient.Dispose();
            message.Dispose();

        }
    }
}
