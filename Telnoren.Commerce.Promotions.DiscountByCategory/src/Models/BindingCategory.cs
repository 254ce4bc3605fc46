/*
 * Node of the category checkbox tree handed to the view; Selected holds "checked" or an empty
 * string rather than a bool, and Children nests the subcategories.
 */
using System.Collections.Generic;

namespace Telnoren.Commerce.Promotions.DiscountByCategory.Models
{
    public class BindingCategory
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Selected { get; set; }
        public IEnumerable<BindingCategory> Children { get; set; }
    }
}
