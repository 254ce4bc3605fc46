/*
 * Stores uploaded images and fixed-size thumbnails of them under per-category folders of the web
 * application, and locates, renames and deletes them. The constructor picks the folder pair from
 * the ImageCategory and reads the thumbnail box size from shop settings. Upload decodes the
 * stream, fixes the extension through GetExtension, reserves a free name through GenerateFileName,
 * and writes the original and a centred thumbnail under that one name. The methods that touch disk
 * map paths through HttpContext.Current, so they need a live request.
 */
using System;
using System.Web;
using System.IO;
using System.Media;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;

using Telnoren.Commerce.Contexts;
using Telnoren.Globalization;
using System.Text.RegularExpressions;


namespace Telnoren.Commerce {
    public class ImageManager {

        private readonly string originalDir;
        private readonly string thumbnailDir;

        private readonly int thumbnailWidth;
        private readonly int thumbnailHeight;

        private readonly ImageCategory _ImageCategory;

        /// <summary>
        /// Both product categories share one folder pair, so product thumbnails and product images
        /// sit side by side. A category not listed leaves both folders null.
        /// </summary>
        public ImageManager(ImageCategory imageCategory) {
            _ImageCategory = imageCategory;
            var serviceHost = new ServiceHost();
            // The box size is read once at construction, so a later settings change reaches only
            // new instances.
            thumbnailHeight = (int)Telnoren.Commerce.Contexts.ShopSettings.VistorBehavior.GetShopSettings(serviceHost).ImageSettings.Thumbnail.Height;
            thumbnailWidth = (int)Telnoren.Commerce.Contexts.ShopSettings.VistorBehavior.GetShopSettings(serviceHost).ImageSettings.Thumbnail.Width;

            switch (imageCategory) {
                case ImageCategory.BrandLogo:
                    originalDir = "~/images/brand/";
                    thumbnailDir = "~/images/brand/thumbnails/";
                    break;
                case ImageCategory.CategoryPhoto:
                    originalDir = "~/images/category/";
                    thumbnailDir = "~/images/category/thumbnails/";
                    break;
                case ImageCategory.ProductThumbnail:
                    originalDir = "~/images/product/";
                    thumbnailDir = "~/images/product/thumbnails/";
                    break;
                case ImageCategory.ProductImage:
                    originalDir = "~/images/product/";
                    thumbnailDir = "~/images/product/thumbnails/";
                    break;
            }
        }


        /// <summary>
        /// Saves the uploaded image and its thumbnail and returns the stored file name with its
        /// extension. The upload's own file name only supplies the extension; fileName becomes the
        /// base name. On any failure it sets response status 500 and returns the text "An error
        /// occured" instead of throwing, so callers tell success from failure by the status code.
        /// </summary>
        public string Upload(HttpPostedFileBase file, string fileName) {
            Image image = null;
            Bitmap thumbnail = null;
            Graphics g = null;

            try {
                image = Image.FromStream(file.InputStream);
                var extension = GetExtension(image, file.FileName);
                var originalDirPath = HttpContext.Current.Server.MapPath(originalDir);
                fileName = GenerateFileName(fileName, extension);
                // The original folder exists by now because GenerateFileName creates it. The
                // original is written before any thumbnail work, so a later failure leaves it on
                // disk.
                image.Save(Path.Combine(originalDirPath, fileName + extension));

                var imgWidth = image.Width;
                var imgHeight = image.Height;
                int showWidth, showHeight;
                float boxRatio = (float)thumbnailWidth / (float)thumbnailHeight;
                float imageRatio = (float)imgWidth / (float)imgHeight;
                // The image is scaled to fit the box with its proportions kept. For a 100x80 box
                // (ratio 1.25) and a 400x200 image (ratio 2.0), the else branch runs and gives
                // 100x50.
                if (boxRatio > imageRatio) {
                    showHeight = thumbnailHeight;
                    showWidth = (int)Math.Floor(imageRatio * thumbnailHeight);
                }
                else {
                    showHeight = (int)Math.Floor(thumbnailWidth / imageRatio);
                    showWidth = thumbnailWidth;
                }

                showWidth = showWidth > thumbnailWidth ? thumbnailWidth : showWidth;
                showHeight = showHeight > thumbnailHeight ? thumbnailHeight : showHeight;
                // The bitmap always has the full box size, and the scaled image is centred on a
                // transparent background; in the example, newX = 0 and newY = (80 - 50) / 2 = 15.
                thumbnail = new Bitmap(thumbnailWidth, thumbnailHeight);
                g = Graphics.FromImage(thumbnail);
                using (SolidBrush sb = new SolidBrush(Color.Transparent)) {
                    g.FillRectangle(sb, new Rectangle(0, 0, thumbnailWidth, thumbnailHeight));
                }
                var newX = (thumbnailWidth - showWidth) / 2;
                var newY = (thumbnailHeight - showHeight) / 2;

                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.Clear(Color.Transparent);
                g.DrawImage(image, newX, newY, showWidth, showHeight);

                var thumbnailDirPath = HttpContext.Current.Server.MapPath(thumbnailDir);
                if (!Directory.Exists(thumbnailDirPath)) {
                    Directory.CreateDirectory(thumbnailDirPath);
                }
                // The thumbnail takes the same name as the original, which lets Rename and Delete
                // find both copies by one name.
                var thumbnailFilePath = Path.Combine(thumbnailDirPath, fileName + extension);
                thumbnail.Save(thumbnailFilePath);

                HttpContext.Current.Response.StatusCode = 200;

                return fileName + extension;
            }
            catch {
                HttpContext.Current.Response.StatusCode = 500;
                return "An error occured";
            }
            finally {
                // Each object is checked for null because the failure may come before it was
                // created.
                if (thumbnail != null) {
                    thumbnail.Dispose();
                }
                if (g != null) {
                    g.Dispose();
                }
                if (image != null) {
                    image.Dispose();
                }
            }
        }


