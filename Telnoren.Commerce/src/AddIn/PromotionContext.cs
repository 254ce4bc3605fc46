using System.Collections.Generic;

namespace Telnoren.Commerce.AddIn
{
    /// <summary>
    /// What a promotion works on. Items are the goods lines; a promotion lowers an item's SubTotal
    /// for a line discount, and adds every discount it gives to Discount and takes it off Total.
    /// </summary>
    public class PromotionContext
    {
        public PromotionContext()
        {
            Items = new List<PromotionItem>();
        }

        public decimal Total { get; set; }

        public decimal Discount { get; set; }

        public List<PromotionItem> Items { get; set; }
    }

    public class PromotionItem
    {
        public IProduct Product { get; set; }

        public decimal SubTotal { get; set; }
    }
}
