/*
 * Checks the storefront listings against the catalogue built by Catalog. This covers brand and
 * category listings in each sort order, paging, search by name and sort keyword, and the product
 * detail. Rows flattens a listing into one comma-joined string, so each case compares with a
 * single expected string. Apple has two sale items, M at 30 and S at 5, so it appears twice in
 * every listing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telnoren.Commerce.Tests;
using Xunit;

namespace Telnoren.Commerce.Services.Tests
{
    public class ProductServiceTests : IClassFixture<Catalog>
    {
        private readonly Catalog shop;

        public ProductServiceTests(Catalog shop)
        {
            this.shop = shop;
        }

        /// <summary>
        /// The rows as names, or as prices for a price sort.
        /// </summary>
        private string Rows(Func<IEnumerable<SaleProduct>> listing, bool byPrice)
        {
            // The listing is enumerated inside Shop.Scope so that its query runs within a scope.
            // Names have the token and the space after it cut off, and prices are shown with no
            // decimals.
            return Shop.Scope(host => string.Join(",", listing().ToList()
                .Select(i => byPrice ? i.Price.ToString("0") : i.Name.Substring(shop.Token.Length + 1))));
        }

        /// <summary>
        /// Featured follows the order the products were made in (Banana, Cherry, Apple), which is
        /// neither a name order nor a price order.
        /// </summary>
        [Theory]
        [InlineData(ProductSortType.Featured, "Banana,Cherry,Apple,Apple")]
        [InlineData(ProductSortType.NameByDesc, "Cherry,Banana,Apple,Apple")]
        [InlineData(ProductSortType.PriceByDesc, "30,20,10,5")]
        public void Brand_and_category_list_their_sale_items_in_the_chosen_order(ProductSortType sort, string expected)
        {
            var byPrice = sort == ProductSortType.PriceByAsc || sort == ProductSortType.PriceByDesc;
            Assert.Equal(expected, Rows(() => new ProductService().GetProductsByBrandId(shop.BrandId, sort, 1, 10), byPrice));
            Assert.Equal(expected, Rows(() => new ProductService().GetProductsByCategoryId(shop.CategoryId, sort, 1, 10), byPrice));
        }

        [Fact]
        public void Listings_are_paged_from_page_one_and_page_zero_gives_every_row()
        {
            // Sorted by ascending price the rows are 5, 10, 20, 30. Page 2 of size 3 holds only
            // the fourth row, 30. Page 2 of size 2 holds 20 and 30.
            Assert.Equal("30", Rows(() => new ProductService().GetProductsByBrandId(shop.BrandId, ProductSortType.PriceByAsc, 2, 3), true));
            Assert.Equal("20,30", Rows(() => new ProductService().GetProductsByCategoryId(shop.CategoryId, ProductSortType.PriceByAsc, 2, 2), true));
            Assert.Equal("5,10,20,30", Rows(() => new ProductService().GetProductsByCategoryId(shop.CategoryId, ProductSortType.PriceByAsc, 0, 2), true));
            // An unknown brand, category or product lists nothing.
            Assert.Equal("", Rows(() => new ProductService().GetProductsByBrandId(0, ProductSortType.PriceByAsc, 1, 2), true));
            Assert.Equal("", Rows(() => new ProductService().GetProductsByCategoryId(0, ProductSortType.PriceByAsc, 1, 2), true));
            // Product id 0 belongs to no category, so it yields no categories.
            Assert.Empty(Shop.Scope(host => new CategoryService().GetCategoriesByProductId(0).ToList()));
        }

        [Theory]
        [InlineData("nameaz", "Apple,Apple,Banana,Cherry")]
        [InlineData("NameZA", "Cherry,Banana,Apple,Apple")]
        [InlineData("pricelh", "5,10,20,30")]
        [InlineData("pricehl", "30,20,10,5")]
        public void Search_finds_sale_items_by_product_name_in_the_chosen_order(string sort, string expected)
        {
            // The sort keywords match whatever their case: "nameaz" and "NameZA" both work. A null
            // category searches every category.
            Assert.Equal(expected, Rows(() => new SearchService().Search(null, shop.Token, sort), sort.StartsWith("price")));
        }

        [Fact]
        public void Search_within_a_category_ignores_the_case_of_the_query()
        {
            // "ANAN" finds "Banana" as a case-blind part of the name.
            Assert.Equal("Banana", Rows(() => new SearchService().Search(shop.CategoryId, "ANAN", null), false));
            // A one-space query returns all four sale items of the category.
            Assert.Equal(4, Shop.Scope(host => new SearchService().Search(shop.CategoryId, " ", null).Count()));
        }

        [Fact]
        public void A_product_comes_with_its_sale_items_variations_specification_and_images()
        {
            var apple = Shop.Scope(host => new ProductService().GetProductById(shop.Products["Apple"]));
            Assert.Equal(shop.Token + " Apple", apple.Name);
            // Each sale entry is named after its variation value and carries one item named after
            // the variation, "Size". They are sorted here so that storage order does not matter.
            Assert.Equal(new[] { "M 30 Size", "S 5 Size" }, apple.Sales
                .Select(i => i.Name + " " + i.Price.ToString("0") + " " + i.Items.Single().Name).OrderBy(i => i));
            Assert.Equal("Material Wool", apple.Specification.Select(i => i.Name + " " + i.Value).Single());
            Assert.Equal(shop.BrandId, apple.BrandId);
            Assert.Empty(apple.Images);

            var cherry = Shop.Scope(host => new ProductService().GetProductById(shop.Products["Cherry"]));
            // Cherry's image is served at the Detail size, even though it is not marked as cover.
            Assert.Equal(new[] { "/images/product/Detail/cherry.png" }, cherry.Images);
            // An id with no product gives null rather than throwing.
            Assert.Null(Shop.Scope(host => new ProductService().GetProductById(-1)));
            // A product may have no brand.
            var brandless = Shop.Product(Shop.ProductType());
            Assert.Equal(0, Shop.Scope(host => new ProductService().GetProductById(brandless)).BrandId);
        }
    }
}
