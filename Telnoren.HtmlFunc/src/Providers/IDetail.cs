using System.Collections.Generic;

namespace Telnoren.HtmlFunc.Providers
{
    /// <summary>
    /// A view showing one content item of a folder.
    /// </summary>
    public interface IDetail : IViewPart
    {
        string FolderName { get; set; }
        IList<IDataItem> DataItems { get; set; }
    }
}
