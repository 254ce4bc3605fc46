/*
 * Product sort orders, numbered from 1, so zero matches no member.
 */
namespace Telnoren.Commerce.Services
{
    public enum ProductSortType
    {
        NameByAsc = 1,
        NameByDesc,
        PriceByAsc,
        PriceByDesc,
        Featured
    }
}