        /// <summary>
        /// The file name's extension when it is one of the image's own format, else that format's
        /// first, so nothing but an image is stored in an image folder.
        /// </summary>
        public static string GetExtension(Image image, string fileName) {
            var extension = Path.GetExtension(fileName);
            // First throws if no installed decoder matches the image's raw format;
            // FilenameExtension is that decoder's semicolon-separated list of patterns.
            var formatExtensions = ImageCodecInfo.GetImageDecoders().First(c => c.FormatID == image.RawFormat.Guid).FilenameExtension;
            // Appending ";" and searching for "*" + extension + ";" matches whole entries only and
            // ignores case. With the list "*.JPG;*.JPEG;*.JPE;*.JFIF", ".jpeg" is kept, while
            // ".png" becomes the first entry with its "*" dropped and lowered, ".jpg".
            if ((formatExtensions + ";").IndexOf("*" + extension + ";", StringComparison.OrdinalIgnoreCase) < 0) {
                extension = formatExtensions.Split(';')[0].Substring(1).ToLowerInvariant();
            }
            return extension;
        }


        /// <summary>
        /// Returns an app-relative virtual path that is neither mapped to disk nor checked for
        /// existence.
        /// </summary>
        public string GetThumbnailPath(string fileName) {
            return Path.Combine(thumbnailDir, fileName);
        }


        public string GetOriginalPath(string fileName) {
            return Path.Combine(originalDir, fileName);
        }

        /// <summary>
        /// Returns a base name, without extension, that is free in the original folder. A blank
        /// name becomes a timestamp to the millisecond; any other name passes through
        /// FileNameFilter.
        /// </summary>
        public string GenerateFileName(string fileName, string extension) {

            if (String.IsNullOrWhiteSpace(fileName)) {
                fileName = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            }
            else {
                fileName = FileNameFilter(fileName);
            }

            var originalDirPath = HttpContext.Current.Server.MapPath(originalDir);
            if (!Directory.Exists(originalDirPath)) {
                Directory.CreateDirectory(originalDirPath);
            }

            // If "shoe.jpg" exists, the loop tries "shoe-1", then "shoe-2", always suffixing the
            // unsuffixed name. Only the original folder is checked, not the thumbnail folder.
            int serialNumber = 1;
            string originalFileName = fileName;
            while (File.Exists(Path.Combine(originalDirPath, fileName + extension))) {
                fileName = String.Format("{0}-{1}", originalFileName, serialNumber++);
            }
            return fileName;
        }


