/*
 * Converts a zip of static HTML pages into a site package built on a template zip. Each HTML file
 * is decoded and analysed into page results, which are parsed one by one through a single
 * ParserContext; that context carries the schema list and all analyse results, and the scripts and
 * styles of every page are merged into one load order. After parents are linked, the collected
 * schemas become a new content repository that is zipped into the output. Layouts, pages, views
 * and html blocks are then written with their setting files, other files are copied by the
 * directory map, order and extra files are added, and the result is saved to the caller's stream.
 */
using Ionic.Zip;
using Telnoren.HtmlFunc;
using Telnoren.CMS.SiteConverter.Models;
using Telnoren.CMS.SiteConverter.Providers;
using Telnoren.CMS.Sites.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Telnoren.CMS.Content.Models;
using Telnoren.CMS.Content.Services;
using Telnoren.CMS.Common.Runtime;
using System.Web;
using Telnoren.HtmlFunc.Providers;
using Telnoren.CMS.SiteConverter.Parser;

namespace Telnoren.CMS.SiteConverter
{
    /// <summary>
    /// Stateless apart from the static DirectoryMap, so every member is static and the static
    /// constructor runs before the first one is used.
    /// </summary>
    public class ParserUtility
    {
        /// <summary>
        /// These keys name entries in ParserContext.Items. ParseZip stores the full list of analyse
        /// results once, and replaces the current result before each page is parsed.
        /// </summary>
        public const string CachedAnalyseResultsKey = "CachedAnalyseResults";
        public const string CurrentAnalyseResultKey = "CurrentAnalyseResult";

        /// <summary>
        /// Key for the Schema list placed in the context before parsing; CreateRepository later
        /// turns every schema in that list into a repository schema and folder.
        /// </summary>
        public const string AllSchemasKey = "AllSchemas";

        #region Static fields

        /// <summary>
        /// Routes each non-HTML zip entry to an output directory in ParseZip. The first map whose
        /// From directory holds the entry wins, so the order loaded here decides ties.
        /// </summary>
        internal static List<IDirectoryMap> DirectoryMap = new List<IDirectoryMap>();

        /// <summary>
        /// Loads the maps from the file at ResDirectoryPath when it exists, and otherwise from the
        /// embedded DirectoryMap.xml. The two branches fill the list in the same way.
        /// </summary>
        static ParserUtility()
        {
            List<Models.DirectoryMap> directoryMap;
            if (File.Exists(ParserSetting.ResDirectoryPath))
            {
                directoryMap = RuntimeKit.XmlDeserialize<List<Models.DirectoryMap>>(ParserSetting.ResDirectoryPath);

                foreach (var map in directoryMap)
                {
                    DirectoryMap.Add(map);
                }
            }
            else
            {
                var embeddedResource = RuntimeKit.LoadEmbeddedResource("DirectoryMap.xml");

                directoryMap = RuntimeKit.XmlDeserialize<List<Models.DirectoryMap>>(embeddedResource);

                foreach (var map in directoryMap)
                {
                    DirectoryMap.Add(map);
                }
            }
        }

        #endregion Static fields

        #region Static Methods

