namespace Telnoren.HtmlFunc.Providers
{
    /// <summary>
    /// A part of a page, placed in a position or standing alone.
    /// </summary>
    public interface IPart
    {
        int? Order { get; set; }
        IPosition OwnerPosition { get; set; }
    }
}
