/*
 * Starts the application by running Form1 on an STA thread with visual styles enabled. ConsoleMain
 * is a console variant of the same flow: it zips the test folder beside bin\Debug\ into memory,
 * asks for an output folder, and writes the parsed result as OutputSite.zip with Razor and UTF-8
 * fixed.
 */
using System;
using System.Windows.Forms;
using Ionic.Zip;
using System.IO;
using Telnoren.CMS.SiteConverter.Parser;

namespace Telnoren.CMS.SiteConverter.Winform
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
        static void ConsoleMain(string[] args)
        {
            string path = AppDomain.CurrentDomain.BaseDirectory;
            // Assumes the base directory ends in bin\Debug\, stripping those ten characters to
            // reach the project's test folder.
            string testDirectory = Path.Combine(path.Substring(0, path.Length - @"bin\Debug\".Length), "test\\");

            MemoryStream memoryStream = new MemoryStream();

            using (var zipFile = new Ionic.Zip.ZipFile(System.Text.Encoding.UTF8))
            {
                zipFile.AddFiles(Directory.GetFiles(testDirectory, "*", SearchOption.AllDirectories));
                zipFile.Save(memoryStream);
            }

            // Rewinds the freshly saved archive so ParseZip reads it from the start.
            memoryStream.Position = 0;
            Console.WriteLine("Please enter the output directory,");
            Console.WriteLine("(Press enter key to output to the desktop by default):");
            string targetDirectory = Console.ReadLine();
            Console.WriteLine("Parsing...");
            Console.WriteLine();
            // An empty answer, from just pressing Enter, falls back to the desktop.
            if (string.IsNullOrEmpty(targetDirectory))
                targetDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            targetDirectory = Path.Combine(targetDirectory, "OutputSite.zip");
            MemoryStream resultStream = new MemoryStream();
            ParserUtility.ParseZip(memoryStream, resultStream, System.Text.Encoding.UTF8, ParserType.Razor);
            File.WriteAllBytes(targetDirectory, resultStream.ToArray());

            Console.WriteLine("Great! Site package has been exported to:");
            Console.WriteLine(targetDirectory);
            // Waits for a key so the console window stays open to show the result path.
            Console.ReadLine();
        }
    }
}
