/*
 * Shrinks a JPEG-readable image file in place to a width taken from Settings, and keeps the file's
 * property items. The bitmap is rotated or flipped to match the property read into
 * PropItemOrientation, and the resolution from Settings is applied. Failures to read or save show
 * an error balloon on the main form's tray icon, and Resize returns false; otherwise it returns
 * true.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AlraVio.Properties;

namespace AlraVio
{
    class PictureResize
    {

        public bool Resize(String Filename)
        {
            FileInfo fi = new FileInfo(Filename);
            // Files of 200 bytes or less are left untouched and still count as success.
            if (fi.Length > 200)
            {
                int newW;
                int newH = 0;
                // The default ratio comes from the high-size settings. For example, 1600 by 1200
                // gives 4/3, so a width of 800 yields a height of 600.
                Decimal aspRatio = (Decimal)Settings.Default.Width_Hi / (Decimal)Settings.Default.High_Hi;
                // The check looks at the whole path string passed in, so an underscore in a
                // directory name also selects the low width.
                if (Filename.Contains("_"))
                {
                    newW = Settings.Default.Width_Low;
                }
                else
                {
                    newW = Settings.Default.Width_Hi;
                }
                newH = (int)Math.Round((Decimal)newW / aspRatio);

                Image imgNew;
                try
                {
                    // GDI+ reports an unreadable or unsupported image as OutOfMemoryException,
                    // which is why that exception is the one caught.
                    imgNew = Image.FromFile(Filename, true);

                    if (Settings.Default.KeepAspectRatio)
		            {
                        // The image's own ratio replaces the configured one. For example, a 3000
                        // by 4000 portrait at width 800 gets height round(800 / 0.75) = 1067.
                        aspRatio = (Decimal) imgNew.Width / (Decimal) imgNew.Height;
                    }

                    newH = (int)Math.Round((Decimal)newW / aspRatio);
                }
                catch (OutOfMemoryException e)
                {
                    // OutOfMemoryException often caused by corrupted image content (defect jpeg file from source etc).
                    
                    // For now, Just tell the user that this image is ignored and handled no further.
                    Program.MyMain.notifyIcon1.ShowBalloonTip(0, "Fejl", e.Message, ToolTipIcon.Error);
                    return false;
                }
                Size sizNew = new Size(newW, newH);
                // This constructor scales the image into the new size but carries no metadata, so
                // the property items are copied over next.
                Bitmap bmpNew = new Bitmap(imgNew, sizNew);

                foreach (PropertyItem PropItem in imgNew.PropertyItems)
                {
                    // Mono's libgdiplus refuses items on a bitmap made in memory; those are skipped.
                    try { bmpNew.SetPropertyItem(PropItem); } catch (NotSupportedException) { }
                }

                PropertyItem PropItemOrientation = null;

                try
                {
                    PropItemOrientation = imgNew.GetPropertyItem(0x0112);

                    // We need to rotate as well.
                    Byte[] orientation = PropItemOrientation.Value;
                    // Values 2 to 8 each map to one flip or rotation, and any other value leaves
                    // the pixels as they are. Removing the property afterwards stops viewers from
                    // applying the same turn a second time.
                    switch (orientation[0])
                    {
                        case 2:
                            bmpNew.RotateFlip(RotateFlipType.RotateNoneFlipX);
                            break;
                        case 3:
                            bmpNew.RotateFlip(RotateFlipType.Rotate180FlipNone);
                            break;
                        case 4:
                            bmpNew.RotateFlip(RotateFlipType.Rotate180FlipX);
                            break;
                        case 5:
                            bmpNew.RotateFlip(RotateFlipType.Rotate90FlipX);
                            break;
                        case 6:
                            bmpNew.RotateFlip(RotateFlipType.Rotate90FlipNone);
                            break;
                        case 7:
                            bmpNew.RotateFlip(RotateFlipType.Rotate270FlipX);
                            break;
                        case 8:
                            bmpNew.RotateFlip(RotateFlipType.Rotate270FlipNone);
                            break;
                    }

                    bmpNew.RemovePropertyItem(0x0112);
                }
                catch (Exception)
                {
                    // Pass
                }

                bmpNew.SetResolution((float)Settings.Default.xDPI, (float)Settings.Default.yDPI);

                // Image.FromFile holds the file open until the image is disposed, so this must
                // come before saving over the same path.
                imgNew.Dispose();

                try
                {
                    // The file is overwritten as JPEG whatever its original format was.
                    bmpNew.Save(Filename, ImageFormat.Jpeg);
                }
                catch (ExternalException e)
                {
                    Program.MyMain.notifyIcon1.ShowBalloonTip(0, "Fejl", e.Message, ToolTipIcon.Error);
                    bmpNew.Dispose();
                    return false;
                }

                bmpNew.Dispose();
            }
            return true;
        }
    }
}
