/*
 * Maps dbo.Category for LINQ to SQL as a self-referencing tree and exports it through MEF as
 * ICategory. The mapped side uses EntityRef and EntitySet associations that LINQ to SQL loads. The
 * interface side builds queries on the Entity base's DataContext. Parent is cached while its Id
 * matches ParentId. Children and Products return a fresh IQueryable on every read, which runs only
 * when enumerated.
 */
using System.ComponentModel.Composition;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;

namespace Telnoren.Commerce.Repositories
{
    /// <summary>
    /// Row of dbo.Category: a node of the category tree (ParentId null at the top), holding
    /// products through dbo.CategoryProduct.
    /// </summary>
    [Table(Name = "dbo.Category")]
    [Export(typeof(ICategory))]
    public class Category : Entity, ICategory
    {
        private EntityRef<Category> _Parent;

        /// <summary>
        /// Created along with the object, so Children is never null, even before LINQ to SQL
        /// attaches the set.
        /// </summary>
        private EntitySet<Category> _Children = new EntitySet<Category>();

        private EntitySet<CategoryProduct> _Products = new EntitySet<CategoryProduct>();

        private ICategory _Parent_For_Entity;

        [Column(DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true, AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        [Column(DbType = "Int")]
        public int? ParentId { get; set; }

        [Column(DbType = "NVarChar(255) NOT NULL", CanBeNull = false)]
        public string Name { get; set; }

        [Column(DbType = "NVarChar(MAX)")]
        public string Description { get; set; }

        [Column(DbType = "NVarChar(500)")]
        public string Photo { get; set; }

        [Association(Name = "Category_Category", Storage = "_Parent", ThisKey = "ParentId", OtherKey = "Id", IsForeignKey = true)]
        public Category Parent
        {
            get { return _Parent.Entity; }
            set
            {
                _Parent.Entity = value;
                ParentId = value == null ? default(int?) : value.Id;
            }
        }

        /// <summary>
        /// Shares its association name with Parent, making the two ends of one relation: a child's
        /// ParentId points at this Id.
        /// </summary>
        [Association(Name = "Category_Category", Storage = "_Children", ThisKey = "Id", OtherKey = "ParentId")]
        public EntitySet<Category> Children
        {
            get { return _Children; }
            // Assign replaces the set's contents rather than the set instance, so the association
            // keeps tracking the same EntitySet.
            set { _Children.Assign(value); }
        }

        /// <summary>
        /// The category's product links, one per product, so that a query can count or reach the
        /// category's products by this name.
        /// </summary>
        [Association(Name = "Category_CategoryProduct", Storage = "_Products", ThisKey = "Id", OtherKey = "CategoryId")]
        public EntitySet<CategoryProduct> Products
        {
            get { return _Products; }
            set { _Products.Assign(value); }
        }

        ICategory ICategory.Parent
        {
            get
            {
                if (ParentId == null)
                {
                    return null;
                }
                // Reused while its Id equals ParentId; a top-level category (ParentId null) has
                // already returned null without a query.
                if (_Parent_For_Entity == null || _Parent_For_Entity.Id != ParentId)
                {
                    _Parent_For_Entity = DataContext.Categories.Where(i => i.Id == this.ParentId).FirstOrDefault();
                }
                return _Parent_For_Entity;
            }
            set
            {
                _Parent_For_Entity = value;
                ParentId = value == null ? default(int?) : value.Id;
            }
        }

        IQueryable<ICategory> ICategory.Children
        {
            // A new deferred query on each read; nothing is cached, so it reflects the database at
            // the time it is enumerated.
            get { return DataContext.Categories.Where(i => i.ParentId == this.Id); }
        }

        IQueryable<IProduct> ICategory.Products
        {
            // Keeps products for which some CategoryProduct row links this category's Id to the
            // product's Id. Because the filter runs over Products, a product linked twice still
            // appears once.
            get { return DataContext.Products.Where(p => DataContext.CategoryProducts.Any(i => i.CategoryId == this.Id && i.ProductId == p.Id)); }
        }
    }
}