        /// <summary>
        /// One file can give several analyse results, since the result is a sequence; the false
        /// flag is passed to AnalysisKit unchanged.
        /// </summary>
        public static IEnumerable<IAnalyseResult> AnalysePage(string fileName, string pageHtml)
        {
            return AnalysisKit.AnalysePage(fileName, pageHtml, false);
        }
        /// <summary>
        /// Each parser writes into the ParseResult it reaches through parser.Context.Result, which
        /// is why the result is attached to the context before any parser runs and is returned at
        /// the end. The parsers run in a fixed order: meta, file URL, label, block, menu, list,
        /// detail, view, html part and position parsers, then the page setting and layout parsers.
        /// </summary>
        public static IParseResult ParsePage(IAnalyseResult analyseResult, Telnoren.CMS.SiteConverter.Parser.IParserFactory parser)
        {
            ParseResult result = new ParseResult();
            parser.Context.Result = result;
            foreach (var item in analyseResult.Metas)
            {
                parser.MetaParser.Parse(item);
            }
            List<FileUrl> urls = new List<FileUrl>();
            foreach (var item in analyseResult.ImgTags)
            {
                urls.Add(new FileUrl() { Node = item.Node });
            }
            // Only linked stylesheets carry a URL, so inline style tags are not passed to the file
            // URL parser.
            foreach (var item in analyseResult.StyleTags)
            {
                if (item.IsLink)
                    urls.Add(new FileUrl() { Node = item.Node });
            }
            foreach (var item in analyseResult.ScriptTags)
            {
                urls.Add(new FileUrl() { Node = item.Node });
            }
            foreach (var item in analyseResult.AnchorTags)
            {
                urls.Add(new FileUrl() { Node = item.Node });
            }
            foreach (var item in urls)
            {
                parser.FileUrlParser.Parse(item);
            }
            foreach (var item in analyseResult.Labels)
            {
                parser.LabelParser.Parse(item);
            }
            foreach (var item in analyseResult.HtmlBlocks)
            {
                parser.HtmlBlockPartParser.Parse(item);
            }
            foreach (var item in analyseResult.Menus)
            {
                parser.MenuParser.Parse(item);
            }
            foreach (var item in analyseResult.Lists)
            {
                parser.ListParser.Parse(item);
            }
            foreach (var item in analyseResult.Details)
            {
                parser.DetailParser.Parse(item);
            }
            foreach (var item in analyseResult.ViewParts)
            {
                parser.ViewPartParser.Parse(item);
            }
            foreach (var item in analyseResult.HtmlParts)
            {
                parser.HtmlPartParser.Parse(item);
            }
            foreach (var item in analyseResult.Positions)
            {
                parser.PositionParser.Parse(item);
            }
            // The title is stored only when present, and cleared otherwise, as the context is
            // shared by all pages. It must be set before PageSettingParser and LayoutParser, which
            // run last.
            if (analyseResult.TitleTag != null)
                parser.Context.Items["TitleKey"] = analyseResult.TitleTag;
            else
                parser.Context.Items.Remove("TitleKey");
            parser.PageSettingParser.Parse(analyseResult.PageSetting);
            parser.LayoutParser.Parse(analyseResult.Layout);
            return result;
        }
        /// <summary>
        /// A null context is replaced by a new one, so the page parses without the schema list or
        /// the cached analyse results that ParseZip supplies.
        /// </summary>
        public static IParseResult ParsePage(IAnalyseResult analyseResult, ParserContext context, ParserType parserType = ParserType.Razor)
        {
            if (context == null)
            {
                context = new ParserContext();
            }
            return ParsePage(analyseResult, ParserPoll.GetParser(parserType, context));
        }
        /// <summary>
        /// Parse a zip file, then generate a output zip file
        /// </summary>
        /// <param name="input">Original file</param>
        /// <param name="output">Zip file output stream</param>
        /// <param name="encoding">Original file encoding</param>
        /// <param name="type">Parse type, default is razor</param>
        public static void ParseZip(ZipFile input, Stream output, Encoding encoding, ParserType type = ParserType.Razor)
        {

            // Zip entry names use '/', so paths built here are joined with the alternate separator
            // and not the platform one.
            var directorySeparator = Path.AltDirectorySeparatorChar.ToString();

            #region Validate the zip file

            // The query is lazy and runs again for Count, FirstOrDefault and the analyse loop,
            // each time over the same entries.
            var htmlFiles = input.Where(o => !o.IsDirectory && IsHtmlFile(o.FileName));

            // A zip without any .htm or .html file is rejected before the template is opened.
            if (htmlFiles.Count() == 0)
            {
                throw new Exception("Can not find any html file.");
            }

            string zipBaseDirectory = string.Empty;//the directory path in zip

            //Use the first html file's directory under zip
            ZipEntry htmlEntry = htmlFiles.FirstOrDefault();

            if (htmlEntry != null)
            {
                // Example: for the first entry "site/index.html" the base directory becomes
                // "site/". For an HTML file at the zip root it stays empty, so every later path is
                // resolved from the root.
                zipBaseDirectory = Path.GetDirectoryName(htmlEntry.FileName).Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

                if (zipBaseDirectory.Length > 0)
                    zipBaseDirectory += directorySeparator;
            }

            #endregion

            ZipFile outputZip = null;
            // A template zip at SiteTemplatePath takes precedence, and the embedded
            // TemplateSite.zip is used when the setting is blank or the file is missing.
            if (!string.IsNullOrWhiteSpace(ParserSetting.SiteTemplatePath) && File.Exists(ParserSetting.SiteTemplatePath))
            {
                outputZip = ZipFile.Read(ParserSetting.SiteTemplatePath, new ReadOptions { Encoding = Encoding.UTF8 });
            }
            else
            {
                var stream = RuntimeKit.LoadEmbeddedResource("TemplateSite.zip");
                outputZip = ZipFile.Read(stream, new ReadOptions { Encoding = Encoding.UTF8 });
            }

            List<IAnalyseResult> analyseResults = new List<IAnalyseResult>();
            //Analyse all html file
            foreach (var entry in htmlFiles)
            {
                MemoryStream htmlStream = new MemoryStream();
                entry.OpenReader().CopyTo(htmlStream);
                // TrimStart removes a leading byte order mark that survives decoding, so the
                // analyser sees the markup from its first tag.
                string htmlContent = encoding.GetString(htmlStream.ToArray()).TrimStart('\uFEFF');
                var fileName = Path.GetFileName(entry.FileName);
                analyseResults.AddRange(AnalysePage(fileName, htmlContent));
            }

            List<IParseResult> parsedResults = new List<IParseResult>();

            List<string> mergedScripts = new List<string>();
            List<string> mergedStyles = new List<string>();

            List<Schema> schemas = new List<Schema>();

            // A single context is shared by all pages, so schemas gathered from one page remain
            // visible while later pages are parsed.
            ParserContext context = new ParserContext();
            context.Items.Add(AllSchemasKey, schemas);
            context.Items.Add(CachedAnalyseResultsKey, analyseResults);

            foreach (var analyseResult in analyseResults)
            {
                context.Items[CurrentAnalyseResultKey] = analyseResult;

                // Scripts and styles are merged in page order, so the first page decides the
                // starting order and later pages insert their new names around the names they
                // share.
                IParseResult parsedResult = ParsePage(analyseResult, context, type);

                //merge the styles and scripts
                MergeStringList(parsedResult.OrderedScripts, mergedScripts);
                MergeStringList(parsedResult.OrderedStyles, mergedStyles);

                parsedResults.Add(parsedResult);
            }


            //Match parent
            foreach (var parsedResult in parsedResults)
            {
                // First throws when no analyse result has a page setting whose name equals the
                // parsed page's name, ignoring case.
                var analyseResult = analyseResults.Where(o => o.PageSetting.Name.IgnoreCaseEquals(parsedResult.Page.Name)).First();
                var parentName = analyseResult.PageSetting.Parent;
                // Parents are assigned only after all pages are parsed, so a page can name a
                // parent that appears later in the file order. A parent that is no page leaves the
                // page without one.
                if (!string.IsNullOrEmpty(parentName))
                    parsedResult.Page.Parent = parsedResults.Where(o => o.Page.Name.IgnoreCaseEquals(parentName)).Select(o => o.Page).FirstOrDefault();
            }

            //Create repository
            var repository = CreateRepository(input, zipBaseDirectory, schemas);
            if (repository != null)
            {
                //Prepare the repository, and add them to the output zip.
                MemoryStream repositoryZipStream = new MemoryStream();
                // The repository's files are read back from its directory under the base physical
                // path. Each name loses the directory prefix plus one separator, so the entries
                // are relative to the repository root.
                var repositoryDirectory = Path.Combine(Content.Models.Paths.RepositoryPath.BasePhysicalPath, repository.Name);
                var repositoryZip = new ZipFile(Encoding.UTF8);
                var repositoryFiles = Directory.GetFiles(repositoryDirectory, "*", SearchOption.AllDirectories);
                foreach (var item in repositoryFiles)
                {
                    repositoryZip.AddEntry(item.Substring(repositoryDirectory.Length + 1), File.ReadAllBytes(item));
                }
                repositoryZip.Save(repositoryZipStream);
                // Save leaves the stream at its end, and it is rewound so the entry is read from
                // the start when the output zip is saved.
                repositoryZipStream.Position = 0;
                outputZip.AddEntry(repository.Name + ".zip", repositoryZipStream);
                //Delete the temp repository file
                try
                {
                    // Failing to remove the temporary directory is ignored, because the repository
                    // zip is already held in memory.
                    Directory.Delete(repositoryDirectory, true);
                }
                catch (Exception)
                {
                }

                //Change site setting
                var siteSettingEntry = outputZip.Entries.Where(o => "setting.config".IgnoreCaseEquals(o.FileName)).FirstOrDefault();
                if (siteSettingEntry != null)
                {
                    MemoryStream stream = new MemoryStream();
                    siteSettingEntry.OpenReader().CopyTo(stream);
                    stream.Position = 0;
                    // The template's root setting.config is read as a Site and written back
                    // pointing at the new repository, with its domains cleared.
                    DataContractSerializer serializer = new DataContractSerializer(typeof(Telnoren.CMS.Sites.Models.Site));
                    var site = (Telnoren.CMS.Sites.Models.Site)serializer.ReadObject(stream);
                    site.Repository = repository.Name;
                    site.Domains = null;
                    MemoryStream newstream = new MemoryStream();
                    serializer.WriteObject(newstream, site);
                    newstream.Position = 0;
                    outputZip.UpdateEntry(siteSettingEntry.FileName, newstream);
                }
            }

            #region Save setting of each page, view, html block

            // Writes any setting object as "setting.config" inside its directory, serialized with
            // its runtime type and the given known types.
            Action<string, object, IEnumerable<Type>> saveSetting = (fileDirectory, entry, knownTypes) =>
            {
                MemoryStream settingStream = new MemoryStream();
                DataContractSerializer serializer = new DataContractSerializer(entry.GetType(), knownTypes);
                serializer.WriteObject(settingStream, entry);
                settingStream.Position = 0;
                outputZip.AddEntry(ZipPathCombine(fileDirectory, "setting.config"), settingStream);
            };

            foreach (IParseResult parsedResult in parsedResults)
            {
                //Save layout
                var layout = parsedResult.Layout;
                if (layout != null)
                {
                    // A layout is written only when at least one parsed page names it as its
                    // layout.
                    if (parsedResults.Count(o => o.Page.Layout.IgnoreCaseEquals(layout.Name)) > 0)
                    {
                        var layoutDirectory = ZipPathCombine(string.Join(directorySeparator, layout.RelativePaths), layout.Name);

                        var layoutName = ZipPathCombine(layoutDirectory, layout.TemplateFileName);
                        // The Contains check on existing entries keeps a layout that is shared by
                        // several pages from being added again; views and html blocks are
                        // deduplicated in the same way.
                        if (outputZip.Count(o => o.FileName.Contains(layoutName)) == 0)
                        {
                            outputZip.AddEntry(layoutName, layout.Body, encoding);
                            saveSetting(layoutDirectory, layout, new Type[] { typeof(Telnoren.CMS.Sites.Models.Layout) });
                        }
                    }
                }

                //Save page
                var page = parsedResult.Page;
                if (page != null)
                {
                    // The page path is its RelativePaths joined with '/' plus the page name.
                    // Unlike layouts and views, each parsed page is written without a duplicate
                    // check.
                    var pageDirectory = ZipPathCombine(string.Join(directorySeparator, page.RelativePaths), page.Name);
                    saveSetting(pageDirectory, page, new Type[] { typeof(Page) });
                }

                //Save view
                foreach (var view in parsedResult.Views)
                {
                    var viewDirectory = ZipPathCombine(string.Join(directorySeparator, view.RelativePaths), view.Name);
                    var viewName = ZipPathCombine(viewDirectory, view.TemplateFileName);
                    if (outputZip.Count(o => o.FileName.Contains(viewName)) == 0)
                    {
                        outputZip.AddEntry(viewName, view.Body, encoding);
                        saveSetting(viewDirectory, view, new Type[] { typeof(Telnoren.CMS.Sites.Models.View) });
                    }
                }

                //Save html block
                foreach (var block in parsedResult.HtmlBlocks)
                {
                    var blockDirectory = ZipPathCombine(string.Join(directorySeparator, block.RelativePaths), block.Name);
                    var fileName = ZipPathCombine(blockDirectory, block.DataFileName);
                    if (outputZip.Count(o => o.FileName.Contains(fileName)) == 0)
                    {
                        // Html blocks store only their body as a data file, with no
                        // setting.config.
                        outputZip.AddEntry(fileName, block.Body, encoding);
                    }
                }
            }

            #endregion

            #region Copy other resources, include css, js, images, or other files to the output zip.
            var otherFiles = input.Entries.Where(o => !o.IsDirectory && !IsHtmlFile(o.FileName));
            foreach (var entry in otherFiles)
            {
                foreach (var map in DirectoryMap)
                {
                    // Example: with base "site/", map From "css" and To "Themes/Default", the
                    // source is "site/css". The entry "site/css/a/b.css" gives the relative name
                    // "/a/b.css", which ZipPathCombine trims and joins into
                    // "Themes/Default/a/b.css".
                    var sourceDirectory = ZipPathCombine(zipBaseDirectory, map.From);

                    if (IsInDirectory(entry.FileName, sourceDirectory))
                    {
                        MemoryStream stream = new MemoryStream();
                        entry.OpenReader().CopyTo(stream);
                        // Empty entries are not copied, and entries that fall under no map are
                        // left out of the output.
                        if (stream.Length > 0)
                        {
                            stream.Position = 0;
                            var relativeName = entry.FileName.Substring(sourceDirectory.Length);
                            outputZip.AddEntry(ZipPathCombine(map.To, relativeName), stream);
                        }
                        break;
                    };
                }
            }
            #endregion

            #region Save the order file
            // An order file is written only when more than one name was merged, since a single
            // file needs no ordering. It is added with the hidden attribute.
            if (mergedScripts.Count > 1)
            {
                var orderScripts = string.Join(Environment.NewLine, mergedScripts);
                outputZip.AddEntry("Scripts/Order.txt", orderScripts, encoding).Attributes = FileAttributes.Hidden;
            }
            if (mergedStyles.Count > 1)
            {
                var orderStyles = string.Join(Environment.NewLine, mergedStyles);
                outputZip.AddEntry("Themes/Default/Order.txt", orderStyles, encoding).Attributes = FileAttributes.Hidden;
            }
            #endregion

            #region Copy extra files to output zip.
            foreach (var fileName in new string[] { "preview.png", "Design.site" })
            {
                // Takes the first entry whose name starts with the extra file's path under the
                // base directory, and places it at the output root under the plain file name.
                var entry = input.Entries.Where(o => o.FileName.IgnoreCaseStartsWith(ZipPathCombine(zipBaseDirectory, fileName))).FirstOrDefault();
                if (entry != null)
                    outputZip.AddEntry(fileName, entry.OpenReader());
            }

            #endregion

            // Streams handed to AddEntry, including the readers opened on input entries, are read
            // during Save, so the input zip has to remain open until this call.
            outputZip.Save(output);

            outputZip.Dispose();
        }

