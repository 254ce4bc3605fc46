/*
 * Accepts an uploaded image, saves it under a checked folder beneath the site's image root, and
 * saves one resized copy per size configured in the shop settings. Upload drives the flow:
 * ReadImage decodes the posted "Filedata" file, and IsInsideFolder rejects folders that resolve
 * outside the root. ScaleImage letterboxes the original into each configured box, and SaveImage
 * writes each copy to its own subfolder. The original stays open until the finally block, while
 * each scaled copy is disposed right after it is saved. A success returns JSON with the thumbnail
 * and detail URLs, and any exception becomes a plain-text 500 response.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Security.Permissions;
using System.Web.Configuration;
using System.Drawing;

using Telnoren.Commerce;

namespace Telnoren.Web.Areas.Commerce.Controllers
{  
    [FileIOPermission(SecurityAction.Demand)]
    public class ImageController : ControllerBase
    {
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// The folder argument is relative to the image root, the base file name comes from the
        /// "Name" form field, and isOverwrite is passed to every SaveImage call.
        /// </summary>
        public virtual ActionResult Upload(string folder, bool isOverwrite)
        {
            Image originalImage = null;
            try
            {
                originalImage = ReadImage(Request.Files["Filedata"]);
                var extension = ImageManager.GetExtension(originalImage, Request.Files["Filedata"].FileName);
                var name = Request.Form["Name"];

                var serviceHost = new ServiceHost();
                var shopSetting = Telnoren.Commerce.Contexts.ShopSettings.VistorBehavior.GetShopSettings(serviceHost);
                var imageRootPath = Path.Combine(HttpContext.Server.MapPath(Configuration.AppRootPath), Configuration.ImageFolderName);
                var destinationFolderPath = Path.Combine(imageRootPath, folder);
                // A folder such as "..\other" resolves outside the root and is refused here; the
                // exception is turned into the 500 response by the catch below.
                if (!IsInsideFolder(destinationFolderPath, imageRootPath))
                {
                    throw new InvalidOperationException("The destination folder is outside the image folder.");
                }

                // Save original image
                var originalImagePath = SaveImage(originalImage, name, extension, destinationFolderPath, isOverwrite);

                // Save thumbnail image
                var thumbnailImageWidth = (int)shopSetting.ImageSettings.Thumbnail.Width;
                var thumbnailImageHeight = (int)shopSetting.ImageSettings.Thumbnail.Height;
                // Each size goes to a subfolder named by its setting but keeps the same base name,
                // so SaveImage may give each subfolder a different numeric suffix; the (int) casts
                // drop any fractional part of the configured dimensions.
                var thumbnailImage = ScaleImage(originalImage, thumbnailImageWidth, thumbnailImageHeight);
                var thumbnailImagePath = SaveImage(thumbnailImage, name, extension, Path.Combine(destinationFolderPath, shopSetting.ImageSettings.Thumbnail.Name), isOverwrite);
                thumbnailImage.Dispose();

                // Save detail image
                var detailImageWidth = (int)shopSetting.ImageSettings.Detail.Width;
                var detailImageHeight = (int)shopSetting.ImageSettings.Detail.Height;
                var detailImage = ScaleImage(originalImage, detailImageWidth, detailImageHeight);
                var detailImagePath = SaveImage(detailImage, name, extension, Path.Combine(destinationFolderPath, shopSetting.ImageSettings.Detail.Name), isOverwrite);
                detailImage.Dispose();

                // Save list image
                var listImageWidth = (int)shopSetting.ImageSettings.List.Width;
                var listImageHeight = (int)shopSetting.ImageSettings.List.Height;
                var listImage = ScaleImage(originalImage, listImageWidth, listImageHeight);
                var listImagePath = SaveImage(listImage, name, extension, Path.Combine(destinationFolderPath, shopSetting.ImageSettings.List.Name), isOverwrite);
                listImage.Dispose();

                // Save cart image
                var cartImageWidth = (int)shopSetting.ImageSettings.Cart.Width;
                var cartImageHeight = (int)shopSetting.ImageSettings.Cart.Height;
                var cartImage = ScaleImage(originalImage, cartImageWidth, cartImageHeight);
                var cartImagePath = SaveImage(cartImage, name, extension, Path.Combine(destinationFolderPath, shopSetting.ImageSettings.Cart.Name), isOverwrite);
                cartImage.Dispose();

                // Save custom sizes images
                var customSizes = shopSetting.ImageSettings.CustomSizes;

                // Custom sizes are saved like the built-in ones, but their paths are not returned
                // to the caller.
                foreach (var size in customSizes)
                {
                    var image = ScaleImage(originalImage, (int)size.Width, (int)size.Height);
                    SaveImage(image, name, extension, Path.Combine(destinationFolderPath, size.Name), isOverwrite);
                    image.Dispose();
                }

                Response.StatusCode = 200;
                return Json(new
                {
                    ThumbnailPath = ResolveClientUrl(thumbnailImagePath),
                    DetailPath = ResolveClientUrl(detailImagePath)
                });
            }
            catch
            {
                // Every failure, including the folder checks and bad image data, produces the same
                // generic message.
                Response.StatusCode = 500;
                return Content("An error occured");
            }
            finally
            {
                // The original is null here only when reading it threw, so the check keeps
                // disposal from failing in that case.
                if (originalImage != null)
                {
                    originalImage.Dispose();
                }
            }
        }

        /// <summary>
        /// Fits the source inside a width×height box, keeping its aspect ratio, and centres it on a
        /// transparent canvas of exactly that size. With a 800×400 source and a 200×200 box, 1 is
        /// not greater than 2, so the image becomes 200×100 at y=50. With a 400×800 source, 1 &gt;
        /// 0.5, so it becomes 100×200 at x=50.
        /// </summary>
        private Image ScaleImage(Image source, int width, int height)
        {
            Bitmap result = null;
            Graphics canvas = null;

            var sourceWidth = source.Width;
            var sourceHeight = source.Height;

            var resizedWidth = 0;
            var resizedHeight = 0;

            var ratio = (float)width / (float)height;
            var sourceRatio = (float)sourceWidth / (float)sourceHeight;

            // Compare least acceptable image ratio to source image ratio to
            // determine which two sides to resize on.
            if (ratio > sourceRatio)
            {
                resizedHeight = height;
                resizedWidth = (int)Math.Floor(sourceRatio * height);
            }
            else
            {
                resizedHeight = (int)Math.Floor(width / sourceRatio);
                resizedWidth = width;
            }

            // Keep the resized sides within the target size.
            resizedWidth = resizedWidth > width ? width : resizedWidth;
            resizedHeight = resizedHeight > height ? height : resizedHeight;

            // Create a new bitmap to represent the resized image.
            result = new Bitmap(width, height);
            canvas = Graphics.FromImage(result);

            using (var transparentBrush = new SolidBrush(Color.Transparent))
            {
                canvas.FillRectangle(transparentBrush, new Rectangle(0, 0, width, height));
            }

            // Integer halving centres the image, and an odd leftover pixel goes to the right or
            // bottom: a 101-wide image in a 200 box gets x=49.
            var x = (width - resizedWidth) / 2;
            var y = (height - resizedHeight) / 2;

            canvas.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            canvas.Clear(Color.Transparent);
            canvas.DrawImage(source, x, y, resizedWidth, resizedHeight);
            // Only the Graphics is released here; the caller owns the returned bitmap and must
            // dispose it, as Upload does.
            canvas.Dispose();

            return result;
        }

        private Image ReadImage(HttpPostedFileBase file)
        {
            // Data that is not a readable image makes Image.FromStream throw an ArgumentException,
            // which Upload reports as a 500.
            return Image.FromStream(file.InputStream);
        }

        /// <summary>
        /// Creates the folder if needed and refuses names that escape it, such as "..\x". It
        /// returns the physical path written, adding a "-n" suffix before the extension when the
        /// name is taken and overwriting is off.
        /// </summary>
        private string SaveImage(Image image, string fileName, string extension, string folder, bool isOverwrite = false)
        {
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            var finalFileName = fileName + extension;
            var finalSavedFilePath = Path.Combine(folder, finalFileName);
            if (!IsInsideFolder(finalSavedFilePath, folder))
            {
                throw new InvalidOperationException("The image file name points outside the destination folder.");
            }
            // Checking if any file that has the same file name exists in destination folder
            if (System.IO.File.Exists(finalSavedFilePath) && !isOverwrite)
            {
                var files = System.IO.Directory.GetFiles(folder);
                var numberOfTheSameFiles = files.Where(n => n.ToLowerInvariant().StartsWith(finalFileName.ToLowerInvariant())).Count() + 1;

                // Starting from the count-derived number, i is raised until a free name such as
                // "shoe-3.jpg" is found.
                for (var i = numberOfTheSameFiles; i < Int32.MaxValue; i++)
                {
                    finalFileName = fileName + "-" + i.ToString() + extension;
                    finalSavedFilePath = Path.Combine(folder, finalFileName);
                    if (!System.IO.File.Exists(finalSavedFilePath))
                    {
                        // Found the unique value to add after the new name
                        break;
                    }
                }
            }

            image.Save(finalSavedFilePath);

            return finalSavedFilePath;
        }

        /// <summary>
        /// Both paths are normalised, and a separator is appended to the folder so that
        /// "C:\site\images2\a.jpg" is not counted as inside "C:\site\images". The comparison
        /// ignores case, and a path equal to the folder itself, as when folder is empty, is not
        /// inside.
        /// </summary>
        private static bool IsInsideFolder(string path, string folder)
        {
            var fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Turns a saved physical path into a site-relative URL by dropping the mapped root but
        /// keeping its last separator. With root "C:\site\" (8 characters), "C:\site\images\a.jpg"
        /// is cut from index 7 and becomes "/images/a.jpg".
        /// </summary>
        private string ResolveClientUrl(string physicalPath)
        {
            var rootFolder = HttpContext.Server.MapPath("~");
            var virtualPath = physicalPath.Substring(rootFolder.Length - 1, physicalPath.Length - rootFolder.Length + 1);

            return virtualPath.Replace("\\", "/");
        }
    }
}
