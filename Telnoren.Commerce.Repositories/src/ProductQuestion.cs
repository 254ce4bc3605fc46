/*
 * Maps a product question row for LINQ to SQL and exports it through MEF as IProductQuestion. The
 * question fields and the answer fields sit on the same row. The product can be set through the
 * mapped Product association or through the interface property. Both write ProductId, and the
 * interface getter fetches the product through DataContext and caches it until ProductId changes.
 */
using System;
using System.ComponentModel.Composition;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;

namespace Telnoren.Commerce.Repositories
{
    /// <summary>
    /// Row of dbo.ProductQuestion: a visitor's question on a product and the shop's answer.
    /// </summary>
    [Table(Name = "dbo.ProductQuestion")]
    [Export(typeof(IProductQuestion))]
    public class ProductQuestion : Entity, IProductQuestion
    {
        private EntityRef<Product> _Product;

        /// <summary>
        /// Cache for the interface Product; the mapped association keeps its own reference in
        /// _Product.
        /// </summary>
        private IProduct _Product_For_Entity;

        [Column(DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true, AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int ProductId { get; set; }

        [Column(DbType = "NVarChar(MAX)")]
        public string Question { get; set; }

        [Column(DbType = "NVarChar(255)")]
        public string QuestionBy { get; set; }

        [Column(DbType = "NVarChar(256)")]
        public string QuestionEmail { get; set; }

        [Column(DbType = "DateTime NOT NULL")]
        public DateTime QuestionDate { get; set; }

        [Column(DbType = "NVarChar(MAX)")]
        public string Answer { get; set; }

        [Column(DbType = "NVarChar(255)")]
        public string AnsweredBy { get; set; }

        /// <summary>
        /// Nullable while QuestionDate is NOT NULL: a question row must carry its date, but the
        /// answer date may be absent.
        /// </summary>
        [Column(DbType = "DateTime")]
        public DateTime? AnswerDate { get; set; }

        [Association(Name = "Product_ProductQuestion", Storage = "_Product", ThisKey = "ProductId", OtherKey = "Id", IsForeignKey = true)]
        public Product Product
        {
            get { return _Product.Entity; }
            set
            {
                _Product.Entity = value;
                // ProductId is a non-nullable int, so clearing the product stores 0; the interface
                // getter then looks up product 0.
                ProductId = value == null ? default(int) : value.Id;
            }
        }

        IProduct IProductQuestion.Product
        {
            get
            {
                // An unsaved product with Id 0 set through the interface stays cached, because
                // ProductId becomes 0 and matches it, so no query runs.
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
