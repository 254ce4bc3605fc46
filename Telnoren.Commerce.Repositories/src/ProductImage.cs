/*
 * Maps one product picture row for LINQ to SQL and exports it through MEF as IProductImage. The
 * product can be reached two ways, and the two share only the ProductId key. One is the mapped
 * Product association over an EntityRef. The other is the interface property, which looks the
 * product up through DataContext and keeps its own cached copy. Setting either one rewrites
 * ProductId, and the interface getter reloads whenever ProductId no longer matches its cached
 * product.
 */
using System.ComponentModel.Composition;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;

namespace Telnoren.Commerce.Repositories
{
    /// <summary>
    /// Row of dbo.ProductImage: the file name of one picture of a product; CoverImage marks the
    /// one shown first.
    /// </summary>
    [Table(Name = "dbo.ProductImage")]
    [Export(typeof(IProductImage))]
    public class ProductImage : Entity, IProductImage
    {
        private EntityRef<Product> _Product;

        /// <summary>
        /// Cache for the interface Product only; the mapped Product association neither reads nor
        /// writes it.
        /// </summary>
        private IProduct _Product_For_Entity;

        [Column(DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true, AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int ProductId { get; set; }

        [Column(DbType = "NVarChar(500) NOT NULL", CanBeNull = false)]
        public string Name { get; set; }

        [Column(DbType = "Bit NOT NULL")]
        public bool CoverImage { get; set; }

        [Association(Name = "Product_ProductImage", Storage = "_Product", ThisKey = "ProductId", OtherKey = "Id", IsForeignKey = true)]
        public Product Product
        {
            get { return _Product.Entity; }
            set
            {
                _Product.Entity = value;
                // ProductId is a non-nullable int, so clearing the product stores 0 rather than a
                // null key.
                ProductId = value == null ? default(int) : value.Id;
            }
        }

        IProduct IProductImage.Product
        {
            get
            {
                // Reload when nothing is cached or ProductId moved on. For example, if the mapped
                // Product is set to product 7 while product 3 is cached, this fetches 7. When no
                // row matches, the cache stays null and every read queries again.
                if (_Product_For_Entity == null || _Product_For_Entity.Id != ProductId)
                {
                    _Product_For_Entity = DataContext.Products.Where(i => i.Id == this.ProductId).FirstOrDefault();
                }
                return _Product_For_Entity;
            }
            set
            {
                _Product_For_Entity = value;
                ProductId = value == null ? default(int) : value.Id;
            }
        }
    }
}
