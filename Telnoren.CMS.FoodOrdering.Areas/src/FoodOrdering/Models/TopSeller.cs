/*
 * Plain data record pairing a restaurant and food, with the food's UUID and a count.
 */
namespace Telnoren.CMS.FoodOrdering.Areas.FoodOrdering.Models
{
    public class TopSeller
    {
        public string Restaurant { get; set; }
        public string Food { get; set; }
        public string FoodUUID { get; set; }
        public int Count { get; set; }
    }
}
