/*
 * A Windows Forms front end that collects an input site (a zip file or a directory), an output zip
 * path, a view engine and a text encoding, then hands the site to ParserUtility.ParseZip as an
 * in-memory zip and writes the returned bytes to disk. The two checkboxes mirror the static flags
 * AnalysisSetting.ThrowAnalysisExceptions and ParserSetting.RemoveFuncMarkers: they are read once
 * on load and written back on every change, so these flags are shared process-wide state rather
 * than per-run options.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Ionic.Zip;
using Telnoren.CMS.SiteConverter.Parser;
using Telnoren.HtmlFunc;
using System.IO;

namespace Telnoren.CMS.SiteConverter.Winform
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Appended to whatever folder the user picks for output, so the output box always names a
        /// file such as Desktop\OutputSite.zip.
        /// </summary>
        public const string DefaultOutputName = "OutputSite.zip";

        #region ctor
        public Form1()
        {
            InitializeComponent();
        }


        #endregion

        private void Form1_Load(object sender, EventArgs e)
        {
            // Assigning Checked here can raise CheckedChanged, which only writes the same value
            // back to the setting.
            chkExceptions.Checked = AnalysisSetting.ThrowAnalysisExceptions;
            chkRemoveMarkers.Checked = ParserSetting.RemoveFuncMarkers;
        }

        private void Form1_DoubleClick(object sender, EventArgs e)
        {
            // Shortcut fill-in, active only when running from a bin\Debug\ folder: for a base
            // directory of C:\proj\bin\Debug\ the input becomes C:\proj\test and the output goes
            // to the desktop.
            string path = AppDomain.CurrentDomain.BaseDirectory;
            if (path.EndsWith(@"bin\Debug\"))
            {
                string root = Path.Combine(path.Substring(0, path.Length - @"bin\Debug\".Length), "test");
                this.txtInput.Text = root;
                var desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                this.txtOutput.Text = Path.Combine(desktopPath, DefaultOutputName);
            }
        }

        private void btnSelectDirectory_Click(object sender, EventArgs e)
        {
            var dialog = new FolderBrowserDialog();
            var result = dialog.ShowDialog();
            // A trailing separator is added so the path has no extension and btnParse_Click treats
            // it as a directory.
            if (result == DialogResult.OK)
                this.txtInput.Text = dialog.SelectedPath + Path.DirectorySeparatorChar;
        }

        private void btnSelectZipfile_Click(object sender, EventArgs e)
        {
            var dialog = new OpenFileDialog();
            dialog.Filter = "Zip File(*.zip)|*.zip|All File(*.*)|*.*";
            var result = dialog.ShowDialog();
            if (result == DialogResult.OK)
                this.txtInput.Text = dialog.FileName;
        }

        private void btnSelectOutput_Click(object sender, EventArgs e)
        {
            var dialog = new FolderBrowserDialog();
            var result = dialog.ShowDialog();
            if (result == DialogResult.OK)
                this.txtOutput.Text = Path.Combine(dialog.SelectedPath, DefaultOutputName);
        }

        private void btnParse_Click(object sender, EventArgs e)
        {
            #region valid input

            // The input kind is decided by extension alone: C:\site\ has none and is checked as a
            // directory, while C:\site.zip is checked as a file.
            var isFile = !string.IsNullOrEmpty(Path.GetExtension(txtInput.Text));
            if (isFile)
            {
                if (!File.Exists(txtInput.Text))
                {
                    MessageBox.Show("Can not find the input file.", "Information",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    txtInput.SelectAll();
                    return;
                }
            }
            else
            {
                if (!Directory.Exists(txtInput.Text))
                {
                    MessageBox.Show("Can not find the input directory.", "Information",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    txtInput.SelectAll();
                    return;
                }
            }

            #endregion

            #region valid output

            var parentDirectory = Path.GetDirectoryName(txtOutput.Text);
            if (!Directory.Exists(parentDirectory))
            {
                MessageBox.Show("Can not find the output directory.", "Information",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                txtOutput.SelectAll();
                return;
            }
            if (Path.GetExtension(txtOutput.Text).ToLower() != ".zip")
            {
                MessageBox.Show("Output file must be a zip file type.", "Information",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                txtOutput.Focus();
                // Highlights the file-name part after the separator; for C:\out\site.rar the
                // parent C:\out has length 6, so selection starts at index 7.
                txtOutput.Select(parentDirectory.Length + 1, txtOutput.Text.Length - parentDirectory.Length);
                return;
            }
            #endregion
            bool parsed = false;
            // Parsing runs synchronously on the UI thread; disabling the form blocks further
            // clicks until it finishes or fails, and it is re-enabled after the catch either way.
            this.Enabled = false;
            try
            {
                ParserType parserType = ParserType.Razor;
                // The combo box text can be typed freely; any value other than the three listed
                // leaves the Razor default in place.
                switch (cmbParserType.Text)
                {
                    case "Razor":
                        parserType = ParserType.Razor; break;
                    case "WebForm":
                        parserType = ParserType.WebForm; break;
                    case "NVelocity":
                        parserType = ParserType.NVelocity; break;
                }

                // Called inside the try so an unknown encoding name typed into the box surfaces
                // through the error message box.
                var encoding = GetEncoding(cmbEncoding.Text);

                var memoryStream = new MemoryStream();

                // Both branches leave a complete zip image in memoryStream: a file input is copied
                // byte for byte, a directory is zipped with all of its subfolders.
                if (isFile)
                {
                    var bytes = File.ReadAllBytes(txtInput.Text);
                    memoryStream.Write(bytes, 0, bytes.Length);
                }
                else
                {
                    // Entry names are stored as UTF-8; the encoding is for the content only.
                    using (var zipFile = new Ionic.Zip.ZipFile(Encoding.UTF8))
                    {
                        zipFile.AddFiles(Directory.GetFiles(txtInput.Text, "*", SearchOption.AllDirectories));
                        zipFile.Save(memoryStream);
                    }
                }
                // Rewinds after writing so ParseZip reads the archive from its first byte.
                memoryStream.Position = 0;

                MemoryStream resultStream = new MemoryStream();

                ParserUtility.ParseZip(memoryStream, resultStream, encoding, parserType);


                // ToArray copies the whole buffer regardless of the stream's current position.
                File.WriteAllBytes(txtOutput.Text, resultStream.ToArray());
                parsed = true;
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            this.Enabled = true;

            if (parsed)
            {
                //clear
                try
                {
                    // Runs only after a successful parse; any failure deleting the Cms_Data
                    // folder, including it not existing, is ignored so the completion message
                    // still appears.
                    Directory.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cms_Data"), true);
                }
                catch (Exception)
                {
                }

                MessageBox.Show("Parse complete!", "Information", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private Encoding GetEncoding(string encodingName)
        {
            switch (encodingName)
            {
                case "ANSI":
                    return Encoding.GetEncoding(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ANSICodePage);
                case "Unicode":
                    return Encoding.Unicode;
                case "Unicode big endian":
                    return Encoding.BigEndianUnicode;
                case "UTF-8":
                    return Encoding.UTF8;
                default:
                    // Names outside the four listed fall through to Encoding.GetEncoding, which
                    // throws for names it does not recognise.
                    return Encoding.GetEncoding(encodingName);
            }
        }

        private void chkExceptions_CheckedChanged(object sender, EventArgs e)
        {
            AnalysisSetting.ThrowAnalysisExceptions = chkExceptions.Checked;
        }

        private void chkRemoveMarkers_CheckedChanged(object sender, EventArgs e)
        {
            ParserSetting.RemoveFuncMarkers = chkRemoveMarkers.Checked;
        }
    }
}
