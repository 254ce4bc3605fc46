using System.Collections.Generic;
using System.Linq;

namespace Telnoren.Commerce.Repositories
{
    /// <summary>
    /// A brand as the Brands query projects it: its product types as a query over the link
    /// table, its products as the brand's product set.
    /// </summary>
    public class QueryableBrand : IBrand
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Logo { get; set; }

        public IQueryable<IProductType> ProductTypes { get; set; }

        public IEnumerable<Product> Products { get; set; }

        IQueryable<IProduct> IBrand.Products
        {
            get { return (Products ?? Enumerable.Empty<Product>()).AsQueryable<IProduct>(); }
        }
    }
}
