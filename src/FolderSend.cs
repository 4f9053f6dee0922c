/*
 * Sends every file waiting in the UnhandledFiles folder that matches FileFilter, one at a time,
 * from a list read once at the start of EmptyFolder. Each file is first opened to check that it
 * can be read. It is then copied into HandledFiles and resized. Next it goes to the web shop when
 * UseWebShop is set, and then either over SFTP (DSMhosting) or by a move into RemoteFolder. One
 * ValvabexFtpClient serves the whole pass, so the web shop result it keeps is what the SFTP step
 * later reads for the same file. An IOException from these steps sends the loop back to the same
 * file after a pause.
 */
using System;
using System.IO;
using System.Windows.Forms;
using AlraVio;
using AlraVio.Properties;
using System.Net;


namespace AlraVio
{
    class FolderSend
    {
        /// <summary>
        /// A new client is made on each EmptyFolder call, so the web shop result it holds never
        /// carries over from an earlier pass.
        /// </summary>
        ValvabexFtpClient MyFtpClient ;
        /// <summary>
        /// Counts files handled in the current pass; it is reset at the start of EmptyFolder and
        /// raised and lowered inside the loop.
        /// </summary>
        int FileCount = 0;
        static FolderSend()
        {

        }

        private SpinIcon MySpinIcon;

        public void Init(NotifyIcon Icon)
        {
        }

