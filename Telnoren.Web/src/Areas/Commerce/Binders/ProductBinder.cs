/*
 * Builds the product for binding straight from Request.Form when it is the top-level model, and
 * hands nested products to the base binder. Type, brand and tax become id-only stubs. Custom field
 * rows are read by running index, while sale items with their variations, and images, are read
 * through posted index lists. Custom field values are checked against the posted type's fields and
 * their data format, with errors kept in ModelState under each row's Name key; other bad numbers
 * fall back to 0 or null without an error. Ids other than the type's and the tax's go through
 * int.Parse, so a missing or malformed one fails the bind.
 */
namespace Telnoren.Web.Areas.Commerce.Binders
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;
    using Telnoren.Commerce;
    using Telnoren.Globalization;

    public class ProductBinder : EntityBinder
    {
        /// <summary>
        /// Names the properties that CreateModel sets by hand; all of them but Categories are
        /// filled below.
        /// </summary>
        protected override string[] SkipProperties
        {
            get
            {
                return new string[] { "ProductCustomFields", "SaleItems", "Categories", "ProductType", "Brand", "ProductImages", "Tax" };
            }
        }

        /// <summary>
        /// Keys are read from Request.Form directly rather than from the value provider, so they
        /// carry no model prefix.
        /// </summary>
        protected override object CreateModel(ControllerContext controllerContext, ModelBindingContext bindingContext, Type modelType)
        {
            // The form below is the product form's; a product inside another model (a review's or
            // a question's "Product.Id") is bound from its own fields.
            if (!string.IsNullOrEmpty(bindingContext.ModelName))
            {
                return base.CreateModel(controllerContext, bindingContext, modelType);
            }
            var product = Telnoren.IoC.ObjectContainer.CreateInstance<IProduct>();
            var form = controllerContext.HttpContext.Request.Form;
            // Id must be posted as an integer; a missing or non-numeric value makes int.Parse
            // throw and the bind fails.
            product.Id = int.Parse(form["Id"]);

            int typeId;
            // A missing or non-numeric ProductType.Id attaches no type; if ProductType then stays
            // null, every custom field row below is refused as not found.
            if (int.TryParse(form["ProductType.Id"], out typeId))
            {
                var type = Telnoren.IoC.ObjectContainer.CreateInstance<IProductType>();
                type.Id = typeId;
                product.ProductType = type;
            }

            var brandId = form["BrandId"];
            // Unlike type and tax, brand is posted under BrandId and parsed strictly: "12" gives a
            // brand stub with Id 12, a blank value gives none, and "abc" throws.
            if (!string.IsNullOrWhiteSpace(brandId))
            {
                var brand = Telnoren.IoC.ObjectContainer.CreateInstance<IBrand>();
                brand.Id = int.Parse(brandId);
                product.Brand = brand;
            }

            int taxId;
            if (int.TryParse(form["Tax.Id"], out taxId))
            {
                var tax = Telnoren.IoC.ObjectContainer.CreateInstance<ITax>();
                tax.Id = taxId;
                product.Tax = tax;
            }

            // The list is replaced on each bind, so only rows posted in this form end up on the
            // product.
            product.ProductCustomFields = new List<IProductCustomField>();
            var i = 0;
            // Rows are read in order from index 0 while a row posts its Id; a blank Name is handed
            // on to the field's rules.
            while (i != int.MaxValue)
            {
                // For i = 0 the keys are CustomFields[0].Id, CustomFields[0].Name and
                // CustomFields[0].CustomField.Id; with rows 0, 1 and 3 posted, the loop stops at 2
                // and row 3 is never read.
                var prefix = "CustomFields[" + i.ToString() + "]";
                var fieldNameKey = prefix + ".Name";
                // The row's value is posted under the .Name key, which is also the ModelState key
                // for all of that row's errors.
                var fieldValue = form[fieldNameKey];
                var existingFieldId = form[prefix + ".Id"];
                if (existingFieldId == null)
                {
                    break;
                }

                var fieldValueEntity = Telnoren.IoC.ObjectContainer.CreateInstance<IProductCustomField>();
                fieldValueEntity.Id = int.Parse(existingFieldId);
                fieldValueEntity.Value = fieldValue;
                fieldValueEntity.Product = product;

                // Each row must post an integer CustomField.Id, or int.Parse throws.
                var customFieldId = int.Parse(form[prefix + ".CustomField.Id"]);
                // The type stub created above loads its CustomFields by its Id; a row whose field
                // is not of the posted type is refused.
                var customField = product.ProductType == null ? null : product.ProductType.CustomFields.Where(n => n.Id == customFieldId).FirstOrDefault();
                fieldValueEntity.CustomField = customField;
                if (customField == null)
                {
                    // Refused rows get an error and are left out of ProductCustomFields; i must
                    // advance before continue, or the same row would be read forever.
                    bindingContext.ModelState.AddModelError(fieldNameKey, "The custom field cannot be found.".Localize());
                    i++;
                    continue;
                }

                // Errors from the field's rules are copied one by one into a new ModelState stored
                // under the row's key.
                var errors = ProductAttributeCommand.Validate(customField, fieldValueEntity.Value);
                if (errors.Count > 0)
                {
                    var modelState = new ModelState();
                    for (var j = 0; j < errors.Count; j++)
                    {
                        modelState.Errors.Add(errors[j]);
                    }

                    bindingContext.ModelState.Add(fieldNameKey, modelState);
                }

                // For Number fields, "12.5" sets NumberValue to 12.5 under the current culture,
                // while "abc" clears it and records an error made of the posted value followed by
                // the localized suffix.
                if (customField.DataFormat == Telnoren.Commerce.DataFormat.Number)
                {
                    decimal number;
                    if (decimal.TryParse(fieldValueEntity.Value, out number))
                    {
                        fieldValueEntity.NumberValue = number;
                    }
                    else
                    {
                        fieldValueEntity.NumberValue = null;

                        // The key may already hold errors from the rules check above, and adding
                        // it a second time would throw, so an existing entry is reused.
                        if (!bindingContext.ModelState.ContainsKey(fieldNameKey))
                        {
                            bindingContext.ModelState.Add(new KeyValuePair<string, ModelState>(fieldNameKey, new ModelState()));
                        }

                        bindingContext.ModelState[fieldNameKey].Errors.Add(fieldValueEntity.Value + " is an invalid numeric string".Localize());
                    }
                }
                else if (customField.DataFormat == Telnoren.Commerce.DataFormat.DateTime)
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

                // Rows with rule or parse errors are still added; only rows whose custom field was
                // not found are dropped.
                product.ProductCustomFields.Add(fieldValueEntity);
                i++;
            }

            var saleItems = new List<ISaleItem>();
            // Form[...] joins repeated fields with commas, so hidden SaleItems.index inputs of 0
            // and 5 arrive as "0,5" and give the prefixes SaleItems[0] and SaleItems[5]; the
            // indexes need not be sequential.
            var saleItemIndexes = form["SaleItems.index"];
            if (saleItemIndexes != null)
            {
                foreach (var saleItemIndex in saleItemIndexes.Split(','))
                {
                    var saleItemKeyPrefix = "SaleItems[" + saleItemIndex + "]";
                    var saleItem = Telnoren.IoC.ObjectContainer.CreateInstance<ISaleItem>();
                    // Id is required and parsed strictly, while blank or unparsable prices, stock
                    // and delivery days fall back to 0 without any model error.
                    saleItem.Id = int.Parse(form[saleItemKeyPrefix + ".Id"]);
                    saleItem.SKU = form[saleItemKeyPrefix + ".SKU"];
                    decimal purchasePrice;
                    if (decimal.TryParse(form[saleItemKeyPrefix + ".PurchasePrice"], out purchasePrice))
                    {
                        saleItem.PurchasePrice = purchasePrice;
                    }
                    else 
                    {
                        saleItem.PurchasePrice = 0m;
                    }

                    decimal retailPrice;
                    if (decimal.TryParse(form[saleItemKeyPrefix + ".RetailPrice"], out retailPrice))
                    {
                        saleItem.RetailPrice = retailPrice;
                    }
                    else
                    {
                        saleItem.RetailPrice = 0m;
                    }

                    int stock;
                    if (int.TryParse(form[saleItemKeyPrefix + ".Stock"], out stock))
                    {
                        saleItem.Stock = stock;
                    }
                    else
                    {
                        saleItem.Stock = 0;
                    }

                    int deliveryDays;
                    if (int.TryParse(form[saleItemKeyPrefix + ".DeliveryDays"], out deliveryDays))
                    {
                        saleItem.DeliveryDays = deliveryDays;
                    }
                    else
                    {
                        saleItem.DeliveryDays = 0;
                    }

                    var productVariations = new List<IProductVariation>();
                    saleItem.ProductVariations = productVariations;

                    // Variations use the same index-list convention nested under the sale item, as
                    // in SaleItems[0].ProductVariations.index.
                    var productVariationIndexes = form[saleItemKeyPrefix + ".ProductVariations.index"];
                    if (productVariationIndexes != null)
                    {
                        foreach (var varIdx in productVariationIndexes.Split(','))
                        {
                            var productVariation = Telnoren.IoC.ObjectContainer.CreateInstance<IProductVariation>();
                            var productVariationKeyPrefix = saleItemKeyPrefix + ".ProductVariations[" + varIdx + "]";
                            productVariation.Id = int.Parse(form[productVariationKeyPrefix + ".Id"]);
                            productVariation.Value = form[productVariationKeyPrefix + ".Value"];
                            // The value is tried as a date and as a number independently, so
                            // either, both or neither of DateTimeValue and NumberValue may be set,
                            // and no error is recorded.
                            DateTime dtValue;
                            if (DateTime.TryParse(productVariation.Value, out dtValue))
                            {
                                productVariation.DateTimeValue = dtValue;
                            }
                            else
                            {
                                productVariation.DateTimeValue = null;
                            }

                            decimal number;
                            if (decimal.TryParse(productVariation.Value, out number))
                            {
                                productVariation.NumberValue = number;
                            }
                            else
                            {
                                productVariation.NumberValue = null;
                            }

                            // Only the Variation's Id is taken from the form, as an id-only stub.
                            var variation = Telnoren.IoC.ObjectContainer.CreateInstance<IVariation>();
                            variation.Id = int.Parse(form[productVariationKeyPrefix + ".Variation.Id"]);
                            productVariation.Variation = variation;
                            saleItem.ProductVariations.Add(productVariation);
                        }
                    }

                    saleItems.Add(saleItem);
                }
            }

            product.SaleItems = saleItems;

            var productImages = new List<IProductImage>();
            product.ProductImages = productImages;

            // Images use the same index list; CoverImage must parse with bool.Parse, so a missing
            // value makes the bind throw.
            var imageIndexes = form["ProductImages.index"];
            if (imageIndexes != null)
            {
                foreach (var imageIdx in imageIndexes.Split(','))
                {
                    var image = Telnoren.IoC.ObjectContainer.CreateInstance<IProductImage>();
                    var imageKeyPrefix = "ProductImages[" + imageIdx + "]";
                    image.Id = int.Parse(form[imageKeyPrefix + ".Id"]);
                    image.Name = form[imageKeyPrefix + ".Name"];
                    image.CoverImage = bool.Parse(form[imageKeyPrefix + ".CoverImage"]);
                    product.ProductImages.Add(image);
                }
            }

            return product;
        }
    }
}
