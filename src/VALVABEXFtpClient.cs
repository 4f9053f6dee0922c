/*
 * Uploads one file at a time and then clears it from UnhandledFiles. Uploads go to the main server
 * over FTP through WebClient or over SFTP through Chilkat, and to a web shop FTP server.
 * SendFileToWeb stores its result in SendFileToWebOK, and SendFile and SendFileSftp read that flag
 * after their own upload, so for each file the web shop send must come first. A file whose sends
 * all succeed is deleted; otherwise it is moved to ErrorFolder. DosFtp and DosFtpKeyset go through
 * unlock, connect, authenticate, start SFTP, open, upload and close, log a failing step to
 * JMAsFTP.log and return false there. Errors reach the user as balloon tips on the main form's
 * tray icon.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.IO;
using System.Windows.Forms;
using Chilkat;
using AlraVio.Properties;


namespace AlraVio
{
    class ValvabexFtpClient
    {
        /// <summary>
        /// This is null when the parameterless constructor is used, and SendFileToWeb then sets
        /// null as the WebClient credentials.
        /// </summary>
        NetworkCredential WebCredentials;
        /// <summary>
        /// Holds the lower-cased name of the last file handled. SendFile, SendFileToWeb,
        /// SendFile_OLDVER and UploadComplete all write or read it, so UploadComplete acts on
        /// whichever name was set last.
        /// </summary>
        string LocalFileName;
        public event ValvabexFtpClientEventHandler OnCompleted;
        public delegate void ValvabexFtpClientEventHandler(ValvabexFtpClient Ftp, EventArgs e);

        /// <summary>
        /// It starts true so that, with no web shop step, the main send alone decides whether the
        /// file is deleted. Each SendFileToWeb call overwrites it.
        /// </summary>
        bool SendFileToWebOK = true;

        EventArgs e = null;

        public ValvabexFtpClient()
        {
            SendFileToWebOK = true;
        }

        public ValvabexFtpClient(NetworkCredential _WebCredentials)
        {
            WebCredentials = _WebCredentials;
            SendFileToWebOK = true;
        }

        /// <summary>
        /// Sends to the web shop first, without using the result, and then uploads over FTP with
        /// the account in the URI. After a successful upload the local file is deleted whatever the
        /// web shop result; after a WebException the file stays where it is.
        /// </summary>
        public void SendFile_OLDVER(string FullPath, string FileName)
        {
            SendFileToWeb(FullPath, FileName);
            //Sikrer at filname altid er små breve
            LocalFileName = FileName.ToLower();
            WebClient FtpClient = new WebClient();
            UriBuilder FtpUrl = new UriBuilder("ftp", Properties.Settings.Default.Server);
            FtpUrl.Password = Settings.Default.PWD;
            //Path har hidtil ikke kunne indeholde null, men vi prøver alligevel
            FtpUrl.Path = Settings.Default.RemoteFolder + "/" + LocalFileName;
            FtpUrl.UserName = Settings.Default.User;
            try
            {
                FtpClient.UploadFile(FtpUrl.Uri, FullPath);
                //Hvis filen kom afsted, så slet
                try
                {
                    // Deletes by the lower-cased name, which finds the original file on a
                    // case-insensitive file system such as NTFS.
                    File.Delete(Settings.Default.UnhandledFiles + "/" + LocalFileName);
                }
                catch (IOException MyErr)
                {
                    Program.MyMain.notifyIcon1.ShowBalloonTip(0, "Fejl", 
                    MyErr.Message, ToolTipIcon.Error);

                }
            }
            catch (WebException Err)
            {
                // A non-null Response means the server answered with an error; otherwise no
                // connection was made.
                if (Err.Response != null)
                {
                    //Serveren responderede med en fejl
                    Program.MyMain.notifyIcon1.Icon = Properties.Resources.valvabexError;
                    Program.MyMain.notifyIcon1.ShowBalloonTip(0, "Fejl", 
                        Err.Message, ToolTipIcon.Error);
                }
                else
                {
                    //Kan ikke tilgå serveren
                    Program.MyMain.notifyIcon1.Icon = Properties.Resources.valvabexError;
                    Program.MyMain.notifyIcon1.ShowBalloonTip(0, "Fejl", 
                        (Err.InnerException ?? Err).Message, ToolTipIcon.Error);
                }
            }
            FtpClient.Dispose();
        }

        /// <summary>
        /// Uploads over FTP with the account carried in the URI. It then deletes the local file
        /// only when both this upload and the last web shop send succeeded, and moves it to
        /// ErrorFolder otherwise.
        /// </summary>
        public void SendFile(string fullPath, string fileName)
        {
            // Sender filen til filserveren
           //Sikrer at filname altid er små breve
            LocalFileName = fileName.ToLower();
            WebClient FtpClient = new WebClient();

            UriBuilder FtpUrl = new UriBuilder("ftp", Properties.Settings.Default.Server);
            FtpUrl.Password = Properties.Settings.Default.PWD;
            //Path har hidtil ikke kunne indeholde null, men vi prøver alligevel
            string path = null;
            // An empty RemoteFolder gives a bare file name, so that no leading "/" is added: ""
            // with "a.jpg" gives "a.jpg", and "in" gives "in/a.jpg".
            if (Properties.Settings.Default.RemoteFolder != "")
            {
                path= Settings.Default.RemoteFolder + "/";
            }
            else
            {
                path = "";
            }
            FtpUrl.Path = path + LocalFileName;
            // The check ignores case. User "user1" becomes "FOTO|user1", while "foto|user1" is
            // kept as it is.
            if (!Properties.Settings.Default.User.StartsWith("FOTO", StringComparison.CurrentCultureIgnoreCase))
            {
                FtpUrl.UserName = string.Format("{0}|{1}", "FOTO", Properties.Settings.Default.User);
            }
            else
            {
                FtpUrl.UserName = Properties.Settings.Default.User;
            }
            try
            {
                // The upload is synchronous, so the local file is only deleted or moved after the
                // transfer has finished.
                FtpClient.UploadFile(FtpUrl.Uri, fullPath);
                //Hvis filen kom afsted, så slet, ellers flyt til fejlmappen
                if (SendFileToWebOK)
                {
                    try
                    {
                        File.Delete(Properties.Settings.Default.UnhandledFiles + "/" + LocalFileName);
                    }
                    catch (IOException MyErr)
                    {
                        Program.MyMain.notifyIcon1.ShowBalloonTip(0, "Fejl", 
                            MyErr.Message, ToolTipIcon.Error);
                    }
                }
                else
                    MovePicture(Path.Combine(Settings.Default.UnhandledFiles , LocalFileName), Path.Combine(Settings.Default.ErrorFolder, LocalFileName));

            }
            catch (WebException Err)
            {
                if (Err.Response != null)
                {
                    //Serveren responderede med en fejl
                    Program.MyMain.notifyIcon1.Icon = Properties.Resources.valvabexError;
                    Program.MyMain.notifyIcon1.ShowBalloonTip(0, "Fejl", 
                        Err.Message, ToolTipIcon.Error);
                }
                else
                {
                    //Der kunne ikke oprettes forbindelse til serveren
                    Program.MyMain.notifyIcon1.Icon = Properties.Resources.valvabexError;
                    // With no response the cause sits in the inner exception, when there is one.
                    Program.MyMain.notifyIcon1.ShowBalloonTip(0, "Fejl", 
                        (Err.InnerException ?? Err).Message, ToolTipIcon.Error);
                }
                //Ved alle fejl flyttes filerne til en fejlmappe
                MovePicture(Path.Combine(Settings.Default.UnhandledFiles, LocalFileName),
                    Path.Combine(Settings.Default.ErrorFolder, LocalFileName));
            }
            FtpClient.Dispose();
        }


        /// <summary>
        /// Sends the lower-cased name over SFTP. The local file is then deleted only when both
        /// DosFtp and the last web shop send returned true, and is moved to ErrorFolder in every
        /// other case.
        /// </summary>
        public void SendFileSftp(string fullPath, string fileName)
        {
            // Der sendes via DSMhosting
            try
            {
                bool sent = DosFtp(
                    Properties.Settings.Default.Server,
                    Properties.Settings.Default.User,
                    Properties.Settings.Default.PWD,
                    fullPath, fileName.ToLower());
                // Deleted only when both the SFTP send and the web shop step succeeded.
                if (sent && SendFileToWebOK)
                {
                    try
                    {
                        // The local delete and move use fileName as given, while the remote name
                        // is lower-cased. For example, "IMG.JPG" is stored remotely as "img.jpg"
                        // and looked for locally as "IMG.JPG".
                        File.Delete(Properties.Settings.Default.UnhandledFiles + "/" + fileName);
                    }
                    catch (IOException MyErr)
                    {
                        Program.MyMain.notifyIcon1.ShowBalloonTip(0, "Fejl", 
                            MyErr.Message, ToolTipIcon.Error);
                    }
                }
                else
                    MovePicture(Path.Combine(Settings.Default.UnhandledFiles, fileName), Path.Combine(Settings.Default.ErrorFolder, fileName));
 
            }
            catch (WebException Err)
            {
                    Program.MyMain.notifyIcon1.Icon = Properties.Resources.valvabexError;
                    Program.MyMain.notifyIcon1.ShowBalloonTip(0, "Fejl", 
                        Err.Message, ToolTipIcon.Error);
                //Ved alle fejl flyttes filerne til en fejlmappe
                MovePicture(Path.Combine(Settings.Default.UnhandledFiles, fileName),
                    Path.Combine(Settings.Default.ErrorFolder, fileName));
            }
        }

        /// <summary>
        /// Uploads to WebServer under WebRemoteFolder using the stored credentials. Every exception
        /// is caught and shown, and the result is both returned and kept in SendFileToWebOK for the
        /// following main send.
        /// </summary>
        public bool SendFileToWeb(string FullPath, string FileName)
        {
            bool retur = true;
            LocalFileName = FileName.ToLower();
            // The client is disposed in the finally block, so it is released on success and on
            // every caught error.
            WebClient WebShopClient = new WebClient();
            UriBuilder UrlWebShop = new UriBuilder("ftp", Settings.Default.WebServer);

            UrlWebShop.Path = Settings.Default.WebRemoteFolder + "/" + LocalFileName;
            WebShopClient.Credentials = WebCredentials;
            try
            {
                WebShopClient.UploadFile(UrlWebShop.Uri, FullPath);
            }
            catch (WebException Err)
            {
                if (Err.Response != null)
                {
                    Program.MyMain.notifyIcon1.Icon = Properties.Resources.valvabexError;
                    Program.MyMain.notifyIcon1.ShowBalloonTip(0, "Fejl Webshop", 
                        Err.Message, ToolTipIcon.Error);
                }
                else
                {
                    Program.MyMain.notifyIcon1.Icon = Properties.Resources.valvabexError;
                    Program.MyMain.notifyIcon1.ShowBalloonTip(0, "Fejl Webshop", 
                        (Err.InnerException ?? Err).Message, ToolTipIcon.Error);
                }
                retur = false;
            }
            catch (Exception MyErr )
            {
                Program.MyMain.notifyIcon1.ShowBalloonTip(0, "Fejl Webshop", MyErr.Message, ToolTipIcon.Error);
                retur=false;
            }
            finally {
                WebShopClient.Dispose();
            }
            // The assignment stores the result in the field and returns that same value.
            return SendFileToWebOK=retur;
        }

        /// <summary>
        /// Follows the same steps as DosFtp but with an explicit port, key authentication and no
        /// RemoteFolder prefix, so Target is used as the full remote path.
        /// </summary>
        public static bool DosFtpKeyset(
          string Hostname,
          int Port,
          string User,
          string KeyFile,
          string Filename,
          string  Target
          
          )
        {
            // A null or empty Target makes the remote name the same as the local Filename
            // argument.
            if (Target == null || Target.Length == 0) Target = Filename;

            //  Log attempts
            WriteEntry(
                string.Format("JMAsFTP {0} {1} {2} {3} {4}\r\n",
                Hostname, User, KeyFile, Filename, Target));
            bool LastResult;
            //  Set up, then connect and login for the initial transfer.
            Global DosFtpUnlock = new Global();
            // The Chilkat bundle must be unlocked before SFtp is used; if UnlockBundle returns
            // false, false is returned here and no connection is tried.
            LastResult = DosFtpUnlock.UnlockBundle("CHILKAT-UNLOCK-CODE");
            if (LastResult != true)
            {
                WriteEntry(
                    string.Format("Chilkat ftp unlock failed {0}\r\n",
                        DosFtpUnlock.LastErrorText));
                return LastResult;
            }

            SFtp sftp = new SFtp();
            // Both values are in milliseconds: 5 s to connect and 10 s of idle time.
            sftp.ConnectTimeoutMs = 5000;
            sftp.IdleTimeoutMs = 10000;

            //  Connect to the SSH server.
            //  The standard SSH port = 22
            //  The hostname may be a hostname or IP address.
            
            LastResult = sftp.Connect(Hostname,Port);
            if (LastResult != true)
            {
                WriteEntry(sftp.LastErrorText);
                return LastResult;
            }

            // http://www.chilkatsoft.com/refdoc/csSshRef.html
            SshKey PkKey = new SshKey();
            PkKey.LoadText(KeyFile);
            //  Authenticate using a public key:
            LastResult = sftp.AuthenticatePk(User, PkKey);
            if (LastResult != true)
            {
                WriteEntry(sftp.LastErrorText);
                return LastResult;
            }

            //  After authenticating, the SFTP subsystem must be initialized:
            LastResult = sftp.InitializeSftp();
            if (LastResult != true)
            {
                WriteEntry(
                    string.Format( "Chilkat ftp connect failed\r\n {0}",sftp.LastErrorText));
                return LastResult;
            }

            // Open a file on the server:
            string handle = sftp.OpenFile(Target, "writeOnly", "openOrCreate");
            if (sftp.LastMethodSuccess != true)
            {
                WriteEntry(
                    string.Format(
                    "Chilkat sftp OpenFile failed\r\n {0}",sftp.LastErrorText));
                return false;
            }

            // Upload the file:
            LastResult = sftp.UploadFile(handle, Filename);
            if (LastResult != true)
            {
                WriteEntry(
                    string.Format("Chilkat sftp UploadFile failed\r\n {0}", 
                       sftp.LastErrorText));
                return LastResult;
            }

            // The close result becomes the method's result, so a failure to close the file also
            // counts as a failed send.
            LastResult = sftp.CloseHandle(handle);
            if (LastResult != true)
            {
                WriteEntry(
                    string.Format("Chilkat sftp CloseHandle failed\r\n {0}", 
                        sftp.LastErrorText));
                return LastResult;
            }
            return LastResult;
        }

        /// <summary>
        /// Sends one local file to Hostname on port 22 with password login. The result is true only
        /// when every step from unlock to close succeeds, and the first failing step is logged.
        /// </summary>
        public static bool DosFtp(
            string Hostname,
            string User, 
            string Passwd,
            string Filename, 
            string Target)
        {
        int  port =22;
        //  Sets  up and connects/logs in in preparation for the first file transfer.
        if (Target == null || Target.Length == 0) Target = Filename;
        // Path.Combine puts the remote name under RemoteFolder; SFTP paths take "/" on every system.
        Target = Path.Combine(Settings.Default.RemoteFolder,Target).Replace(Path.DirectorySeparatorChar, '/');
    
        //  Log attempts
        WriteEntry(string.Format("JMAsFTP {0} {1} {2} {3} {4}\r\n",
            Hostname, User, "****", Filename, Target));
        // The password is written to the log as "****".
        bool LastResult;
	    //  Set up, then connect and login for the initial transfer.
        Global DosFtpUnlock = new Global();
        LastResult = DosFtpUnlock.UnlockBundle("CHILKAT-UNLOCK-CODE");
            if (LastResult != true)
            {
                WriteEntry(
                    string.Format("Chilkat ftp unlock failed {0}\r\n",
                        DosFtpUnlock.LastErrorText));
                return LastResult;
            }

        SFtp sftp = new SFtp();
        sftp.ConnectTimeoutMs = 5000;
        sftp.IdleTimeoutMs = 10000;

        //  Connect to the SSH server.
        //  The standard SSH port = 22
        //  The hostname may be a hostname or IP address.
        LastResult = sftp.Connect(Hostname, port);
        if (LastResult != true)
        {
            WriteEntry(sftp.LastErrorText);
            return LastResult;
        }

        //  Authenticate using login/password:
        LastResult = sftp.AuthenticatePw(User, Passwd);
        if (LastResult != true)
        {
            WriteEntry(sftp.LastErrorText);
            return LastResult;
        }

        //  After authenticating, the SFTP subsystem must be initialized:
        LastResult = sftp.InitializeSftp();
        if (LastResult != true)
        {
            WriteEntry( 
                string.Format(
                    "Chilkat ftp connect failed\r\n {0}",sftp.LastErrorText));
            return LastResult;
        }

	    // Open a file on the server:
        string handle = sftp.OpenFile(Target, "writeOnly", "openOrCreate");
        if (sftp.LastMethodSuccess != true)
        {
            WriteEntry(
                string.Format("Chilkat sftp OpenFile failed\r\n {0}",
                    sftp.LastErrorText));
            return false;
        }

        // Upload the file:
        LastResult = sftp.UploadFile(handle, Filename);
        if (LastResult != true)
        {
            WriteEntry(
                string.Format("Chilkat sftp UploadFile failed\r\n {0}",
                sftp.LastErrorText));
            return LastResult;
        }

        LastResult = sftp.CloseHandle(handle);
        if (LastResult != true)
        {
            WriteEntry(
                string.Format("Chilkat sftp CloseHandle failed\r\n {0}",
                sftp.LastErrorText));
            return LastResult;
        }

      return LastResult;
 	}

        private static void WriteEntry(string Message)
        {
            // The relative name places the log in the process's current directory; AppendAllText
            // creates the file if it does not exist.
            File.AppendAllText("JMAsFTP.log", Message);
        }

        /// <summary>
        /// File.Move does not overwrite, so an existing file at the target is deleted first. If the
        /// move fails with an IOException, a balloon is shown and the file stays where it was.
        /// </summary>
        private void MovePicture(string from, string to)
        {
            try
            {
                if ( File.Exists(to) ) {
                    File.Delete(to);
                }
                File.Move(from,to);
            }
            catch (IOException MyErr)
            {
                Program.MyMain.notifyIcon1.ShowBalloonTip(0, "Fejl Move", 
                    MyErr.Message, ToolTipIcon.Error);
            }
        }

        // Event der fyrer ved upload færdig
        public void UploadComplete(object sender, System.Net.UploadFileCompletedEventArgs e)
        {
            // The cast requires the sender to be the WebClient that raised UploadFileCompleted.
            WebClient WebUploader = (WebClient)sender;

            // Subscribers are told about the completion before the file is moved.
            if (OnCompleted != null)
            {
                OnCompleted(this, e);
            }
                
            WebUploader.Dispose();

            //Flyt filen til behandlet
            // Sikre først at filen er væk/slettet - ellers kan det give fejl

            if (File.Exists(Properties.Settings.Default.HandledFiles + "/" + LocalFileName))
            {
                File.Delete(Properties.Settings.Default.HandledFiles + "/" + LocalFileName);
            }
            try
            {
                File.Move(Properties.Settings.Default.UnhandledFiles + "/" + LocalFileName,
                Properties.Settings.Default.HandledFiles + "/" + LocalFileName);
            }
            catch (IOException)
            {
                WebUploader.Dispose();
            }

        }

        public void UploadProgressChange(object sender, System.Net.UploadProgressChangedEventArgs e)
        {
        }
    }
}