        /// <summary>
        /// Denne metode er kaldt, hvis der er filer i .Filagent
        /// Den overføre alle filer der matcher det indstillede filter.
        /// </summary>
        public void EmptyFolder()
        {
            // The file list is read once, so files that arrive during the loop wait for the next
            // Created event or the next pass.
            DirectoryInfo FolderInfo = new DirectoryInfo(AlraVio.Properties.Settings.Default.UnhandledFiles);
            FileSystemInfo[] Files = FolderInfo.GetFileSystemInfos(AlraVio.Properties.Settings.Default.FileFilter);

            // Web credentials are needed only when the web shop is used; the parameterless client
            // is enough for the SFTP and folder-move paths.
            if (AlraVio.Properties.Settings.Default.UseWebShop)
            {
                NetworkCredential ftpWebCredential = new NetworkCredential(
                Settings.Default.WebUser, Settings.Default.WebPWD);
                MyFtpClient = new ValvabexFtpClient(ftpWebCredential);
            }
            else
            {
                MyFtpClient = new ValvabexFtpClient();
            }

            MySpinIcon = new SpinIcon();
            FileCount = 0;
            // Counts failed attempts on the current file in a row; it is reset to 0 after a
            // success, when the file has gone, or after giving up, so each file gets its own full
            // count.
            int Tries = 0;
            for (int j=0; j<Files.Length;j++)    
            {
                FileCount++;
                PictureResize MyPictureResize = new PictureResize();

                // File.Open with only a FileMode asks for read/write access with no sharing. It
                // throws IOException while another process still holds the file, and the
                // IOException catch below handles that.
                try
                {
                    // Test at filen er tilgængelig læs
                    FileStream MyFileStream = 
                        File.Open(Files[j].FullName,FileMode.Open);
                    Program.MyMain.notifyIcon1.Text = TrayText("Overførsel af:\n" + Files[j].Name);
                    // The test stream is closed at once so that the copy, resize and move below
                    // can open the file.
                    MyFileStream.Dispose();

                    //Kopiere filen til vores egen backedu folder
                    if (File.Exists(AlraVio.Properties.Settings.Default.HandledFiles + "/" + Files[j].Name))
                    {
                        FileInfo FilInfoSource = new FileInfo(Files[j].FullName);
                        FileInfo FilInfoDest = new FileInfo(AlraVio.Properties.Settings.Default.HandledFiles + "/" + Files[j].Name);
                        // An existing backup is removed when the new file is over 200 bytes or at
                        // least as large as the backup. For example, a 150-byte file against a
                        // 300-byte backup keeps the backup, File.Copy then throws, and the catch
                        // below shows only a balloon.
                        if (FilInfoSource.Length >200 || FilInfoSource.Length >= FilInfoDest.Length)
                        {
                            File.Delete(AlraVio.Properties.Settings.Default.HandledFiles + "/" + Files[j].Name);
                        }
                    }
                    try
                    {
                        // File.Copy without overwrite fails when the target exists; the error is
                        // caught here so the resize and send still go ahead.
                        File.Copy(AlraVio.Properties.Settings.Default.UnhandledFiles + "/" + Files[j].Name,
                        AlraVio.Properties.Settings.Default.HandledFiles + "/" + Files[j].Name);

                    }
                    catch (IOException MyErr)
                    {
                        Program.MyMain.notifyIcon1.ShowBalloonTip(0, "Fejl", 
                            MyErr.Message, ToolTipIcon.Error);
                    }

                    //Omformater
                    Program.MyMain.notifyIcon1.Text = TrayText("Omformaterer:\n" + Files[j].Name);
                    // Runs after the copy above, so the backup in HandledFiles was taken from the
                    // file before this step.
                    MyPictureResize.Resize(Files[j].FullName);
                    MyPictureResize = null;

                    //Send til webshop, hvis det er aktiveret
                    Program.MyMain.notifyIcon1.Text = TrayText("Overfører:\n" + Files[j].Name);
                    if (AlraVio.Properties.Settings.Default.UseWebShop)
                    {
                        // The bool result is not read here; the client stores it, and SendFileSftp
                        // reads it to choose between deleting the file and moving it to the error
                        // folder.
                        MyFtpClient.SendFileToWeb(
                            Files[j].FullName,
                            Files[j].Name);
                    }

                    //Send til hovedFTP serveren
                    if (AlraVio.Properties.Settings.Default.DSMhosting)
                    {
                        // Brug Chilkat drivern. 
                            MyFtpClient.SendFileSftp(
                            Files[j].FullName,
                            Files[j].Name);
                    }
                    else
                    {
                        try
                        {
                            // Here RemoteFolder is a local or shared path. File.Move does not
                            // overwrite, so a file with the same name is deleted first.
                            if (File.Exists(AlraVio.Properties.Settings.Default.RemoteFolder + "\\" + Files[j].Name))
                            {
                                File.Delete(AlraVio.Properties.Settings.Default.RemoteFolder + "\\" + Files[j].Name);
                            }
                            File.Move(Files[j].FullName,
                                AlraVio.Properties.Settings.Default.RemoteFolder + "\\" + Files[j].Name);

                        }
                        catch (IOException MyErr)
                        {
                            Program.MyMain.notifyIcon1.ShowBalloonTip(0, "Fejl Move", 
                                MyErr.Message, ToolTipIcon.Error);
                        }
                    }
                    // Clears the count after a success so the next file starts from zero.
                    Tries = 0;
                }

                catch (IOException MyErr) //Fil ej kla læs/skriv fil, hvis filen ikke er klar
                {
                    // Undoes the increment at the top of the loop, so a file that is retried
                    // through j-- is still counted once.
                    FileCount--;     //til brug af Icon "gik i sig selv"
                    // A file still being written is tried again after a pause, ten times at most,
                    // then reported and left for the next pass; a file that is gone was sent by
                    // another pass.
                    if (!File.Exists(Files[j].FullName))
                    {
                        Tries = 0;
                    }
                    else if (++Tries < 10)
                    {
                        System.Threading.Thread.Sleep(500);
                        // Sends the loop back to the same index. With the limit of 10, a file is
                        // retried after 9 pauses of 500 ms, about 4.5 s in all, before the tenth
                        // failure is reported.
                        j--;            //Lukket prøver til at læse igen
                    }
                    else
                    {
                        Tries = 0;
                        Program.MyMain.notifyIcon1.ShowBalloonTip(0, "Fejl", MyErr.Message, ToolTipIcon.Error);
                    }
                }

                catch (Exception MyErr)
                {
                    // Any other error is shown along with its inner message, and the loop moves on
                    // to the next file without retrying.
                    Program.MyMain.notifyIcon1.ShowBalloonTip(0, "Fejl",
                        MyErr.Message + "\n" +  (MyErr.InnerException == null ? "" : MyErr.InnerException.Message),
                        ToolTipIcon.Error);
                }
            }
        }

        /// <summary>
        /// NotifyIcon.Text takes at most 63 characters, so a longer text is cut there.
        /// </summary>
        private static string TrayText(string Text)
        {
            return Text.Length > 63 ? Text.Substring(0, 63) : Text;
        }

        private void FileSend(object obj, EventArgs e)
        {
            FileCount--;
            if (FileCount == 0)
            {

            }
        }
    }
}
