/*
 * Holds the outcome of parsing a page: the layout, the page, its views, its HTML blocks, and the
 * script and style references in order. The constructor fills every member, so callers can add to
 * the lists without null checks. Layout and Page start as CmsLayout and CmsPage, so file-extension
 * derivation applies unless they are replaced. DirectoryMap is a From/To pair that XmlSerializer
 * reads and writes as attributes of a ResDirectoryMap element.
 */
using Telnoren.CMS.Sites.Models;
using Telnoren.CMS.SiteConverter.Providers;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Telnoren.CMS.SiteConverter.Models
{
    public class ParseResult:IParseResult
    {
        public ParseResult()
        {
            // The concrete subtypes carry the engine-based FileExtension logic and the base
            // contract names.
            Layout = new CmsLayout();
            Page = new CmsPage();
            Views = new List<View>();
            HtmlBlocks = new List<HtmlBlock>();
            OrderedScripts = new List<string>();
            OrderedStyles = new List<string>();
        }
        public Layout Layout
        {
            get;
            set;
        }

        public Page Page
        {
            get;
            set;
        }

        public IList<View> Views
        {
            get;
            set;
        }

        public IList<HtmlBlock> HtmlBlocks
        {
            get;
            set;
        }

        public IList<string> OrderedScripts
        {
            get;
            set;
        }

        public IList<string> OrderedStyles
        {
            get;
            set;
        }

    }

    [Serializable]
    [XmlType("ResDirectoryMap")]
    public class DirectoryMap : IDirectoryMap
    {
        [XmlAttribute("From")]
        public string From { get; set; }
        [XmlAttribute("To")]
        public string To { get; set; }
    }
}
