/*
 * Data holder that pairs a category's id and name with a count.
 */
using System.Web;

namespace Telnoren.Web.Models
{
    public class CategorySummary
    {
        public int Id { get; set; }
        public int Count { get; set; }
        public string Name { get; set; }
    }
}
