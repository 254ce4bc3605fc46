/*
 * Binds a brand from a posted form. CreateModel makes an empty IBrand and fills ProductTypes from
 * the comma-separated "ProductTypeList" form field, and SkipProperties names "ProductTypes" for
 * the EntityBinder base. Each listed id becomes a new IProductType that carries only its Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Telnoren.Commerce;
using Telnoren.IoC;

namespace Telnoren.Web.Areas.Commerce.Binders
{
    public class BrandBinder : EntityBinder
    {
        protected override string[] SkipProperties
        {
            get
            {
                return new string[] { "ProductTypes" };
            }
        }

        protected override object CreateModel(ControllerContext controllerContext, ModelBindingContext bindingContext, Type modelType)
        {
            var brand = ObjectContainer.CreateInstance<IBrand>();
            var posted = controllerContext.HttpContext.Request.Form;
            var productTypeIds = posted["ProductTypeList"];
            if (!string.IsNullOrWhiteSpace(productTypeIds))
            {
                var productTypes = new List<IProductType>();
                // RemoveEmptyEntries drops blanks, so "3,,7" yields ids 3 and 7; a non-numeric
                // entry makes int.Parse throw.
                var ids = productTypeIds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var id in ids)
                {
                    var productType = ObjectContainer.CreateInstance<IProductType>();
                    productType.Id = int.Parse(id);
                    productTypes.Add(productType);
                }

                brand.ProductTypes = productTypes.AsQueryable();
            }

            return brand;
        }
    }
}