        public static void ParseZip(Stream input, Stream output, Encoding encoding, ParserType type = ParserType.Razor)
        {
            // Disposing the input ZipFile leaves the caller's stream open.
            using (ZipFile templateInput = ZipFile.Read(input))
            {
                ParseZip(templateInput, output, encoding, type);
            }
        }

        /// <summary>
        /// The file stream is closed once the conversion returns.
        /// </summary>
        public static void ParseZip(string input, Stream output, Encoding encoding, ParserType type = ParserType.Razor)
        {
            using (var stream = File.OpenRead(input))
            {
                ParseZip(stream, output, encoding, type);
            }
        }

        /// <summary>
        /// Matches the .htm and .html extensions regardless of case.
        /// </summary>
        internal static bool IsHtmlFile(string fileName)
        {
            return fileName.IgnoreCaseEndsWith(".htm")
                || fileName.IgnoreCaseEndsWith(".html");
        }

        /// <summary>
        /// Whether the path lies in the directory (a path of ZipPathCombine); the empty directory
        /// holds every path.
        /// </summary>
        internal static bool IsInDirectory(string path, string directory)
        {
            // Appending "/" keeps sibling directories apart: "site/cssx/a.css" is not in
            // "site/css", while "site/css/a.css" is.
            return directory.Length == 0 || path.IgnoreCaseStartsWith(directory + "/");
        }

