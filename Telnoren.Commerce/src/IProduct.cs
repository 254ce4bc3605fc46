using System.Collections.Generic;
using System.Linq;

namespace Telnoren.Commerce
{
    /// <summary>
    /// A product. What is sold are its sale items, one per combination of variation values.
    /// </summary>
    public interface IProduct
    {
        int Id { get; set; }
        string Name { get; set; }
        string Summary { get; set; }
        string Description { get; set; }
        string PackageSize { get; set; }
        decimal? Weight { get; set; }
        IBrand Brand { get; set; }
        IProductType ProductType { get; set; }
        ITax Tax { get; set; }
        List<IProductCustomField> ProductCustomFields { get; set; }
        List<ISaleItem> SaleItems { get; set; }
        List<IProductImage> ProductImages { get; set; }
        List<ICategory> Categories { get; set; }
        IQueryable<IProductQuestion> ProductQuestions { get; }
        IQueryable<IProductReview> ProductReviews { get; }
    }
}
