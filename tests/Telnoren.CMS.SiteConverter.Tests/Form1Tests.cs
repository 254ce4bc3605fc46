/*
 * Drives the converter's window end to end. DisplayFixture makes sure an X display exists before
 * the class's tests run. Parse fills the form's private controls by reflection, calls its Parse
 * click handler directly, and captures the message box that handler opens as a "caption: text"
 * string. A timer that polls for the open box and closes it is what lets the blocking handler
 * return. The facts check that string and the written zip, using SampleSite for input and
 * ParserUtilityTests.ReadZip to read the output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Telnoren.CMS.SiteConverter.Winform;
using Telnoren.HtmlFunc;
using Xunit;

namespace Telnoren.CMS.SiteConverter.Tests
{
    /// <summary>
    /// Starts an X server for the form when none is given.
    /// </summary>
    public class DisplayFixture : IDisposable
    {
        /// <summary>
        /// Stays null when an existing display is used, which is how Dispose tells whether there is
        /// a server to stop.
        /// </summary>
        private readonly Process xvfb;

        public DisplayFixture()
        {
            // A non-empty DISPLAY is taken as a usable server, and nothing is started.
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                return;
            // With -displayfd 1, Xvfb picks a free display number itself and writes it to its
            // standard output, which is redirected here so it can be read back.
            xvfb = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -screen 0 1024x768x24 -nolisten tcp")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // ReadLine waits until Xvfb has written that number, so the form is not created before
            // the server reports it; a server that writes "99" gives DISPLAY ":99".
            Environment.SetEnvironmentVariable("DISPLAY", ":" + xvfb.StandardOutput.ReadLine().Trim());
        }

        public void Dispose()
        {
            // Only a server this fixture started is stopped; a display found in DISPLAY is left
            // running.
            if (xvfb != null)
                xvfb.Kill();
        }
    }

    /// <summary>
    /// Drives Form1 as a user does: fills its fields and clicks Parse; the message box it shows is
    /// read and closed.
    /// </summary>
    public class Form1Tests : IClassFixture<DisplayFixture>
    {
        /// <summary>
        /// Field is the private control field's name as declared in Form1. A CheckBox takes the
        /// value through Checked, and every other control, combo boxes included, through Text, so
        /// "Razor" or "ANSI" is chosen by its text. A misspelt name makes GetField return null and
        /// the call fail with a NullReferenceException.
        /// </summary>
        private static void Set(Form1 form, string field, object value)
        {
            var control = typeof(Form1).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
            control.GetType().GetProperty(control is CheckBox ? "Checked" : "Text").SetValue(control, value);
        }

        /// <summary>
        /// Clicks Parse and returns "caption: text" of the message box it shows.
        /// </summary>
        private static string Parse(string input, string output, string parserType = "Razor", string encoding = "UTF-8", bool throwExceptions = false, bool removeMarkers = true)
        {
            // Form and timer are disposed at the end of each call, so every Parse starts from a
            // new form with its own default values before the six set below.
            using (var form = new Form1())
            using (var timer = new Timer() { Interval = 50 })
            {
                form.Show();
                Set(form, "txtInput", input);
                Set(form, "txtOutput", output);
                Set(form, "cmbParserType", parserType);
                Set(form, "cmbEncoding", encoding);
                Set(form, "chkExceptions", throwExceptions);
                Set(form, "chkRemoveMarkers", removeMarkers);
                string message = null;
                // The Windows Forms timer ticks on the UI thread, and the message box's modal loop
                // keeps processing messages, so this handler runs while the click handler is still
                // blocked showing the box.
                timer.Tick += (s, e) =>
                {
                    // "MessageBoxForm" and its private "msgbox_text" field are the box window's
                    // internal type and text field, found by reflection; closing the box makes the
                    // blocked click handler return.
                    var box = Application.OpenForms.Cast<Form>().FirstOrDefault(o => o.GetType().Name == "MessageBoxForm");
                    if (box == null)
                        return;
                    message = box.Text + ": " + box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
                    box.Close();
                };
                timer.Start();
                // The Parse button's handler is invoked with the form as sender; the call returns
                // only after the timer has closed the message box, and if no box is shown, message
                // stays null and the caller's assertion fails.
                typeof(Form1).GetMethod("btnParse_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, EventArgs.Empty });
                // Both static settings are put back to true after each click, so a call that
                // cleared a checkbox cannot leave its value for the next Parse call or test.
                AnalysisSetting.ThrowAnalysisExceptions = true;
                ParserSetting.RemoveFuncMarkers = true;
                return message;
            }
        }

        /// <summary>
        /// Each call breaks one rule: an empty input, an input zip that does not exist, an output
        /// whose folder does not exist, and an output without a .zip extension. None of them may
        /// write the output.
        /// </summary>
        [Fact]
        public void Parse_checks_input_and_output_first()
        {
            var directory = SampleSite.TempDirectory();
            var output = Path.Combine(directory, "out.zip");

            Assert.Equal("Information: Can not find the input directory.", Parse("", output));
            Assert.Equal("Information: Can not find the input file.", Parse(Path.Combine(directory, "missing.zip"), output));
            Assert.Equal("Information: Can not find the output directory.", Parse(directory, Path.Combine(directory, "no", "out.zip")));
            Assert.Equal("Information: Output file must be a zip file type.", Parse(directory, Path.Combine(directory, "out.rar")));
            Assert.False(File.Exists(output));
        }

        [Fact]
        public void Parse_converts_a_folder_in_the_chosen_encoding()
        {
            // ANSI is the system's code page, Windows-1252 here.
            var ansi = Encoding.GetEncoding(1252);
            var site = SampleSite.Write(SampleSite.TempDirectory(), ansi);
            File.WriteAllText(Path.Combine(site, "index.html"), SampleSite.Files["index.html"].Replace("&copy; Acme", "© Café Straße"), ansi);
            var output = Path.Combine(SampleSite.TempDirectory(), "OutputSite.zip");

            // The input folder path ends in a separator, which must still be accepted.
            Assert.Equal("Information: Parse complete!", Parse(site + Path.DirectorySeparatorChar, output, "Razor", "ANSI"));

            // Decoding with code page 1252 makes the check on "© Café Straße" pass only when those
            // characters were written to the template in that code page.
            var entries = ParserUtilityTests.ReadZip(File.ReadAllBytes(output), ansi);
            Assert.Contains("<title>@Html.PageTitle()</title>", entries["Layouts/main/template.cshtml"]);
            Assert.Contains("© Café Straße", entries["Layouts/main/template.cshtml"]);
            // The conversion must leave no Cms_Data folder next to the test binaries.
            Assert.False(Directory.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cms_Data")));
        }

        [Fact]
        public void Parse_converts_a_zip_file()
        {
            var input = Path.Combine(SampleSite.TempDirectory(), "site.zip");
            File.WriteAllBytes(input, SampleSite.Zip().ToArray());
            var output = Path.Combine(SampleSite.TempDirectory(), "OutputSite.zip");

            Assert.Equal("Information: Parse complete!", Parse(input, output, "WebForm"));

            Assert.Contains("<%= Html.RenderPosition(\"main\") %>", ParserUtilityTests.ReadZip(File.ReadAllBytes(output))["Layouts/main/template.aspx"]);
        }

        [Fact]
        public void Parse_removes_the_markers_from_the_templates_only_when_told_to()
        {
            var input = Path.Combine(SampleSite.TempDirectory(), "site.zip");
            File.WriteAllBytes(input, SampleSite.Zip().ToArray());
            var kept = Path.Combine(SampleSite.TempDirectory(), "Kept.zip");
            var removed = Path.Combine(SampleSite.TempDirectory(), "Removed.zip");

            // The same zip is converted twice, and only the remove-markers checkbox differs
            // between the calls.
            Assert.Equal("Information: Parse complete!", Parse(input, kept, removeMarkers: false));
            Assert.Equal("Information: Parse complete!", Parse(input, removed, removeMarkers: true));

            Assert.Contains("<!--#Position Name=\"main\"-->", ParserUtilityTests.ReadZip(File.ReadAllBytes(kept))["Layouts/main/template.cshtml"]);
            Assert.DoesNotContain("<!--", ParserUtilityTests.ReadZip(File.ReadAllBytes(removed))["Layouts/main/template.cshtml"]);
        }

        [Fact]
        public void Parse_shows_a_bad_marker_with_file_and_line_when_exceptions_are_thrown()
        {
            var input = Path.Combine(SampleSite.TempDirectory(), "site.zip");
            File.WriteAllBytes(input, SampleSite.Zip(new System.Collections.Generic.KeyValuePair<string, string>("bad.html", "<html>\n<body>\n<!--#Position--><!--/#Position--></body></html>")).ToArray());
            var output = Path.Combine(SampleSite.TempDirectory(), "OutputSite.zip");

            Assert.Equal("Error: Exception File: bad.html." + Environment.NewLine + "Exception Line: 3." + Environment.NewLine + "Exception Line Position: 0." + Environment.NewLine
                + "Exception Description: Can not find the parameter key \"Name\" in <!--#Position-->." + Environment.NewLine, Parse(input, output, "NVelocity", "ANSI", true));
            // With exceptions on, the error stops the conversion before any output file is
            // written.
            Assert.False(File.Exists(output));

            // With exceptions off, the same input converts to completion.
            Assert.Equal("Information: Parse complete!", Parse(input, output, "NVelocity", "ANSI", false));
        }
    }
}
