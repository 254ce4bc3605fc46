/*
 * Flat search result row that SearchService.Search builds, one per sale item, with its product's
 * Id and Name and the sale item's retail price.
 */
namespace Telnoren.Commerce.Services
{
    public class SaleProduct
    {
        private int productId;
        public int ProductId
        {
            get { return productId; }
            set { productId = value; }
        }

        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private decimal price;
        public decimal Price
        {
            get { return price; }
            set { price = value; }
        }

        /// <summary>
        /// Holds one image name, or null when the product has no images.
        /// </summary>
        private string thumbnail;
        public string Thumbnail
        {
            get { return thumbnail; }
            set { thumbnail = value; }
        }
    }
}
