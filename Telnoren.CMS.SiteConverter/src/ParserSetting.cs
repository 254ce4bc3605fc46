/*
 * Process-wide parser options held in static fields and shared by every caller. Several setters
 * reject bad values with a plain Exception: template and mapping paths must point to existing
 * files when they are set, and the numeric Repeater and TextContent defaults must be at least 1.
 * The getters do no checks, so the two path settings stay null until they are assigned. The
 * control-type constants name the widget element kinds, and TextBox is the default.
 */
using Telnoren.CMS.SiteConverter.Parser;
using System;
using System.IO;

namespace Telnoren.CMS.SiteConverter
{
    public class ParserSetting
    {
        /// <summary>
        /// A const, so its value is fixed at compile time into any code that uses it.
        /// </summary>
        public const ParserType DefaultParserType = ParserType.Razor;
        public const string ControlType_Date = "Date";
        public const string ControlType_File = "File";
        public const string ControlType_Textbox = "TextBox";
        public const string ControlType_Textarea = "TextArea";
        public const string ControlType_Tinymce = "Tinymce";
        /// <summary>
        /// Static and unsynchronized, so a change affects all parsing in the process.
        /// </summary>
        private static bool _removeFuncMarkers = true;
        public static bool RemoveFuncMarkers
        {
            get { return ParserSetting._removeFuncMarkers; }
            set { ParserSetting._removeFuncMarkers = value; }
        }
        private static string _siteTemplatePath;
        /// <summary>
        /// Gets or sets site template zip file path.
        /// </summary>
        public static string SiteTemplatePath
        {
            get { return ParserSetting._siteTemplatePath; }
            set
            {
                // The file is checked only at assignment time. Passing null or empty fails
                // File.Exists and throws, so the setting can't be cleared once set.
                if (!File.Exists(value))
                {
                    throw new Exception("Can not find the site template zip file.");
                }
                ParserSetting._siteTemplatePath = value;
            }
        }

        private static string _resDirectoryPath;
        /// <summary>
        /// Gets or sets resource directory mapping file.
        /// </summary>
        public static string ResDirectoryPath
        {
            get { return ParserSetting._resDirectoryPath; }
            set
            {
                // Same rule as SiteTemplatePath: the mapping file must exist when the path is
                // assigned, not when it is read.
                if (!File.Exists(value))
                {
                    throw new Exception("Can not find the resource mapping file.");
                }
                ParserSetting._resDirectoryPath = value;
            }
        }

        private static string _defaultControlType = ControlType_Textbox;
        /// <summary>
        /// Default widget element type when parse a html block.
        /// </summary>
        public static string DefaultControlType
        {
            get { return ParserSetting._defaultControlType; }
            // Not checked against the ControlType constants, so any string is stored.
            set { ParserSetting._defaultControlType = value; }
        }
        private static int _defaultPageSize = 5;

        /// <summary>
        /// Default Repeater widget page size.
        /// </summary>
        public static int DefaultPageSize
        {
            get { return ParserSetting._defaultPageSize; }
            set
            {
                // Zero and negative values throw, and the previous value is kept. For example, 0
                // throws and the page size stays at 5.
                if (value < 1)
                {
                    throw new Exception("Page size can not less then 1.");
                }
                ParserSetting._defaultPageSize = value;
            }
        }

        private static int _defaultTakeTop = 100;
        /// <summary>
        /// Default Repeater widget take top.
        /// </summary>
        public static int DefaultTakeTop
        {
            get { return ParserSetting._defaultTakeTop; }
            set
            {
                // Requires at least 1. A rejected value leaves the default of 100 in place.
                if (value < 1)
                {
                    throw new Exception("Take top can not less then 1.");
                }
                ParserSetting._defaultTakeTop = value;
            }
        }

        private static int _defaultTextContentCount = 5;
        /// <summary>
        /// Default TextContent widget content count.
        /// </summary>
        public static int DefaultTextContentCount
        {
            get { return ParserSetting._defaultTextContentCount; }
            set
            {
                // Requires at least 1, like the Repeater settings. A failed set leaves the current
                // count unchanged.
                if (value < 1)
                {
                    throw new Exception("Content count can not less then 1.");
                }
                ParserSetting._defaultTextContentCount = value;
            }
        }
    }
}
