namespace Telnoren.Commerce
{
    /// <summary>
    /// A named image size. The built-in sizes have IsCustom false.
    /// </summary>
    public interface IImageSize
    {
        int Id { get; set; }
        string Name { get; set; }
        decimal Width { get; set; }
        decimal Height { get; set; }
        bool IsCustom { get; set; }
    }
}
