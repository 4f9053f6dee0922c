/*
 * Gives each test a fresh temporary Root with unhandled, handled, fejl and remote folders and
 * known Settings values, and deletes it in Dispose. Test parallelization is disabled for the
 * assembly because all tests write the shared Settings.Default and Program.MyMain.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using AlraVio;
using AlraVio.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlraVio.Tests
{
    /// <summary>
    /// Points Settings.Default (in memory, no Save) at new temporary folders and sets
    /// Program.MyMain as RunFileWatchPart does.
    /// </summary>
    public abstract class TestFolders : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own Root.
        /// </summary>
        protected readonly string Root = Path.Combine(Path.GetTempPath(), "alravio-" + Guid.NewGuid().ToString("N"));

        protected TestFolders()
        {
            // Settings.Default is shared: every value set below, such as DSMhosting, is reset here
            // by the next test's constructor after a test changes it.
            Settings s = Settings.Default;
            s.RootFolder = Root;
            s.UnhandledFiles = Folder("unhandled");
            s.HandledFiles = Folder("handled");
            s.ErrorFolder = Folder("fejl");
            s.RemoteFolder = Folder("remote");
            s.FileFilter = "*.jpg";
            s.DSMhosting = false;
            s.UseWebShop = false;
            s.KeepAspectRatio = false;
            s.Server = "localhost";
            s.User = "foto";
            s.PWD = "hemmelig";
            s.Width_Hi = 1600;
            s.High_Hi = 1200;
            s.Width_Low = 800;
            s.xDPI = 150;
            s.yDPI = 150;
            Program.MyMain = new MainForm();
        }

        protected string Folder(string name)
        {
            // CreateDirectory succeeds on an existing folder and recreates a deleted one; FullName
            // gives the absolute path stored in the settings.
            return Directory.CreateDirectory(Path.Combine(Root, name)).FullName;
        }

        /// <summary>Draws a JPEG of the given size; orientation, when set, is spliced in as EXIF.</summary>
        protected static string DrawJpeg(string path, int width, int height, byte orientation = 0)
        {
            using (Bitmap bmp = new Bitmap(width, height))
            using (Graphics g = Graphics.FromImage(bmp))
            using (MemoryStream jpeg = new MemoryStream())
            {
                g.Clear(Color.SteelBlue);
                g.FillRectangle(Brushes.Orange, 0, 0, width / 2, height / 4);
                bmp.Save(jpeg, ImageFormat.Jpeg);
                byte[] bytes = jpeg.ToArray();
                using (FileStream file = File.Create(path))
                {
                    // The first two bytes are the JPEG start-of-image marker; the EXIF segment has
                    // to follow it directly, so it is spliced in before the rest of the GDI+
                    // output.
                    file.Write(bytes, 0, 2);
                    if (orientation != 0)
                    {
                        // APP1 "Exif", little-endian TIFF header, one IFD entry: 0x0112 SHORT = orientation.
                        byte[] exif = { 0xFF, 0xE1, 0, 34, (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0,
                            (byte)'I', (byte)'I', 42, 0, 8, 0, 0, 0,
                            1, 0, 0x12, 0x01, 3, 0, 1, 0, 0, 0, orientation, 0, 0, 0, 0, 0, 0, 0 };
                        file.Write(exif, 0, exif.Length);
                    }
                    file.Write(bytes, 2, bytes.Length - 2);
                }
            }
            return path;
        }

        public virtual void Dispose()
        {
            Program.MyMain.Dispose();
            // The recursive delete removes every test file, including the ftproot folder of the
            // web shop test.
            Directory.Delete(Root, true);
        }
    }
}
