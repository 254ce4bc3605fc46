using System.Collections.Generic;
using Telnoren.CMS.Sites.Models;

namespace Telnoren.CMS.SiteConverter.Providers
{
    /// <summary>
    /// What one page turns into: its layout, page, views, html blocks and the script and style
    /// file names in load order.
    /// </summary>
    public interface IParseResult
    {
        Layout Layout { get; set; }
        Page Page { get; set; }
        IList<View> Views { get; set; }
        IList<HtmlBlock> HtmlBlocks { get; set; }
        IList<string> OrderedScripts { get; set; }
        IList<string> OrderedStyles { get; set; }
    }
}
