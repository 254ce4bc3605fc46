/*
 * Plain data holder that pairs a web control's Id, Name and Value with a product attribute.
 */
namespace Telnoren.Commerce.AddIn
{
    public class WebControlModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public IProductAttribute ProductAttribute { get; set; }
    }
}
