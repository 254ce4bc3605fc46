/*
 * Holds a name-value pair; both are typed as object, so any value fits.
 */
namespace Telnoren.Commerce.Services
{
    public class Item
    {
        public object Name { get; set; }
        public object Value { get; set; }
    }
}
