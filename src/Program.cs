using System;
using System.Windows.Forms;
using System.IO;
using Chilkat;
using AlraVio.Properties;
using System.Net.NetworkInformation;

namespace AlraVio
{
    static class Program
    {
        public static MainForm MyMain = null;
        private static SpinIcon MySpinIcon=null;
        private static FileSystemWatcher FileWatch = null;
        private static FolderSend MyFolderSend = null;

        public static void RestartApp()
        {
            Application.Restart();
        }

        /// <summary>
        /// Metoden returnerer når den sidste fil er fjernet.
        /// Den holder øje med at filer fjernes fra 
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private static void OnDeleted(object source, FileSystemEventArgs e)
        {
            DirectoryInfo FolderInfo = new DirectoryInfo(AlraVio.Properties.Settings.Default.UnhandledFiles);
            FileInfo[] DotJpgs = FolderInfo.GetFiles(AlraVio.Properties.Settings.Default.FileFilter);
            // A file deleted before RunFileWatchPart has made the SpinIcon finds none to stop.
            if (DotJpgs.Length == 0 && MySpinIcon != null)
            {
                MySpinIcon.ValvabexSpinStop();
            }
        }

        /// <summary>
        /// Metoden er kaldt hvis der overføres filer
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private static void OnCreated(object source, FileSystemEventArgs e)
        {
            if (MySpinIcon == null)
            {
                MySpinIcon = new SpinIcon();
            }

            MyMain.notifyIcon1.BalloonTipIcon = ToolTipIcon.Info;
            MySpinIcon.ValvabexSpinStart();
                if (e != null)
            {
                MyFolderSend = new FolderSend();
                MyFolderSend.EmptyFolder();
            }
        }

        private static void MyNetworkChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            // The tray icon exists only once RunFileWatchPart has made the main form.
            if (MyMain == null) return;
            if (e.IsAvailable)
            {
                MyMain.notifyIcon1.Icon = Resources.valvabex01;
                MyMain.notifyIcon1.BalloonTipIcon = ToolTipIcon.Info;
                MyMain.notifyIcon1.BalloonTipText = "Netværksforbindelse genoprettet.";
                MyMain.notifyIcon1.ShowBalloonTip(0);
            }
            else
            {
                MyMain.notifyIcon1.Icon = Resources.valvabexError;
                MyMain.notifyIcon1.BalloonTipIcon = ToolTipIcon.Warning;
                MyMain.notifyIcon1.BalloonTipText = "Ingen netværksforbindelse.";
                MyMain.notifyIcon1.ShowBalloonTip(0);
            }
        }


        /// Af en eller an grund, så skal man selv oprette et ikon
        /// for at programmet viser sig i toolbaren.
        [STAThread]  
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            NotifyIcon StartIcon = new System.Windows.Forms.NotifyIcon();
            //Sikre at vi ved hvis der bliver forbindelse til serveren
            NetworkChange.NetworkAvailabilityChanged += new NetworkAvailabilityChangedEventHandler(MyNetworkChanged);

            // Shows the settings form first when settings are missing or a failed start asked for
            // it; the check then runs again on the values just saved.
            if (!CheckIfSettingsOK() || Settings.Default.ShowSettingsAtStartUp) 
                Application.Run(new AppSettings());

