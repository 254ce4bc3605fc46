/*
 * Posted-file object built from a file name and a stream, so files that were never uploaded can be
 * passed where HttpPostedFileBase is expected. When a name or stream is given, FileName and
 * InputStream return it and otherwise defer to the base type. ContentLength, ContentType and
 * SaveAs are built on those two properties, so they need both values to be supplied.
 */
using System.IO;
using System.Web;

namespace Telnoren.CMS.SiteConverter.Models
{
    public class HttpPostedFileCustomizable : HttpPostedFileBase
    {
        private string _fileName;
        private Stream _fileStream;
        public HttpPostedFileCustomizable()
        {

        }
        public HttpPostedFileCustomizable(string fileName,Stream fileStream)
        {
            this._fileName = fileName;
            this._fileStream = fileStream;
        }
        public override string FileName
        {
            get
            {
                // An empty name counts as unset and falls through to the base property.
                if (!string.IsNullOrEmpty(this._fileName))
                {
                    return this._fileName;
                }
                return base.FileName;
            }
        }

        public override System.IO.Stream InputStream
        {
            get
            {
                if (_fileStream != null)
                {
                    return this._fileStream;
                }
                return base.InputStream;
            }
        }

        /// <summary>
        /// Length, content type and SaveAs come from the supplied name and stream.
        /// </summary>
        public override int ContentLength
        {
            get
            {
                // Needs a stream that supports Length. The value is cast from long to int.
                return (int)InputStream.Length;

            }
        }

        public override string ContentType
        {
            get
            {
                // The MIME type comes from the file name's extension, for example "logo.png" gives
                // "image/png". The stream content isn't examined.
                return MimeMapping.GetMimeMapping(FileName);
            }
        }

        public override void SaveAs(string filename)
        {
            // Rewinds first, so repeated calls each write the whole content. This needs a seekable
            // stream. The stream isn't disposed here, and File.Create overwrites any existing file
            // at that path.
            InputStream.Position = 0;
            using (var file = File.Create(filename))
            {
                InputStream.CopyTo(file);
            }
        }
    }
}
