namespace Telnoren.CMS.SiteConverter.Providers
{
    /// <summary>
    /// Maps a folder of the html site (From) to a folder of the output site (To).
    /// </summary>
    public interface IDirectoryMap
    {
        string From { get; set; }
        string To { get; set; }
    }
}
