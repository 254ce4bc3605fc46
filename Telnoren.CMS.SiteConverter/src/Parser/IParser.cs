namespace Telnoren.CMS.SiteConverter.Parser
{
    /// <summary>
    /// Turns one analysed item of a page into the result of its context.
    /// </summary>
    public interface IParser<T>
    {
        ParserContext Context { get; }

        void Parse(T item);
    }
}
