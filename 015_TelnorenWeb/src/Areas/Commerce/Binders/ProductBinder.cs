namespace Telnoren.Web.Areas.Commerce.Binders
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;
    using Telnoren.Commerce;
    using Telnoren.Globalization;

    /// <summary>
    /// Builds an IProduct from the posted form by hand; the related entities and collections are
    /// read here as stubs holding only their keys.
    /// </summary>
    public class ProductBinder : EntityBinder
    {
        /// <summary>
        /// Properties listed here are filled by CreateModel, so the base binder must not bind them
        /// from the form as well.
        /// </summary>
        protected override string[] SkipProperties
        {
            get
            {
                return new string[] { "ProductCustomFields", "SaleItems", "Categories", "ProductType", "Brand", "ProductImages", "Tax" };
            }
        }

        protected override object CreateModel(ControllerContext controllerContext, ModelBindingContext bindingContext, Type modelType)
        {
            // The form below is the product form's; a product inside another model (a review's or
            // a question's "Product.Id") is bound from its own fields.
            if (!string.IsNullOrEmpty(bindingContext.ModelName))
            {
                return base.CreateModel(controllerContext, bindingContext, modelType);
            }
            var ret = Telnoren.IoC.ObjectContainer.CreateInstance<IProduct>();
            var context = controllerContext.HttpContext.Request.Form;
            // Throws when the form has no parseable "Id", so every post must carry one, including
            // for a new product.
            ret.Id = int.Parse(context["Id"]);

            int typeId;
            if (int.TryParse(context["ProductType.Id"], out typeId))
            {
                var type = Telnoren.IoC.ObjectContainer.CreateInstance<IProductType>();
                type.Id = typeId;
                ret.ProductType = type;
            }

            // An empty or whitespace BrandId leaves Brand null; any other value must parse as an
            // int or binding throws.
            var brandId = context["BrandId"];
            if (!string.IsNullOrWhiteSpace(brandId))
            {
                var brand = Telnoren.IoC.ObjectContainer.CreateInstance<IBrand>();
                brand.Id = int.Parse(brandId);
                ret.Brand = brand;
            }

            int taxId;
            if (int.TryParse(context["Tax.Id"], out taxId))
            {
                var tax = Telnoren.IoC.ObjectContainer.CreateInstance<ITax>();
                tax.Id = taxId;
                ret.Tax = tax;
            }

            ret.ProductCustomFields = new List<IProductCustomField>();
            var i = 0;
            // Rows are read in order from index 0 while a row posts its Id; a blank Name is handed
            // on to the field's rules.
            while (i != int.MaxValue)
            {
                var prefix = "CustomFields[" + i.ToString() + "]";
                var fieldNameKey = prefix + ".Name";
                var fieldValue = context[fieldNameKey];
                var existingFieldId = context[prefix + ".Id"];
                if (existingFieldId == null)
                {
                    break;
                }

                var fieldValueEntity = Telnoren.IoC.ObjectContainer.CreateInstance<IProductCustomField>();
                // Each custom field row must post a numeric Id and CustomField.Id, or int.Parse
                // throws.
                fieldValueEntity.Id = int.Parse(existingFieldId);
                fieldValueEntity.Value = fieldValue;
                fieldValueEntity.Product = ret;

                var customFieldId = int.Parse(context[prefix + ".CustomField.Id"]);
                // The type stub created above loads its CustomFields by its Id; a row whose field
                // is not of the posted type is refused.
                var element = ret.ProductType == null ? null : ret.ProductType.CustomFields.Where(n => n.Id == customFieldId).FirstOrDefault();
                fieldValueEntity.CustomField = element;
                if (element == null)
                {
                    bindingContext.ModelState.AddModelError(fieldNameKey, "The custom field cannot be found.".Localize());
                    i++;
                    continue;
                }

                // Validation errors go under the ".Name" key so they show against the field the
                // user typed into.
                var errors = ProductAttributeCommand.Validate(element, fieldValueEntity.Value);
                if (errors.Count > 0)
                {
                    var ms = new ModelState();
                    for (var j = 0; j < errors.Count; j++)
                    {
                        ms.Errors.Add(errors[j]);
                    }

                    bindingContext.ModelState.Add(fieldNameKey, ms);
                }

                // Number and DateTime fields also keep a typed copy of the text; on a parse
                // failure the copy is cleared and an error is added under the same key, creating
                // the ModelState entry if Validate added none.
                if (element.DataFormat == Telnoren.Commerce.DataFormat.Number)
                {
                    decimal nv;
                    if (decimal.TryParse(fieldValueEntity.Value, out nv))
                    {
                        fieldValueEntity.NumberValue = nv;
                    }
                    else
                    {
                        fieldValueEntity.NumberValue = null;

                        if (!bindingContext.ModelState.ContainsKey(fieldNameKey))
                        {
                            bindingContext.ModelState.Add(new KeyValuePair<string, ModelState>(fieldNameKey, new ModelState()));
                        }

                        // The submitted text is prefixed to the localized message, e.g. "abc is an
                        // invalid numeric string".
                        bindingContext.ModelState[fieldNameKey].Errors.Add(fieldValueEntity.Value + " is an invalid numeric string".Localize());
                    }
                }
                else if (element.DataFormat == Telnoren.Commerce.DataFormat.DateTime)
                {
                    DateTime dtValue;
                    if (DateTime.TryParse(fieldValueEntity.Value, out dtValue))
                    {
                        fieldValueEntity.DateTimeValue = dtValue;
                    }
                    else
                    {
                        fieldValueEntity.DateTimeValue = null;

                        if (!bindingContext.ModelState.ContainsKey(fieldNameKey))
                        {
                            bindingContext.ModelState.Add(new KeyValuePair<string, ModelState>(fieldNameKey, new ModelState()));
                        }

                        bindingContext.ModelState[fieldNameKey].Errors.Add(fieldValueEntity.Value + " is an invalid datetime string.".Localize());
                    }
                }

                ret.ProductCustomFields.Add(fieldValueEntity);
                i++;
            }

            var saleItems = new List<ISaleItem>();
            // "SaleItems.index" holds the comma-separated row keys posted by the form, e.g.
            // "0,3,7", so rows need not be numbered in a row without gaps.
            var saleItemIndexes = context["SaleItems.index"];
            if (saleItemIndexes != null)
            {
                foreach (var saleItemIndex in saleItemIndexes.Split(','))
                {
                    var saleItemKeyPrefix = "SaleItems[" + saleItemIndex + "]";
                    var saleItem = Telnoren.IoC.ObjectContainer.CreateInstance<ISaleItem>();
                    saleItem.Id = int.Parse(context[saleItemKeyPrefix + ".Id"]);
                    saleItem.SKU = context[saleItemKeyPrefix + ".SKU"];
                    decimal purchasePrice;
                    // Blank or unparseable prices, stock and delivery days become zero rather than
                    // model errors.
                    if (decimal.TryParse(context[saleItemKeyPrefix + ".PurchasePrice"], out purchasePrice))
                    {
                        saleItem.PurchasePrice = purchasePrice;
                    }
                    else 
                    {
                        saleItem.PurchasePrice = 0m;
                    }

                    decimal retailPrice;
                    if (decimal.TryParse(context[saleItemKeyPrefix + ".RetailPrice"], out retailPrice))
                    {
                        saleItem.RetailPrice = retailPrice;
                    }
                    else
                    {
                        saleItem.RetailPrice = 0m;
                    }

                    int stock;
                    if (int.TryParse(context[saleItemKeyPrefix + ".Stock"], out stock))
                    {
                        saleItem.Stock = stock;
                    }
                    else
                    {
                        saleItem.Stock = 0;
                    }

                    int deliveryDays;
                    if (int.TryParse(context[saleItemKeyPrefix + ".DeliveryDays"], out deliveryDays))
                    {
                        saleItem.DeliveryDays = deliveryDays;
                    }
                    else
                    {
                        saleItem.DeliveryDays = 0;
                    }

                    var productAttributes = new List<IProductVariation>();
                    saleItem.ProductVariations = productAttributes;

                    var productVariationIndexes = context[saleItemKeyPrefix + ".ProductVariations.index"];
                    if (productVariationIndexes != null)
                    {
                        foreach (var varIdx in productVariationIndexes.Split(','))
                        {
                            var productVariation = Telnoren.IoC.ObjectContainer.CreateInstance<IProductVariation>();
                            var productAttrKeyPrefix = saleItemKeyPrefix + ".ProductVariations[" + varIdx + "]";
                            productVariation.Id = int.Parse(context[productAttrKeyPrefix + ".Id"]);
                            productVariation.Value = context[productAttrKeyPrefix + ".Value"];
                            DateTime dtValue;
                            // A variation value is tried as both a date and a number, since its
                            // format is not known here; either typed copy stays null when that
                            // parse fails, and no error is recorded.
                            if (DateTime.TryParse(productVariation.Value, out dtValue))
                            {
                                productVariation.DateTimeValue = dtValue;
                            }
                            else
                            {
                                productVariation.DateTimeValue = null;
                            }

                            decimal nv;
                            if (decimal.TryParse(productVariation.Value, out nv))
                            {
                                productVariation.NumberValue = nv;
                            }
                            else
                            {
                                productVariation.NumberValue = null;
                            }

                            var variation = Telnoren.IoC.ObjectContainer.CreateInstance<IVariation>();
                            // Each variation row must post numeric Id and Variation.Id values, or
                            // int.Parse throws.
                            variation.Id = int.Parse(context[productAttrKeyPrefix + ".Variation.Id"]);
                            productVariation.Variation = variation;
                            saleItem.ProductVariations.Add(productVariation);
                        }
                    }

                    saleItems.Add(saleItem);
                }
            }

            ret.SaleItems = saleItems;

            var productImages = new List<IProductImage>();
            // Always set, even with no images posted, so callers get an empty list rather than
            // null.
            ret.ProductImages = productImages;

            var imageIndexes = context["ProductImages.index"];
            if (imageIndexes != null)
            {
                foreach (var imageIdx in imageIndexes.Split(','))
                {
                    var image = Telnoren.IoC.ObjectContainer.CreateInstance<IProductImage>();
                    var imageKeyPrefix = "ProductImages[" + imageIdx + "]";
                    image.Id = int.Parse(context[imageKeyPrefix + ".Id"]);
                    image.Name = context[imageKeyPrefix + ".Name"];
                    // bool.Parse accepts only "True" or "False" (any case); a missing or other
                    // value throws.
                    image.CoverImage = bool.Parse(context[imageKeyPrefix + ".CoverImage"]);
                    ret.ProductImages.Add(image);
                }
            }

            return ret;
        }
    }
}
