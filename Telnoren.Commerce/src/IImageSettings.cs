using System.Collections.Generic;

namespace Telnoren.Commerce
{
    /// <summary>
    /// The image sizes the shop renders: four built-in ones and any custom ones.
    /// </summary>
    public interface IImageSettings
    {
        IImageSize Thumbnail { get; set; }
        IImageSize Detail { get; set; }
        IImageSize List { get; set; }
        IImageSize Cart { get; set; }
        List<IImageSize> CustomSizes { get; set; }
    }
}
