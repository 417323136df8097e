using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using netDumbster.smtp;
using Xunit;

namespace Config
{
    /// <summary>
    /// One class, so the tests that point Config at temp files never run side by side.
    /// </summary>
    public class ConfigTests
    {
        static void WithFiles(string config, string drives, Action action)
        {
            // Keep the real paths so the finally block can point Config back at them for the other
            // tests.
            string appFile = Config.appFile;
            string appFileDrives = Config.appFileDrives;
            Config.appFile = Path.GetTempFileName();
            Config.appFileDrives = Path.GetTempFileName();
            try
            {
                // Config reads the temp files in place of the real ones while the action runs.
                File.WriteAllText(Config.appFile, config);
                File.WriteAllText(Config.appFileDrives, drives);
                action();
            }
            finally
            {
                // Delete while the fields still name the temp files; after the restore they would
                // name the real ones.
                File.Delete(Config.appFile);
                File.Delete(Config.appFileDrives);
                Config.appFile = appFile;
                Config.appFileDrives = appFileDrives;
            }
        }

        static string MailConfig(int port)
        {
            return "Port=" + port + "\nHost=127.0.0.1\nEnableSSL=False\nmailAddress=checker@example.com\npassword=secret\n"
                + "From=checker@example.com\nTo=admin@example.com\nSubject=Disk report\nBody=Hello|All drives:\nIsBodyHtml=True";
        }

        [Fact]
        public void FirstRunCreatesConfigAndDrivesFiles()
        {
            // Uses the default paths, not WithFiles, so it checks the files that exist at those
            // paths.
            Assert.True(File.Exists(Config.appFile));
            Assert.True(File.Exists(Config.appFileDrives));
            string[] keys = File.ReadAllLines(Config.appFile).Select(line => line.Split('=')[0]).ToArray();
            Assert.Equal(new[] { "Port", "Host", "EnableSSL", "mailAddress", "password", "From", "To", "Subject", "Body", "IsBodyHtml" }, keys);
            foreach (string line in File.ReadAllLines(Config.appFileDrives).Where(line => line != ""))
            {
                // Each non-empty drive line must be a path, a bar and a number, such as "/|0".
                Assert.Matches(@"^.+\|\d+$", line);
            }
        }

        [Fact]
        public void SendMailsReportOfReadyListedDrives()
        {
            using (SimpleSmtpServer server = SimpleSmtpServer.Start())
            {
                // The blank line, /proc and the missing folder are listed too, yet only "/" may
                // appear in the report.
                WithFiles(MailConfig(server.Configuration.Port), "/|0\n\n/proc|0\n/no/such/folder|0\n",
                    () => new SendMail().Send(new Config()));

                SmtpMessage mail = Assert.Single(server.ReceivedEmail);
                Assert.Equal("checker@example.com", mail.FromAddress.Address);
                Assert.Equal("admin@example.com", Assert.Single(mail.ToAddresses).Address);
                Assert.Equal("Disk report", mail.Subject);
                Assert.Contains("Content-Type: text/html", mail.Data);
                string body = mail.MessageParts[0].BodyData;
                // The bar in Body is expected to arrive as a line break.
                Assert.StartsWith("Hello" + Environment.NewLine + "All drives:", body);
                // Size in MB, e.g. 1073741824 bytes / 1048576 = 1024 MB.
                long total = new DriveInfo("/").TotalSize / (1024 * 1024);
                string[] reports = body.Split('\n').Where(line => line.Contains("Disk is")).ToArray();
                Assert.Matches(@"^Disk is \d+% full\. \d+ MB of " + total + @" MB remaining on drive /\r?$", Assert.Single(reports));
            }
        }

        [Fact]
        public void FailedSendIsPrintedAndNotThrown()
        {
            // Take a free port and close it again, so the send finds nothing listening there.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                WithFiles(MailConfig(port), "/|0\n", () => new SendMail().Send(new Config()));
            }
            finally
            {
                Console.SetOut(console);
            }

            // The failure must reach the console instead of escaping as an exception.
            Assert.Contains("Failure sending mail", output.ToString());
        }

        [Fact]
        public void ReadConfigKeepsValueAfterFirstEqualsAndTurnsBarsIntoLineBreaks()
        {
            // "a=b" keeps its second '=', a line without '=' comes back whole, and the bar becomes
            // a line break.
            WithFiles("Key=a=b\nno equals\nBody=one|two", "", () =>
                Assert.Equal(new[] { "a=b", "no equals", "one" + Environment.NewLine + "two" }, new Config().ReadConfig()));
        }
    }
}
