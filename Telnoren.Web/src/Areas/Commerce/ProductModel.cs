namespace Telnoren.Web.Areas.Commerce
{
    /// <summary>
    /// One row of the product lists of a brand or a category in the admin.
    /// </summary>
    public class ProductModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string BrandName { get; set; }
        public string ProductTypeName { get; set; }
    }
}
