/*
 * Exercises Program's startup checks on the settings from TestFolders, and the save path of the
 * AppSettings form.
 */
using System;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using AlraVio.Properties;
using Xunit;

namespace AlraVio.Tests
{
    public class StartupTests : TestFolders
    {
        [Fact]
        public void CheckIfSettingsOK_FillsEmptyFolders_AndNeedsServerInSftpMode()
        {
            Settings.Default.UnhandledFiles = "";
            Settings.Default.ErrorFolder = "";
            Settings.Default.HandledFiles = "";
            Assert.False(Program.CheckIfSettingsOK());
            // The first call fills empty folders with defaults under RootFolder, joined with
            // backslashes whatever the platform, and still returns false; the second call accepts
            // them.
            Assert.Equal(Root + "\\Filagent", Settings.Default.UnhandledFiles);
            Assert.Equal(Root + "\\Filagent\\Fejl", Settings.Default.ErrorFolder);
            Assert.NotEqual("", Settings.Default.HandledFiles);
            Assert.True(Program.CheckIfSettingsOK());

            Settings.Default.DSMhosting = true;
            Settings.Default.Server = "";
            Assert.False(Program.CheckIfSettingsOK());
        }

        [Fact]
        public void CheckIfFoldersOK_InEachMode()
        {
            Assert.True(Program.CheckIfFoldersOK());
            Settings.Default.RemoteFolder = "/upload";
            // /upload is no folder here, so shared-folder mode fails; with DSMhosting below, the
            // same value passes.
            Assert.False(Program.CheckIfFoldersOK());

            Settings.Default.DSMhosting = true;
            Assert.True(Program.CheckIfFoldersOK());
            Directory.Delete(Settings.Default.UnhandledFiles);
            Assert.False(Program.CheckIfFoldersOK());
            // Recreates UnhandledFiles so the next false comes from the missing ErrorFolder alone.
            Folder("unhandled");
            Directory.Delete(Settings.Default.ErrorFolder);
            Assert.False(Program.CheckIfFoldersOK());
        }

        [Fact]
        public void AppSettings_Gem_SavesChangedAndDefaultSettings()
        {
            // As on a first start, FileFilter holds its default value, never saved.
            Settings.Default.PropertyValues.Remove("FileFilter");
            Settings.Default.PropertyValues.Add(new SettingsPropertyValue(Settings.Default.Properties["FileFilter"]));
            // A new value each run, so a match after Reload can only come from this save.
            string support = "https://support.example/" + Guid.NewGuid().ToString("N");
            using (AppSettings form = new AppSettings())
            {
                form.Show();
                Settings.Default.Support = support;
                form.AcceptButton.PerformClick();
                Assert.False(form.Visible);
            }
            // Reload drops the in-memory values and reads the saved ones, so FileFilter can only
            // read "*.jpg" if the default was written out.
            Settings.Default.Reload();
            Assert.Equal(support, Settings.Default.Support);
            Assert.Equal("*.jpg", Settings.Default.FileFilter);
        }
    }
}
