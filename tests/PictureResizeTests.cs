/*
 * Checks the sizes PictureResize.Resize gives JPEGs drawn by TestFolders, the handling of EXIF
 * rotation, and the results for a tiny file and a file that is no picture.
 */
using System.Drawing;
using System.IO;
using AlraVio.Properties;
using Xunit;

namespace AlraVio.Tests
{
    public class PictureResizeTests : TestFolders
    {
        /// <summary>
        /// Image.FromFile keeps the file open until disposal, so the using block releases it before
        /// the temporary folder is deleted.
        /// </summary>
        static Size Resized(string file)
        {
            Assert.True(new PictureResize().Resize(file));
            using (Image img = Image.FromFile(file))
                return img.Size;
        }

        [Fact]
        public void Width_FromUnderscore_AndHeight_FromSettingsOrPictureRatio()
        {
            Assert.Equal(new Size(1600, 1200), Resized(DrawJpeg(Path.Combine(Root, "hi.jpg"), 300, 300)));
            Assert.Equal(new Size(800, 600), Resized(DrawJpeg(Path.Combine(Root, "lav_1.jpg"), 300, 300)));

            Settings.Default.KeepAspectRatio = true;
            // Keeping the 3:2 ratio, 1600 × 200 / 300 = 1066.67 gives a height of 1067.
            Assert.Equal(new Size(1600, 1067), Resized(DrawJpeg(Path.Combine(Root, "ratio.jpg"), 300, 200)));
        }

        [Fact]
        public void ExifOrientation6_IsTurnedIntoPixels()
        {
            Settings.Default.KeepAspectRatio = true;
            // Orientation 6 turns the 400 by 300 drawing into a 300 by 400 portrait, and 1200 by
            // 1600 keeps that 3:4 shape.
            Assert.Equal(new Size(1200, 1600), Resized(DrawJpeg(Path.Combine(Root, "exif.jpg"), 400, 300, 6)));
        }

        [Fact]
        public void SmallFileIsLeftAlone_AndBrokenPictureReturnsFalse()
        {
            string small = Path.Combine(Root, "small.jpg");
            File.WriteAllBytes(small, new byte[200]);
            Assert.True(new PictureResize().Resize(small));
            Assert.Equal(new byte[200], File.ReadAllBytes(small));

            string broken = Path.Combine(Root, "broken.jpg");
            File.WriteAllText(broken, new string('x', 500));
            Assert.False(new PictureResize().Resize(broken));
        }
    }
}
