namespace Telnoren.Commerce.Services
{
    /// <summary>
    /// Full product detail: identity, brand, media, the sellable variants and their shopper
    /// content.
    /// </summary>
    public class Product
    {
        private int id;
        /// <summary>
        /// Id of Product
        /// </summary>
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        private string name;
        /// <summary>
        /// Name of Prdocut
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        private int brandId;
        /// <summary>
        /// Brand ID of the Product
        /// </summary>
        public int BrandId
        {
            get { return brandId; }
            set { brandId = value; }
        }
        private string brandName;
        /// <summary>
        /// Name of the Brand
        /// </summary>
        public string BrandName
        {
            get { return brandName; }
            set { brandName = value; }
        }
        private string description;
        /// <summary>
        /// Description of the Product
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        /// <summary>
        /// The product-level alias; each sellable variant in Sales carries its own Sku.
        /// </summary>
        private string skuAlias;
        /// <summary>
        /// Sku alias of the Product
        /// </summary>
        public string SkuAlias
        {
            get { return skuAlias; }
            set { skuAlias = value; }
        }
        /// <summary>
        /// Image names or paths in the order the caller supplied. Nothing here marks which is the
        /// cover.
        /// </summary>
        private string[] images;
        /// <summary>
        /// Images of the Product
        /// </summary>
        public string[] Images
        {
            get { return images; }
            set { images = value; }
        }
        /// <summary>
        /// One entry per sellable variant, each with its own price, stock and Sku.
        /// </summary>
        private SaleInfo[] sales;
        /// <summary>
        /// Sales of the Product
        /// </summary>
        public SaleInfo[] Sales
        {
            get { return sales; }
            set { sales = value; }
        }
        private SpecInfo[] specification;
        /// <summary>
        /// Specification of the Product
        /// </summary>
        public SpecInfo[] Specification
        {
            get { return specification; }
            set { specification = value; }
        }
        /// <summary>
        /// Every review assigned by the caller. IsPublished on each entry is not filtered here.
        /// </summary>
        private ReviewInfo[] reviews;
        /// <summary>
        /// Reviews of the Product
        /// </summary>
        public ReviewInfo[] Reviews
        {
            get { return reviews; }
            set { reviews = value; }
        }
        private QuestionInfo[] questions;
        /// <summary>
        /// Questions of the Product
        /// </summary>
        public QuestionInfo[] Questions
        {
            get { return questions; }
            set { questions = value; }
        }
    }
}
