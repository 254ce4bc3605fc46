using Telnoren.HtmlFunc.Function;

namespace Telnoren.HtmlFunc.Providers
{
    /// <summary>
    /// One field of a content item.
    /// </summary>
    public interface IDataItem : IFuncMarker
    {
        string ColumnName { get; set; }
        string ControlType { get; set; }
        bool? ShowInGrid { get; set; }
        int? Order { get; set; }
    }
}