            if (CheckIfSettingsOK() && CheckIfFoldersOK())
            {
                RunFileWatchPart();
            }
            else
            {
                // Forces the settings form on the next start so the setup can be corrected.
                Settings.Default.ShowSettingsAtStartUp = true;
                Settings.Default.Save();
                MessageBox.Show(
                    "VALVABEX Filagent kunne ikke starte.\n Start igen og ændrer opsætningen.",
                    "VALVABEX Filagent"
                    );
            }

        }

        /// <summary>
        /// Tester settings er sat til at program kan startet<br/>
        /// Er der ikke brugt FTP anvendes SFTP protokollen<br/>
        /// </summary>
        /// <returns></returns>
        public static bool CheckIfSettingsOK()
        {
            bool Check = true;
            if (Settings.Default.RootFolder == "")
            { Settings.Default.RootFolder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop); }
            // Each empty folder setting gets a default, but Check is set false so the first run
            // still opens the settings form.
            if (Settings.Default.UnhandledFiles == "") { Settings.Default.UnhandledFiles = Settings.Default.RootFolder + "\\Filagent"; Check = false; }
            if (Settings.Default.ErrorFolder == "") { Settings.Default.ErrorFolder = Settings.Default.RootFolder + "\\Filagent\\Fejl"; Check = false; }
            if (Settings.Default.HandledFiles == "") { Settings.Default.HandledFiles = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) + "\\Filagent"; Check = false; }
            if (Settings.Default.DSMhosting)
            {
                if (Settings.Default.Server == "" ||
                    Settings.Default.RemoteFolder == "" ||
                    Settings.Default.User == "" ||
                    Settings.Default.PWD == "" ||
                    Settings.Default.UnhandledFiles == "" ||
                    Settings.Default.HandledFiles == "" ||
                    Settings.Default.FileFilter == "")
                {
                    Check = false;
                }
            }
            else
            {
                if (
                    Settings.Default.RemoteFolder == "" ||
                    Settings.Default.UnhandledFiles == "" ||
                    Settings.Default.HandledFiles == "" ||
                    Settings.Default.FileFilter == "")
                { Check = false; }
            }
            return Check;
        }

        public static bool CheckIfFoldersOK()
        {
            bool DSMhosting = Settings.Default.DSMhosting;

            // With SFTP the remote folder is not checked, since RemoteFolder is then a server path;
            // the unhandled folder is checked in both modes, as the file watcher needs it.
            if ((DSMhosting && Directory.Exists(Settings.Default.UnhandledFiles) && Directory.Exists(Settings.Default.HandledFiles) && Directory.Exists(Settings.Default.ErrorFolder) )
                || (!DSMhosting && Directory.Exists(Settings.Default.RemoteFolder) && 
                    Directory.Exists(Settings.Default.UnhandledFiles) && 
                    Directory.Exists(Settings.Default.HandledFiles)  )  )
                return true; 
            else
                return false;
        }

        private static void RunFileWatchPart()
        {
            FileWatch = new FileSystemWatcher(Settings.Default.UnhandledFiles);
            Settings.Default.ShowSettingsAtStartUp = false;
            Settings.Default.Save();

            MyMain = new MainForm();
            // The handlers are set between BeginInit and EndInit; raising events starts only after
            // that.
            FileWatch.BeginInit();
            FileWatch.Filter = Settings.Default.FileFilter;
            FileWatch.NotifyFilter = NotifyFilters.FileName;
            FileWatch.Created += new FileSystemEventHandler(OnCreated);
            FileWatch.Deleted += new FileSystemEventHandler(OnDeleted);
            FileWatch.Error += new ErrorEventHandler(FileWatch_Error);
            FileWatch.EndInit();
            FileWatch.EnableRaisingEvents = true;
            // Replaces any SpinIcon that OnCreated may already have made.
            MySpinIcon = new SpinIcon();
            MySpinIcon.ValvabexSpinStart();
            //Kald selv sendings funktionen 
            FolderSend MyFolderSend = new FolderSend();
            // Sends files that were already in the folder before the watcher started, since those
            // raise no Created event.
            MyFolderSend.EmptyFolder();
            // Passing null is safe here because OnDeleted does not read its arguments.
            OnDeleted(FileWatch, null);//Kald stop funktionen

            MyMain.notifyIcon1.ShowBalloonTip(10000, Application.ProductName,
                "VALVABEX Filagent er nu startet\nDu kan nu overfører filer til\n" + Settings.Default.Server
                + "\nVed at Kopiere, dem til \n" + Settings.Default.UnhandledFiles,
                ToolTipIcon.Info);

            Application.Run(MyMain);


        }

        private static void FileWatch_Error(object sender, ErrorEventArgs e)
        {
            MessageBox.Show("Uspecificeret FileWatch_Error");
        }
    }
}
