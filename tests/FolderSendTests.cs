/*
 * Runs FolderSend.EmptyFolder over JPEGs drawn into UnhandledFiles and asserts where each file
 * ends up. The tests cover shared-folder mode, a locked file, SFTP mode (where the Chilkat Global
 * stub refuses every unlock code) and the web shop uploading to a local pyftpdlib FTP server. Each
 * test starts from the fresh folders and settings of TestFolders and runs one pass, or two in the
 * web shop test.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using AlraVio.Properties;
using Xunit;

namespace AlraVio.Tests
{
    public class FolderSendTests : TestFolders
    {
        [Fact]
        public void SharedFolderMode_BacksUpResizesAndMovesToRemoteFolder()
        {
            DrawJpeg(Path.Combine(Settings.Default.UnhandledFiles, "Foto1.jpg"), 400, 300);
            // Taken before the pass, so the check below can show that HandledFiles keeps the
            // original, unresized photo.
            long original = new FileInfo(Path.Combine(Settings.Default.UnhandledFiles, "Foto1.jpg")).Length;
            // "Overførsel af:\n" and this name pass the tray text's 63 characters.
            string longName = "Bryllup_Hansen_Jensen_Kirken_Ceremoni_Portraet_001.jpg";
            DrawJpeg(Path.Combine(Settings.Default.UnhandledFiles, longName), 400, 300);

            new FolderSend().EmptyFolder();

            Assert.Empty(Directory.GetFiles(Settings.Default.UnhandledFiles));
            Assert.Equal(original, new FileInfo(Path.Combine(Settings.Default.HandledFiles, "Foto1.jpg")).Length);
            using (Image sent = Image.FromFile(Path.Combine(Settings.Default.RemoteFolder, "Foto1.jpg")))
            {
                // With KeepAspectRatio false, the 400 by 300 drawing becomes Width_Hi by High_Hi
                // from TestFolders, 1600 by 1200.
                Assert.Equal(new Size(1600, 1200), sent.Size);
            }
            Assert.True(File.Exists(Path.Combine(Settings.Default.RemoteFolder, longName)));
        }

        [Fact]
        public void LockedFile_IsReportedAndLeft_WhileTheNextIsSent()
        {
            string locked = DrawJpeg(Path.Combine(Settings.Default.UnhandledFiles, "A_laast.jpg"), 400, 300);
            DrawJpeg(Path.Combine(Settings.Default.UnhandledFiles, "B.jpg"), 400, 300);
            // FileShare.None makes every other open of the file fail until this block ends, so the
            // whole pass runs against the lock.
            using (File.Open(locked, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                // Runs on a task, so a pass that hangs on the lock fails the test after 30 seconds
                // rather than blocking the run.
                System.Threading.Tasks.Task pass = System.Threading.Tasks.Task.Run(() => new FolderSend().EmptyFolder());
                Assert.True(pass.Wait(TimeSpan.FromSeconds(30)));
            }
            Assert.True(File.Exists(locked));
            Assert.True(File.Exists(Path.Combine(Settings.Default.RemoteFolder, "B.jpg")));
        }

        [Fact]
        public void SftpMode_LogsAttemptAndUnlockRefusal_AndMovesPhotoToErrorFolder()
        {
            // The log is in the current directory; deleting it first, which does not throw when it
            // is missing, makes log[0] a line from this pass.
            File.Delete("JMAsFTP.log");
            Settings.Default.DSMhosting = true;
            Settings.Default.RemoteFolder = "/upload";
            DrawJpeg(Path.Combine(Settings.Default.UnhandledFiles, "Foto2.jpg"), 400, 300);

            new FolderSend().EmptyFolder();

            string[] log = File.ReadAllLines("JMAsFTP.log");
            // The line carries server and user from TestFolders with the password masked, and the
            // remote path ends in the lower-cased file name, foto2.jpg under /upload.
            Assert.StartsWith("JMAsFTP localhost foto **** ", log[0]);
            Assert.EndsWith(" /upload/foto2.jpg", log[0]);
            Assert.StartsWith("Chilkat ftp unlock failed", log[1]);
            Assert.True(File.Exists(Path.Combine(Settings.Default.ErrorFolder, "Foto2.jpg")));
            Assert.Empty(Directory.GetFiles(Settings.Default.UnhandledFiles));
        }

        [Fact]
        public void WebShop_UploadsOverFtp_AndAFailedUploadEndsInErrorFolder()
        {
            string ftpRoot = Folder("ftproot");
            Directory.CreateDirectory(Path.Combine(ftpRoot, "shop"));
            Process ftp = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                "-m pyftpdlib -i 127.0.0.1 -p 21 -u webuser -P webpwd -w -d " + ftpRoot) { UseShellExecute = false });
            try
            {
                WaitForPort(21);
                Settings.Default.UseWebShop = true;
                Settings.Default.WebServer = "127.0.0.1";
                Settings.Default.WebRemoteFolder = "shop";
                Settings.Default.WebUser = "webuser";
                Settings.Default.WebPWD = "webpwd";
                DrawJpeg(Path.Combine(Settings.Default.UnhandledFiles, "Shop1.jpg"), 400, 300);

                new FolderSend().EmptyFolder();

                // The FTP copy is expected under a lower-cased name, while RemoteFolder keeps the
                // original Shop1.jpg.
                Assert.True(File.Exists(Path.Combine(ftpRoot, "shop", "shop1.jpg")));
                Assert.True(File.Exists(Path.Combine(Settings.Default.RemoteFolder, "Shop1.jpg")));

                Settings.Default.WebPWD = "forkert";
                Settings.Default.DSMhosting = true;
                DrawJpeg(Path.Combine(Settings.Default.UnhandledFiles, "Shop2.jpg"), 400, 300);

                new FolderSend().EmptyFolder();

                Assert.False(File.Exists(Path.Combine(ftpRoot, "shop", "shop2.jpg")));
                Assert.True(File.Exists(Path.Combine(Settings.Default.ErrorFolder, "Shop2.jpg")));
            }
            finally
            {
                // Runs even when an assertion fails, and waiting for the exit means the server no
                // longer holds port 21 when the next test starts.
                ftp.Kill();
                ftp.WaitForExit();
            }
        }

        /// <summary>
        /// Tries to connect up to 51 times, 100 ms apart, about five seconds in all, then rethrows
        /// the last SocketException.
        /// </summary>
        static void WaitForPort(int port)
        {
            for (int i = 0; ; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port)) return;
                }
                catch (SocketException)
                {
                    if (i == 50) throw;
                    Thread.Sleep(100);
                }
            }
        }
    }
}