        /// <summary>
        /// Null and empty parts are skipped, and each remaining part loses leading and trailing '/'
        /// and '\' before the parts are joined with '/'. Example: ("a/", "/b", null, "c") gives
        /// "a/b/c". A part made only of separators still counts, so ("a", "/") gives "a/".
        /// </summary>
        internal static string ZipPathCombine(params string[] paths)
        {
            var directorySeparator = Path.AltDirectorySeparatorChar.ToString();
            List<string> list = new List<string>();
            for (int i = 0; i < paths.Length; i++)
            {
                if (!string.IsNullOrEmpty(paths[i]))
                {
                    list.Add(paths[i].Trim(Path.AltDirectorySeparatorChar).Trim(Path.DirectorySeparatorChar));
                }
            }
            return string.Join(directorySeparator, list);
        }

        private static void MergeStringList(IList<string> mergeFrom, IList<string> mergeTo)
        {
            // MergeStringList keeps mergeTo free of duplicates and places each new name just after
            // the last name it shares with mergeFrom, or at the start before any shared name.
            // Example: mergeTo is [a.js, c.js] and mergeFrom is [a.js, b.js, c.js]. a.js matches at
            // index 0, so b.js is inserted at 0 + 1 = 1, giving [a.js, b.js, c.js].
            int space = 0; //Unmatched position index.
            int matchIndex = -1; //Last matched from the values in the mergeFrom, -1 before any match.
            for (int i = 0; i < mergeFrom.Count; i++)
            {
                space++;
                // Only the file name is compared and stored, so scripts with the same name in
                // different folders count as one. IndexOf compares case-sensitively.
                string value = System.IO.Path.GetFileName(mergeFrom[i]);
                int index = mergeTo.IndexOf(value);
                //The value not exists, try to insert to near value by the lastMatchIndex
                if (index == -1)
                {
                    // space counts the names seen since the last match, so consecutive new names
                    // stay in their own order. Example: mergeTo [a.js], mergeFrom [x.js, y.js]:
                    // x.js goes to -1 + 1 = 0, then y.js to -1 + 2 = 1, giving [x.js, y.js, a.js].
                    int insertIndex = matchIndex + space;

                    // An index past the end, for instance after many unmatched names, appends
                    // instead of inserting.
                    if (insertIndex >= mergeTo.Count)
                    {
                        mergeTo.Add(value);
                    }
                    else
                    {
                        mergeTo.Insert(insertIndex, value);
                    }
                }
                else
                {
                    // A match resets the gap, so the next new name is inserted directly after the
                    // matched position.
                    space = 0;
                    matchIndex = index;
                }
            }
        }

