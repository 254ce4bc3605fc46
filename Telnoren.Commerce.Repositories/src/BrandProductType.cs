/*
 * Maps the link table dbo.BrandProductType for LINQ to SQL, joining one brand to one product type.
 * Its key is the pair of ids, and each association setter keeps its id column in step with the
 * object assigned.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Telnoren.Commerce.Repositories
{
    /// <summary>
    /// Row of dbo.BrandProductType: the brand is shown under the product type.
    /// </summary>
    [Table(Name = "dbo.BrandProductType")]
    public class BrandProductType
    {
        private EntityRef<Brand> _Brand;

        private EntityRef<ProductType> _ProductType;

        /// <summary>
        /// Together with ProductTypeId it forms the composite primary key, so a given brand and
        /// product type pair can be stored once.
        /// </summary>
        [Column(DbType = "Int NOT NULL", IsPrimaryKey = true)]
        public int BrandId { get; set; }

        [Column(DbType = "Int NOT NULL", IsPrimaryKey = true)]
        public int ProductTypeId { get; set; }

        [Association(Name = "Brand_BrandProductType", Storage = "_Brand", ThisKey = "BrandId", OtherKey = "Id", IsForeignKey = true)]
        public Brand Brand
        {
            get { return _Brand.Entity; }
            set
            {
                _Brand.Entity = value;
                // Assigning null sets BrandId to 0 rather than leaving the previous id.
                BrandId = value == null ? default(int) : value.Id;
            }
        }

        [Association(Name = "ProductType_BrandProductType", Storage = "_ProductType", ThisKey = "ProductTypeId", OtherKey = "Id", IsForeignKey = true)]
        public ProductType ProductType
        {
            get { return _ProductType.Entity; }
            set
            {
                _ProductType.Entity = value;
                ProductTypeId = value == null ? default(int) : value.Id;
            }
        }
    }
}
