/*
 * Maps one row of the category-product link table for LINQ to SQL. The two key columns together
 * form the primary key. The Category and Product references are loaded through the associations on
 * those keys. Setting either reference also copies its Id into the matching key column, and
 * setting null stores 0.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Telnoren.Commerce.Repositories
{
    /// <summary>
    /// Row of dbo.CategoryProduct: the product is listed in the category.
    /// </summary>
    [Table(Name = "dbo.CategoryProduct")]
    public class CategoryProduct
    {
        private EntityRef<Category> _Category;

        private EntityRef<Product> _Product;

        /// <summary>
        /// This column and ProductId make up one composite key, so a given category and product
        /// pair can be stored only once.
        /// </summary>
        [Column(DbType = "Int NOT NULL", IsPrimaryKey = true)]
        public int CategoryId { get; set; }

        [Column(DbType = "Int NOT NULL", IsPrimaryKey = true)]
        public int ProductId { get; set; }

        [Association(Name = "Category_CategoryProduct", Storage = "_Category", ThisKey = "CategoryId", OtherKey = "Id", IsForeignKey = true)]
        public Category Category
        {
            get { return _Category.Entity; }
            set
            {
                _Category.Entity = value;
                CategoryId = value == null ? default(int) : value.Id;
            }
        }

        [Association(Name = "Product_CategoryProduct", Storage = "_Product", ThisKey = "ProductId", OtherKey = "Id", IsForeignKey = true)]
        public Product Product
        {
            get { return _Product.Entity; }
            set
            {
                _Product.Entity = value;
                ProductId = value == null ? default(int) : value.Id;
            }
        }
    }
}
