/*
 * Builds a brand, a two-level category tree and a product through the editors and the host. It
 * then reads them back through the interfaces' navigations and queries. Last, it moves and deletes
 * them, checking what is left. Each step runs in its own Shop.Scope, so each check reads stored
 * data. Names come from Shop.Unique, so the lookups by name find only this test's rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Telnoren.Commerce.Contexts.Brands;
using Telnoren.Commerce.Contexts.Categories;
using Xunit;
using CategoryEditor = Telnoren.Commerce.Contexts.Categories.EditorBehavior;
using BrandEditor = Telnoren.Commerce.Contexts.Brands.EditorBehavior;

namespace Telnoren.Commerce.Tests
{
    public class CatalogTests
    {
        [Fact]
        public void A_product_of_a_brand_and_a_category_is_found_through_them()
        {
            // Shop.ProductType makes a product type and returns its name. Its custom field and
            // variation are checked below.
            var typeName = Shop.ProductType();
            var brandName = Shop.Unique("brand");
            string rootName = Shop.Unique("root"), childName = Shop.Unique("child");
            Shop.Scope(host =>
            {
                var brand = Shop.New<IBrand>();
                brand.Name = brandName;
                brand.ProductTypes = new[] { Shop.FindProductType(host, typeName) }.AsQueryable();
                BrandEditor.Post(host, brand);

                var twin = Shop.New<IBrand>();
                twin.Name = brandName;
                twin.ProductTypes = new IProductType[0].AsQueryable();
                // A second brand with the same name is refused with DuplicateNameException.
                Assert.Throws<DuplicateNameException>(() => BrandEditor.Post(host, twin));

                var root = Shop.New<ICategory>();
                root.Name = rootName;
                CategoryEditor.Post(host, root);
                var child = Shop.New<ICategory>();
                child.Name = childName;
                // The root is queried back in the same scope, so the child can point at the stored
                // category.
                child.Parent = host.QueryCategories().Single(i => i.Name == rootName);
                CategoryEditor.Post(host, child);
            });

            // The product goes into the child category only, not the root.
            var productId = Shop.Scope(host =>
                Shop.Product(typeName,
                    brand: host.QueryBrands().Single(i => i.Name == brandName),
                    category: host.QueryCategories().Single(i => i.Name == childName)));

            Shop.Scope(host =>
            {
                var type = Shop.FindProductType(host, typeName);
                // The type made by Shop.ProductType carries one custom field, Material. It has one
                // validation rule with one parameter, "20". Its one variation offers S and M, in
                // that order.
                var material = type.CustomFields.Single();
                Assert.Equal("Material", material.Name);
                Assert.Equal("Material is required", material.ValidationRules.Single().ErrorMessage);
                Assert.Equal("20", material.ValidationRules.Single().Parameters.Single().Value);
                Assert.Equal(new[] { "S", "M" }, type.Variations.Single().Selections);

                var brand = host.QueryBrands().Single(i => i.Name == brandName);
                Assert.Equal(typeName, brand.ProductTypes.Single().Name);
                Assert.Equal(productId, brand.Products.Single().Id);

                var product = Shop.FindProduct(host, productId);
                Assert.Equal(brandName, product.Brand.Name);
                Assert.Equal("Wool", product.ProductCustomFields.Single().Value);
                // The sale item values are sorted, so the check holds whatever order they are
                // stored in.
                Assert.Equal(new[] { "M", "S" }, product.SaleItems.Select(i => i.ProductVariations.Single().Value).OrderBy(i => i));
                Assert.Equal(childName, product.Categories.Single().Name);

                // The storefront's queries go through the interfaces' navigations.
                var child = host.QueryCategories().Single(i => i.Name == childName);
                Assert.Equal(rootName, host.QueryCategories().Where(i => i.Parent == null && i.Name == rootName).Single().Name);
                Assert.Equal(childName, child.Parent.Children.Single().Name);
                // The product count is taken inside the query's projection, so Products must work
                // there as well as on a loaded category.
                Assert.Equal(1, host.QueryCategories().Where(i => i.Id == child.Id).Select(i => i.Products.Count()).Single());
                Assert.Equal(2, child.Products.SelectMany(i => i.SaleItems).Count());
                Assert.Equal(new[] { "Size" }, Contexts.Products.VistorBehavior.QueryProducts(host)
                    .Where(i => i.Id == productId && i.ProductType.Name == typeName && i.Brand.Name == brandName)
                    .SelectMany(i => i.SaleItems).SelectMany(i => i.ProductVariations)
                    .Select(i => i.Variation.Name).Distinct().ToArray());
            });

            Shop.Scope(host =>
            {
                var root = host.QueryCategories().Single(i => i.Name == rootName);
                var child = host.QueryCategories().Single(i => i.Name == childName);
                // A category cannot go under its own subtree; to the top it may.
                Assert.Throws<InvalidOperationException>(() => root.MoveTo(child));
                child.MoveTo(null);

                // The product is taken out of the category through the repository that
                // ContextContainer resolves.
                Telnoren.IoC.ContextContainer.Current.Resolve<ICategoryRepository>().Exclude(child, Shop.FindProduct(host, productId));
                BrandEditor.Delete(host, host.QueryBrands().Single(i => i.Name == brandName));
                // The child was moved to the top before its former root is deleted. It is still
                // there in the next scope.
                CategoryEditor.Delete(host, root);
            });

            Shop.Scope(host =>
            {
                var child = host.QueryCategories().Single(i => i.Name == childName);
                Assert.Null(child.Parent);
                Assert.Empty(((ICategory)child).Products);
                Assert.False(host.QueryCategories().Any(i => i.Name == rootName));
                Assert.False(host.QueryBrands().Any(i => i.Name == brandName));
                // Deleting the brand leaves its product in place, with no brand.
                Assert.Null(Shop.FindProduct(host, productId).Brand);
            });
        }
    }
}