        /// <summary>
        /// Renames both the thumbnail and the original to a filtered, unique form of newName, keeps
        /// oldName's extension, and returns the new name with that extension.
        /// </summary>
        public string Rename(string oldName, string newName) {
            if (string.IsNullOrWhiteSpace(oldName)) {
                throw new ArgumentNullException("oldName", "the oldName can't be null");
            }

            if (string.IsNullOrWhiteSpace(newName)) {
                throw new ArgumentNullException("newName", "the newName can't be null");
            }

            newName = FileNameFilter(newName);

            // The pattern strips an optional "-n" suffix and the trailing extension, so
            // "shoe-2.jpg" yields "shoe", and a request to rename it to "shoe" returns the old
            // name untouched.
            Regex regex = new Regex(@"(-\d+)?.[A-Za-z]+$");
            string baseName = regex.Replace(oldName, "");

            if (baseName == newName) {
                return oldName; // No need to rename
            }

            string extension = Path.GetExtension(oldName);
            newName = GenerateFileName(newName, extension) + extension;

            //rename  thumbnail
            string oldThumbnailPath = MapFilePath(thumbnailDir, oldName);
            string newThumbnailPath = MapFilePath(thumbnailDir, newName);
            if (File.Exists(oldThumbnailPath)) {
                File.Move(oldThumbnailPath, newThumbnailPath);
            }

            //rename original
            string oldOriginalPath = MapFilePath(originalDir, oldName);
            string newOriginalPath = MapFilePath(originalDir, newName);
            if (File.Exists(oldOriginalPath)) {
                File.Move(oldOriginalPath, newOriginalPath);
            }
            return newName;
        }


        /// <summary>
        /// Removes the thumbnail and then the original; a blank name does nothing, and a copy
        /// already gone is skipped.
        /// </summary>
        public void Delete(string fileName) {
            if (String.IsNullOrWhiteSpace(fileName)) {
                return;
            }

            //delete the thumbnail
            var physicalFileName = MapFilePath(thumbnailDir, fileName);
            if (File.Exists(physicalFileName)) {
                File.Delete(physicalFileName);
            }
            //delete the original
            physicalFileName = MapFilePath(originalDir, fileName);
            if (File.Exists(physicalFileName)) {
                File.Delete(physicalFileName);
            }
        }

        /// <summary>
        /// Maps dir and dir plus fileName to full physical paths and requires the second to start
        /// with the first plus a separator, ignoring case. A name such as "../x.jpg" therefore
        /// throws ArgumentException.
        /// </summary>
        private string MapFilePath(string dir, string fileName) {
            string basePath = Path.GetFullPath(HttpContext.Current.Server.MapPath(dir)).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(HttpContext.Current.Server.MapPath(Path.Combine(dir, fileName)));
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase)) {
                throw new ArgumentException("the file name must refer to a file inside the image directory", "fileName");
            }
            return fullPath;
        }

        /// <summary>
        /// Builds a PNG placeholder of the thumbnail size: a white fill, the localized "Image" and
        /// "Not Available" in flat grey at fixed offsets, and a white border. The bytes are
        /// returned and nothing is written to disk.
        /// </summary>
        public byte[] GenerateNotExistImage() {
            using (Bitmap bitMap = new Bitmap(thumbnailWidth, thumbnailHeight)) {
                Graphics g = Graphics.FromImage(bitMap);
                try {
                    g.Clear(Color.White);
                    using (Font fnt = new Font("Arial", 11, FontStyle.Regular)) {
                        using (LinearGradientBrush brush = new LinearGradientBrush(new Rectangle(0, 0, bitMap.Width, bitMap.Height), Color.FromArgb(207, 207, 207), Color.FromArgb(207, 207, 207), 1.2f, true)) {
                            g.DrawString("Image".Localize(), fnt, brush, 25, 25);
                            g.DrawString("Not Available".Localize(), fnt, brush, 5, 50);
                        }
                    }
                    using (Pen pn = new Pen(Color.White)) {
                        g.DrawRectangle(pn, 0, 0, bitMap.Width, bitMap.Height);
                    }
                }
                finally {
                    g.Dispose();
                }
                using (var ms = new MemoryStream()) {
                    bitMap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    return ms.ToArray();
                }
            }
        }

        /// <summary>
        /// Replaces each listed character with '-', so "red shoe/2" gives "red-shoe-2". Other
        /// characters, including '.', pass through, and a null name throws.
        /// </summary>
        public string FileNameFilter(string fileName) {
            return fileName.Replace(' ', '-')
                         .Replace('>', '-')
                         .Replace('<', '-')
                         .Replace(',', '-')
                         .Replace(';', '-')
                         .Replace('\\', '-')
                         .Replace('/', '-')
                         .Replace('~', '-')
                         .Replace('*', '-')
                         .Replace('?', '-')
                         .Replace('|', '-')
                         .Replace(':', '-')
                         .Replace('"', '-')
                         .Replace('&', '-');
        }
    }
}