        private static Telnoren.CMS.Content.Models.Repository CreateRepository(ZipFile input, string zipBaseDirectory, IList<Schema> schemas)
        {
            // The repository takes a random GUID name without hyphens. ParseZip later uses this
            // name for the repository zip and the site setting.
            var name = Guid.NewGuid().ToString().Replace("-", string.Empty);
            Telnoren.CMS.Content.Models.Repository repository = new Telnoren.CMS.Content.Models.Repository(name);
            repository.EnableCustomTemplate = true;
            RepositoryManager repositoryManager = EngineContext.Current.Resolve<RepositoryManager>();
            repositoryManager.Add(repository);

            foreach (var schema in schemas)
            {
                var schemaName = schema.Name;
                Schema newSchema = new Schema(repository, schemaName);

                //Copy columns
                foreach (var column in schema.Columns)
                {
                    // Columns are copied with DefaultValue and Tooltip cleared. The source
                    // schema's default values are used only for the sample content created below.
                    newSchema.Columns.Add(new Column()
                    {
                        Name = column.Name,
                        Label = column.Label,
                        ControlType = column.ControlType,
                        ShowInGrid = column.ShowInGrid,
                        DataType = column.DataType,
                        Order = column.Order,
                        DefaultValue = null,
                        Tooltip = null
                    });
                }

                var schemaManager = EngineContext.Current.Resolve<SchemaManager>();
                schemaManager.Add(repository, newSchema);
                // The list, create, edit, grid, search and preview forms are all regenerated from
                // the copied columns.
                schemaManager.ResetForm(repository, schemaName, FormType.List | FormType.Create | FormType.Edit | FormType.Grid | FormType.Search | FormType.Preview);

                //Add TextFolder
                var folderName = schema.Name;
                // Each schema gets a text folder of the same name that is bound to it, and the
                // sample content is stored there.
                Telnoren.CMS.Content.Models.TextFolder folder = new Telnoren.CMS.Content.Models.TextFolder(repository, folderName);
                folder.SchemaName = schemaName;

                TextFolderManager folderManager = EngineContext.Current.Resolve<TextFolderManager>();
                folderManager.Add(repository, folder);

                //Add default content
                TextContentManager contentManager = EngineContext.Current.Resolve<TextContentManager>();
                var userValues = new System.Collections.Specialized.NameValueCollection();
                userValues.Add("Published", "True");
                var files = new HttpFileCollectionCustomizable();
                foreach (var column in schema.Columns)
                {
                    // A file column's default value is a path relative to the zip's base
                    // directory. When that entry exists and is non-empty, it is attached as an
                    // uploaded file under the column name; otherwise the column gets no value.
                    if (ParserSetting.ControlType_File.IgnoreCaseEquals(column.ControlType))
                    {
                        var filePath = ZipPathCombine(zipBaseDirectory, column.DefaultValue);

                        var entry = input.Entries.Where(o => o.FileName.IgnoreCaseEquals(filePath)).FirstOrDefault();
                        if (entry != null)
                        {
                            var stream = new MemoryStream();
                            entry.OpenReader().CopyTo(stream);
                            if (stream.Length > 0)
                            {
                                var fileName = Path.GetFileName(filePath);
                                files.AddFile(column.Name, new HttpPostedFileCustomizable(fileName, stream));
                            }
                        }
                    }
                    else
                    {
                        userValues.Add(column.Name, column.DefaultValue);
                    }
                }

                // DefaultTextContentCount published items with identical values are added. With a
                // count of zero the folder stays empty.
                for (int i = 0; i < ParserSetting.DefaultTextContentCount; i++)
                {
                    // Every file stream is rewound before each Add, because the copy left it at
                    // its end and each earlier Add may have read it through.
                    for (int j = 0; j < files.Count; j++)
                            files[j].InputStream.Position = 0;
                    contentManager.Add(repository, folder, userValues, files, null, "");
                }


            }

            return repository;
        }
        #endregion Static Methods
    }
}
