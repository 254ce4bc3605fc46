namespace Telnoren.CMS.SiteConverter.Parser
{
    /// <summary>
    /// The view engine the templates are written for; the name is the layout's and view's
    /// EngineName.
    /// </summary>
    public enum ParserType
    {
        Razor,
        WebForm,
        NVelocity
    }
}
