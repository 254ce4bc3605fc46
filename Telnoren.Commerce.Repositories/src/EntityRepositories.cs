/*
 * Maps the shop's domain interfaces onto LINQ to SQL entity rows. One class serves as every
 * repository, and most areas expose a queryable table plus Post to insert, Put to update an
 * existing row and Delete to remove it. All reads and writes go through one CommerceDataContext
 * resolved in the constructor, so every method shares its change tracking and anything left queued
 * by earlier calls. Put methods load the stored row by key, copy fields across and reconcile child
 * collections with the Compare helper from Telnoren.Collections: they insert the Added items,
 * delete the Deleted ones and update the matched pairs. Where a caller needs generated keys, rows
 * are submitted one at a time and the new Id is written back onto the incoming object. Shop
 * settings are cached in a static field until Put clears it, and brand logos are also moved on
 * disk under the web root.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data.Linq;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.Script.Serialization;
using Telnoren.Collections;
using Telnoren.Commerce.ProductAttributes.Definition;

#endregion

namespace Telnoren.Commerce.Repositories
{
    /// <summary>
    /// Registered with MEF once for each repository interface the class implements, 21 in all, so
    /// an import of any one of them can be satisfied by this class. Because one type implements
    /// every interface, the many Post, Put and Delete overloads are told apart only by parameter
    /// type. The Address methods take an extra customerId.
    /// </summary>
    [Export(typeof(IShippingRepository))]
    [Export(typeof(ICartItemRepository))]
    [Export(typeof(IOrderRepository))]
    [Export(typeof(IAddressRepository))]
    [Export(typeof(IProductReviewRepository))]
    [Export(typeof(ISupportTicketRepository))]
    [Export(typeof(IProductRepository))]
    [Export(typeof(IProductQuestionRepository))]
    [Export(typeof(ICountryRepository))]
    [Export(typeof(IPromotionRuleRepository))]
    [Export(typeof(IProductTypeRepository))]
    [Export(typeof(IPaymentRepository))]
    [Export(typeof(IBrandRepository))]
    [Export(typeof(IAccountRepository))]
    [Export(typeof(ICartRepository))]
    [Export(typeof(ICategoryRepository))]
    [Export(typeof(IShopSettingRepository))]
    [Export(typeof(ITaxRepository))]
    [Export(typeof(IPromotionLogRepository))]
    [Export(typeof(IProductImageRepository))]
    [Export(typeof(ICustomerRepository))]
    public class EntityRepositories : IShopSettingRepository, ITaxRepository, IPromotionLogRepository,
        IProductImageRepository, ICustomerRepository, IPromotionRuleRepository, ICartItemRepository, IBrandRepository,
        IAccountRepository, ICartRepository, IOrderRepository, IAddressRepository, IProductReviewRepository,
        ISupportTicketRepository, IShippingRepository, IProductRepository, IProductQuestionRepository,
        ICountryRepository, ICategoryRepository, IProductTypeRepository, IPaymentRepository
    {
        /// <summary>
        /// Being static, this field holds the loaded settings for every instance of the class. It
        /// stays set until Put(IShopSetting) resets it to null, so changes made to the table by
        /// other means are not seen until then.
        /// </summary>
        private static IShopSetting _ShopSetting = null;

        /// <summary>
        /// Guards the first load of _ShopSetting in the ShopSetting getter. The object is created
        /// per instance, while the field it guards is static.
        /// </summary>
        private volatile object lockobject = new object();

        public EntityRepositories()
        {
            // Both context properties get the same resolved instance. The queryables handed out
            // for reading and the entities changed for writing are therefore tracked by one change
            // set, and a SubmitChanges in any method also writes changes queued by earlier calls
            // on this instance.
            DataReaderContext = Telnoren.IoC.ContextContainer.Current.Resolve<DataWriterContext>();
            DataWriterContext = DataReaderContext;
        }

        /// <summary>
        /// Backs the public IQueryable properties, which hand out the live tables. Each query a
        /// caller composes on them runs against the database only when it is enumerated.
        /// </summary>
        private CommerceDataContext DataReaderContext { get; set; }

        private CommerceDataContext DataWriterContext { get; set; }

        /// <summary>
        /// Only queues the delete of the ProductVariation rows whose Id matches. Nothing is written
        /// until a later SubmitChanges on this context, such as the one at the end of
        /// Put(IProduct). A null argument or an unknown Id does nothing.
        /// </summary>
        public void Delete(IProductVariation productVariation)
        {
            if (productVariation != null)
            {
                var productVariations = DataWriterContext.ProductVariations.Where(i => i.Id == productVariation.Id);
                DataWriterContext.ProductVariations.DeleteAllOnSubmit(productVariations);
            }
        }

        /// <summary>
        /// Same queued-only delete as for variations: the ProductCustomField rows are removed at
        /// the next SubmitChanges made by any method on this instance.
        /// </summary>
        public void Delete(IProductCustomField productField)
        {
            if (productField != null)
            {
                var productFields = DataWriterContext.ProductCustomFields.Where(i => i.Id == productField.Id);
                DataWriterContext.ProductCustomFields.DeleteAllOnSubmit(productFields);
            }
        }

        #region ShopSettings

        /// <summary>
        /// Loads the first ShopSettings row once and caches it. When the table is empty it caches
        /// an unsaved ShopSetting filled with defaults: USD, CM, KG, culture en, 100 by 100
        /// thumbnails and stock disabled. That default object is never inserted here; only Put
        /// writes a row.
        /// </summary>
        public IShopSetting ShopSetting
        {
            get
            {
                if (_ShopSetting == null)
                {
                    lock (lockobject)
                    {
                        // Checked again inside the lock, so a caller that waited on it reuses the
                        // value set by the caller that got there first instead of querying the
                        // table again.
                        if (_ShopSetting == null)
                        {
                            var setting = DataReaderContext.ShopSettings.FirstOrDefault();
                            if (setting == null)
                            {
                                setting = new ShopSetting()
                                              {
                                                  CurrencyISOCode = "USD",
                                                  PriceIndex = 0,
                                                  SizeUnit = "CM",
                                                  WeightUnit = "KG",
                                                  ThreadCulture = "en",
                                                  EnableStock = false,
                                                  ThumbnailHeight = 100,
                                                  ThumbnailWidth = 100,
                                                  DefaultDeliveryDays = 0
                                              };
                            }

                            _ShopSetting = setting;
                        }
                    }
                }
                return _ShopSetting;
            }
        }

        /// <summary>
        /// Writes the settings into the first stored row, creating it when the table is empty. It
        /// then upserts four built-in image sizes and syncs the custom sizes, all in one
        /// SubmitChanges. shopSetting.ImageSettings and its Thumbnail, Detail, Cart and List
        /// members must be non-null, because each is read without a check.
        /// </summary>
        public void Put(IShopSetting shopSetting)
        {
            // The text passed here is the method signature, and it becomes the exception's
            // ParamName.
            if (shopSetting == null)
                throw new ArgumentNullException("Put(IShopSetting shopSetting)");

            // The table is treated as holding one row: only the first one is ever read or written.
            var dataShopSetting = DataWriterContext.ShopSettings.FirstOrDefault();
            if (dataShopSetting == null)
            {
                dataShopSetting = new ShopSetting();
                DataWriterContext.ShopSettings.InsertOnSubmit(dataShopSetting);
            }

            dataShopSetting.CurrencyISOCode = shopSetting.CurrencyISOCode;
            dataShopSetting.PriceIndex = shopSetting.PriceIndex;
            dataShopSetting.SizeUnit = shopSetting.SizeUnit;
            dataShopSetting.ThreadCulture = shopSetting.ThreadCulture;
            dataShopSetting.WeightUnit = shopSetting.WeightUnit;
            dataShopSetting.EnableStock = shopSetting.EnableStock;
            dataShopSetting.DefaultDeliveryDays = shopSetting.DefaultDeliveryDays;

            // Each built-in size is found by Name together with IsCustom false, so a custom size
            // that shares the name is never picked up; the row is created on the first save. The
            // name literal is the lookup key, so changing it here leaves the old row behind and
            // creates a new one on the next save.
            var thumbnail =
                DataWriterContext.ImageSizes.Where(i => i.Name == "Thumnail" && i.IsCustom == false).FirstOrDefault();
            if (thumbnail == null)
            {
                thumbnail = new ImageSize() {IsCustom = false, Name = "Thumnail"};
                DataWriterContext.ImageSizes.InsertOnSubmit(thumbnail);
            }
            thumbnail.Height = shopSetting.ImageSettings.Thumbnail.Height;
            thumbnail.Width = shopSetting.ImageSettings.Thumbnail.Width;


            var detail = DataWriterContext.ImageSizes.Where(i => i.Name == "Detail" && i.IsCustom == false).FirstOrDefault();
            if (detail == null)
            {
                detail = new ImageSize() {IsCustom = false, Name = "Detail"};
                DataWriterContext.ImageSizes.InsertOnSubmit(detail);
            }

            detail.Height = shopSetting.ImageSettings.Detail.Height;
            detail.Width = shopSetting.ImageSettings.Detail.Width;

            var cart = DataWriterContext.ImageSizes.Where(i => i.Name == "Cart" && i.IsCustom == false).FirstOrDefault();
            if (cart == null)
            {
                cart = new ImageSize() {IsCustom = false, Name = "Cart"};
                DataWriterContext.ImageSizes.InsertOnSubmit(cart);
            }

            cart.Height = shopSetting.ImageSettings.Cart.Height;
            cart.Width = shopSetting.ImageSettings.Cart.Width;


            var list = DataWriterContext.ImageSizes.Where(i => i.Name == "List" && i.IsCustom == false).FirstOrDefault();
            if (list == null)
            {
                list = new ImageSize() {IsCustom = false, Name = "List"};
                DataWriterContext.ImageSizes.InsertOnSubmit(list);
            }
            list.Height = shopSetting.ImageSettings.List.Height;
            list.Width = shopSetting.ImageSettings.List.Width;

            // Reconciles the custom sizes by Id against the stored custom rows, which are
            // materialized with ToList first. Matched stored rows take the incoming name, height
            // and width, Added sizes become new rows and Deleted rows are removed. Example: stored
            // Ids {3, 5} and incoming sizes with Ids {5, new}. Row 5 is updated, a row is inserted
            // for the new size and row 3 is deleted.
            var customSizes = DataWriterContext.ImageSizes.Where(i => i.IsCustom).ToList().Compare(shopSetting.ImageSettings.CustomSizes, (stored, incoming) => stored.Id == incoming.Id, (stored, incoming) =>
                                                                                                                                                                         {
                                                                                                                                                                             stored.Name = incoming.Name;
                                                                                                                                                                             stored.Height = incoming.Height;
                                                                                                                                                                             stored.Width = incoming.Width;
                                                                                                                                                                         });
            foreach (var size in customSizes.Added)
            {
                // Added sizes are copied into fresh entities with IsCustom forced to true, so the
                // IsCustom query finds them on the next save.
                var entity = new ImageSize()
                                 {
                                     Name = size.Name,
                                     Height = size.Height,
                                     Width = size.Width,
                                     IsCustom = true
                                 };
                DataWriterContext.ImageSizes.InsertOnSubmit(entity);
            }
            foreach (var size in customSizes.Deleted)
            {
                // Deleted items come from the stored list, so casting back to ImageSize yields the
                // tracked entity that DeleteOnSubmit needs.
                DataWriterContext.ImageSizes.DeleteOnSubmit(size as ImageSize);
            }
            DataWriterContext.SubmitChanges();
            // Cleared after the submit so the next read of ShopSetting reloads the row just
            // written. If SubmitChanges throws, the old cached value stays in place.
            _ShopSetting = null;
        }

        #endregion

        #region Taxes

        public IQueryable<ITax> Taxes
        {
            get { return DataReaderContext.Taxes; }
        }

        /// <summary>
        /// Inserts the tax and its sub-taxes, submitting after each sub-tax so its Id can be copied
        /// back. Each sub-tax is linked through the Tax navigation property, so the parent key is
        /// filled in at submit time.
        /// </summary>
        public void Post(ITax tax)
        {
            // tax must not be null, since its fields are read without a check.
            var data = new Tax()
                          {
                              Name = tax.Name,
                              Percent = tax.Percent,
                          };

            DataWriterContext.Taxes.InsertOnSubmit(data);
            // A null SubTaxes collection is accepted and gives a tax with no regional rates. The
            // tax row is then written by the final SubmitChanges alone.
            if (tax.SubTaxes != null)
            {
                foreach (var subTax in tax.SubTaxes)
                {
                    var dataSubTax = new SubTax();
                    dataSubTax.Tax = data;
                    // A sub-tax without a Country is stored with a null CountryCode.
                    dataSubTax.CountryCode = subTax.Country == null ? null : subTax.Country.CountryCode;
                    dataSubTax.Percent = subTax.Percent;
                    // An empty State (a rate for the whole country) is stored as "".
                    dataSubTax.State = subTax.State ?? "";

                    DataWriterContext.SubTaxes.InsertOnSubmit(dataSubTax);
                    // The first submit in this loop also inserts the parent tax, because it is
                    // already queued and linked; each later submit inserts one sub-tax. Example:
                    // two sub-taxes give three SubmitChanges calls, and the last writes nothing
                    // new.
                    DataWriterContext.SubmitChanges();
                    subTax.Id = dataSubTax.Id;
                }
            }
            DataWriterContext.SubmitChanges();
            // Copied after the submit, once the database has assigned the key.
            tax.Id = data.Id;
        }

        /// <summary>
        /// Updates the name and percent, then reconciles sub-taxes by Id, storing new ones as Post
        /// does. Throws KeyNotFoundException when no tax has tax.Id.
        /// </summary>
        public void Put(ITax tax)
        {
            var findItem = DataWriterContext.Taxes.Where(i => i.Id == tax.Id).FirstOrDefault();
            if (findItem == null)
                throw new System.Collections.Generic.KeyNotFoundException("Tax: " + tax.Id);

            findItem.Name = tax.Name;
            findItem.Percent = tax.Percent;

            // Compare runs directly on the SubTaxes query for this tax. Matched rows take the
            // incoming Country object, State with null again stored as "", and Percent. Incoming
            // sub-taxes with no stored match are added, and stored ones with no incoming match are
            // removed.
            var compare = DataWriterContext.SubTaxes.Where(i => i.TaxId == findItem.Id).Compare(tax.SubTaxes, (stored, incoming) => stored.Id == incoming.Id, (stored, incoming) =>
                                                                                                                                                    {
                                                                                                                                                        stored.Country = incoming.Country;
                                                                                                                                                        stored.State = incoming.State ?? "";
                                                                                                                                                        stored.Percent = incoming.Percent;
                                                                                                                                                    });
            foreach (var subTax in compare.Added)
            {
                var data = new SubTax();
                data.Tax = findItem;
                data.CountryCode = subTax.Country == null ? null : subTax.Country.CountryCode;
                data.Percent = subTax.Percent;
                data.State = subTax.State ?? "";

                DataWriterContext.SubTaxes.InsertOnSubmit(data);
                // Submitted per row so the generated Id can be written back to the incoming
                // sub-tax. The first of these submits also writes the name and percent changes
                // made above.
                DataWriterContext.SubmitChanges();
                subTax.Id = data.Id;
            }
            foreach (var deleted in compare.Deleted)
            {
                // The cast works because Deleted items come from the SubTaxes query, so they are
                // tracked SubTax entities.
                DataWriterContext.SubTaxes.DeleteOnSubmit((SubTax)deleted);
            }
            DataWriterContext.SubmitChanges();
        }

        /// <summary>
        /// Removes the tax together with its sub-taxes in one submit. A null tax, or an Id with no
        /// row, does nothing.
        /// </summary>
        public void Delete(ITax tax)
        {
            if (tax != null)
            {
                var findItem = DataWriterContext.Taxes.Where(i => i.Id == tax.Id).FirstOrDefault();
                if (findItem != null)
                {
                    var subTaxes = DataWriterContext.SubTaxes.Where(i => i.TaxId == findItem.Id);
                    DataWriterContext.SubTaxes.DeleteAllOnSubmit(subTaxes);
                    DataWriterContext.Taxes.DeleteOnSubmit(findItem);
                    DataWriterContext.SubmitChanges();
                }
            }
        }

        #endregion

        #region PromotionLogs

        public IQueryable<IPromotionLog> PromotionLogs
        {
            get { return DataReaderContext.PromotionLogs; }
        }

        /// <summary>
        /// Inserts one log row. Order and PromotionRule are required, because their Ids are read
        /// without a check. OrderItem and Product may be null, and then a null key is stored.
        /// </summary>
        public void Post(IPromotionLog promotionLog)
        {
            var data = new PromotionLog()
                           {
                               Discount = promotionLog.Discount,
                               OrderId = promotionLog.Order.Id,
                               OrderItemId = promotionLog.OrderItem == null ? default(int?) : promotionLog.OrderItem.Id,
                               ProductId = promotionLog.Product == null ? default(int?) : promotionLog.Product.Id,
                               PromotionRuleId = promotionLog.PromotionRule.Id,
                               Remark = promotionLog.Remark,
                               UserName = promotionLog.UserName
                           };

            DataWriterContext.PromotionLogs.InsertOnSubmit(data);
            DataWriterContext.SubmitChanges();
        }

        /// <summary>
        /// Overwrites every mapped field of the stored log using the same rules as Post. Throws
        /// KeyNotFoundException when the Id is unknown.
        /// </summary>
        public void Put(IPromotionLog promotionLog)
        {
            var data = DataWriterContext.PromotionLogs.Where(i => i.Id == promotionLog.Id).FirstOrDefault();
            if (data == null)
                throw new System.Collections.Generic.KeyNotFoundException("PromotionLog: " + promotionLog.Id);

            data.Discount = promotionLog.Discount;
            data.OrderId = promotionLog.Order.Id;
            data.OrderItemId = promotionLog.OrderItem == null ? default(int?) : promotionLog.OrderItem.Id;
            data.ProductId = promotionLog.Product == null ? default(int?) : promotionLog.Product.Id;
            data.PromotionRuleId = promotionLog.PromotionRule.Id;
            data.Remark = promotionLog.Remark;
            data.UserName = promotionLog.UserName;

            DataWriterContext.SubmitChanges();
        }

        /// <summary>
        /// A null argument or an Id with no row does nothing. Otherwise the row is deleted and
        /// submitted at once.
        /// </summary>
        public void Delete(IPromotionLog promotionLog)
        {
            if (promotionLog != null)
            {
                var find = DataWriterContext.PromotionLogs.Where(i => i.Id == promotionLog.Id).FirstOrDefault();
                if (find != null)
                {
                    DataWriterContext.PromotionLogs.DeleteOnSubmit(find);
                    DataWriterContext.SubmitChanges();
                }
            }
        }

        #endregion

        #region ProductImages

        public IQueryable<IProductImage> ProductImages
        {
            get { return DataReaderContext.ProductImages; }
        }

        /// <summary>
        /// Inserts the image record only. productImage.Product must be set, since its Id becomes
        /// the ProductId, and the generated Id is not copied back onto productImage.
        /// </summary>
        public void Post(IProductImage productImage)
        {
            var data = new ProductImage()
                           {
                               CoverImage = productImage.CoverImage,
                               Name = productImage.Name,
                               ProductId = productImage.Product.Id,
                           };
            DataWriterContext.ProductImages.InsertOnSubmit(data);
            DataWriterContext.SubmitChanges();
        }

        /// <summary>
        /// ProductId is overwritten from productImage.Product, so Put can also move an image to
        /// another product.
        /// </summary>
        public void Put(IProductImage productImage)
        {
            var data = DataWriterContext.ProductImages.Where(i => i.Id == productImage.Id).FirstOrDefault();

            if (data == null)
                throw new System.Collections.Generic.KeyNotFoundException("ProductImage: " + productImage.Id);

            data.CoverImage = productImage.CoverImage;
            data.Name = productImage.Name;
            data.ProductId = productImage.Product.Id;

            DataWriterContext.SubmitChanges();
        }

        public void Delete(IProductImage productImage)
        {
            if (productImage != null)
            {
                var data = DataWriterContext.ProductImages.Where(i => i.Id == productImage.Id).FirstOrDefault();

                if (data != null)
                {
                    DataWriterContext.ProductImages.DeleteOnSubmit(data);
                    DataWriterContext.SubmitChanges();
                }
            }
        }

        #endregion

        #region Customers

        public IQueryable<ICustomer> Customers
        {
            get { return DataReaderContext.Customers; }
        }

        /// <summary>
        /// Inserts the customer and writes the generated Id back onto the incoming object. A null
        /// Country stores a null CountryCode and a null DefaultAddress stores a null
        /// DefaultAddressId. A DefaultAddress that is set must already have an Id, because only its
        /// key is stored.
        /// </summary>
        public void Post(ICustomer customer)
        {

            var data = new Customer()
                           {
                               Birthday = customer.Birthday,
                               City = customer.City,
                               CountryCode = customer.Country == null ? null : customer.Country.CountryCode,
                               CreateDate = customer.CreateDate,
                               FirstName = customer.FirstName,
                               Gender = customer.Gender,
                               LastName = customer.LastName,
                               MailAddress = customer.MailAddress,
                               MiddleName = customer.MiddleName,
                               Mobile = customer.Mobile,
                               SavingPoint = customer.SavingPoint,
                               StarLevel = customer.StarLevel,
                               Telphone = customer.Telphone,
                               UserName = customer.UserName,

                           };

            if (customer.DefaultAddress == null)
            {
                data.DefaultAddressId = default(int?);
            }
            else
            {
                data.DefaultAddressId = customer.DefaultAddress.Id;
            }

            DataWriterContext.Customers.InsertOnSubmit(data);
            DataWriterContext.SubmitChanges();
            customer.Id = data.Id;
        }

        /// <summary>
        /// Overwrites every mapped customer field from the incoming object, CreateDate included, so
        /// values left null on it become null in the row. Throws KeyNotFoundException for an
        /// unknown Id.
        /// </summary>
        public void Put(ICustomer customer)
        {
            var data = DataWriterContext.Customers.Where(i => i.Id == customer.Id).FirstOrDefault();

            if (data == null)
                throw new System.Collections.Generic.KeyNotFoundException("Customer:" + customer.Id);

            data.Birthday = customer.Birthday;
            data.City = customer.City;
            data.CountryCode = customer.Country == null ? null : customer.Country.CountryCode;
            data.CreateDate = customer.CreateDate;
            data.FirstName = customer.FirstName;
            data.Gender = customer.Gender;
            data.LastName = customer.LastName;
            data.MailAddress = customer.MailAddress;
            data.MiddleName = customer.MiddleName;
            data.Mobile = customer.Mobile;
            data.SavingPoint = customer.SavingPoint;
            data.StarLevel = customer.StarLevel;
            data.Telphone = customer.Telphone;
            data.UserName = customer.UserName;

            if (customer.DefaultAddress == null)
            {
                data.DefaultAddressId = default(int?);
            }
            else
            {
                data.DefaultAddressId = customer.DefaultAddress.Id;
            }
            data.CreateDate = customer.CreateDate;
            DataWriterContext.SubmitChanges();
        }

        /// <summary>
        /// Only the Customers row is queued and deleted; no related rows are removed here.
        /// </summary>
        public void Delete(ICustomer customer)
        {
            if (customer != null)
            {
                var data = DataWriterContext.Customers.Where(i => i.Id == customer.Id).FirstOrDefault();

                if (data != null)
                {
                    DataWriterContext.Customers.DeleteOnSubmit(data);
                    DataWriterContext.SubmitChanges();
                }
            }
        }

        #endregion

        #region PromotionRules

        public IQueryable<IPromotionRule> PromotionRules
        {
            get { return DataReaderContext.PromotionRules; }
        }

        /// <summary>
        /// Inserts the rule and one PromotionExclusiveRule link for each entry in KillRules, all in
        /// one submit, then copies the new Id back. KillRules must not be null.
        /// </summary>
        public void Post(IPromotionRule promotionRule)
        {
            var data = new PromotionRule()
                           {
                               EndDate = promotionRule.EndDate,
                               IsEnable = promotionRule.IsEnable,
                               Name = promotionRule.Name,
                               Priority = promotionRule.Priority,
                               PromotionName = promotionRule.PromotionName,
                               StartDate = promotionRule.StartDate,
                           };

            DataWriterContext.PromotionRules.InsertOnSubmit(data);

            foreach (var rule in promotionRule.KillRules)
            {
                // The link reaches this rule through the PromotionRule association, so its own
                // key, which Put and Delete later match as PromotionRuleId1, is filled in when the
                // rule row is inserted. PromotionRuleId2 is the other rule's existing Id.
                var link = new PromotionExclusiveRule()
                             {
                                 PromotionRule = data,
                                 PromotionRuleId2 = rule.Id
                             };
                DataWriterContext.PromotionExclusiveRules.InsertOnSubmit(link);
            }

            DataWriterContext.SubmitChanges();
            promotionRule.Id = data.Id;
        }

        public void Put(IPromotionRule promotionRule)
        {
            var item = DataWriterContext.PromotionRules.Where(i => i.Id == promotionRule.Id).FirstOrDefault();
            if (item == null)
                throw new System.Collections.Generic.KeyNotFoundException("PromotionRule: " + promotionRule.Id);

            item.EndDate = promotionRule.EndDate;
            item.IsEnable = promotionRule.IsEnable;
            item.Name = promotionRule.Name;
            item.Priority = promotionRule.Priority;
            item.PromotionName = promotionRule.PromotionName;
            item.StartDate = promotionRule.StartDate;

            // Compares the stored rule's KillRules with the incoming ones by Id only. There is no
            // update step, because a link carries nothing but the two keys. Example: stored {2, 5}
            // and incoming {5, 8}: a link to 8 is added and the link to 2 is removed.
            var compare = item.KillRules.Compare(promotionRule.KillRules, (stored, incoming) => stored.Id == incoming.Id);

            foreach (var added in compare.Added)
            {
                var link = new PromotionExclusiveRule()
                             {
                                 PromotionRule = item,
                                 PromotionRuleId2 = added.Id
                             };
                DataWriterContext.PromotionExclusiveRules.InsertOnSubmit(link);
            }

            foreach (var deleted in compare.Deleted)
            {
                // Deleted holds rule objects, not link entities, so the link row has to be looked
                // up by both keys before it can be deleted.
                var link = DataWriterContext.PromotionExclusiveRules.Where(i => i.PromotionRuleId1 == item.Id && i.PromotionRuleId2 == deleted.Id).FirstOrDefault();
                if (link != null)
                {
                    DataWriterContext.PromotionExclusiveRules.DeleteOnSubmit(link);
                }
            }

            DataWriterContext.SubmitChanges();
        }

        public void Delete(IPromotionRule promotionRule)
        {
            if (promotionRule != null)
            {
                var item = DataWriterContext.PromotionRules.Where(i => i.Id == promotionRule.Id).FirstOrDefault();
                if (item != null)
                {
                    // Links are removed wherever this rule sits on either side, so no exclusion
                    // that points at the deleted rule is left behind.
                    DataWriterContext.PromotionExclusiveRules.DeleteAllOnSubmit(DataWriterContext.PromotionExclusiveRules.Where(i => i.PromotionRuleId1 == item.Id || i.PromotionRuleId2 == item.Id));
                    DataWriterContext.PromotionRules.DeleteOnSubmit(item);
                    DataWriterContext.SubmitChanges();
                }
            }
        }

        #endregion

        #region CartItems

        public IQueryable<ICartItem> CartItems
        {
            // Reads from the writer context, which is the same object as the reader context.
            get { return DataWriterContext.CartItems; }
        }

        /// <summary>
        /// Queues the delete without calling SubmitChanges, so the row disappears only when a later
        /// method on this instance submits. A null argument or an unknown Id does nothing.
        /// </summary>
        public void Delete(ICartItem cartItem)
        {
            if (cartItem != null)
            {
                var data = DataWriterContext.CartItems.Where(i => i.Id == cartItem.Id).FirstOrDefault();

                if (data != null)
                {
                    DataWriterContext.CartItems.DeleteOnSubmit(data);
                }
            }
        }

        #endregion

        #region Brands

        /// <summary>
        /// Caches the query expression, not its results. The projection is built on first access,
        /// and every enumeration still runs it against the database.
        /// </summary>
        IQueryable<IBrand> _Brands;
        public IQueryable<IBrand> Brands
        {
            get
            {
                if (this._Brands == null)
                {
                    // Each brand is projected into a QueryableBrand whose ProductTypes is a nested
                    // query over the BrandProductTypes link table. A brand's types are therefore
                    // fetched through the links, not from a column on the brand.
                    _Brands = from brand in DataReaderContext.Brands
                              select (new QueryableBrand
                                          {
                                              Id = brand.Id,
                                              ProductTypes = from i in DataReaderContext.BrandProductTypes
                                                             where i.BrandId == brand.Id
                                                             select i.ProductType as IProductType,
                                              Description = brand.Description,
                                              Logo = brand.Logo,
                                              Name = brand.Name,
                                              Products = brand.Products

                                          } as IBrand);
                }
                return _Brands;
            }
        }


        /// <summary>
        /// Inserts the brand and one link row per product type in a single submit. The links reach
        /// the brand through the Brand association, so their BrandId is filled in at insert.
        /// brand.ProductTypes must not be null, and the generated Id is not copied back.
        /// </summary>
        public void Post(IBrand brand)
        {
            var data = new Brand();
            data.Name = brand.Name;
            data.Logo = brand.Logo;
            data.Description = brand.Description;
            DataWriterContext.Brands.InsertOnSubmit(data);

            foreach (var productType in brand.ProductTypes)
            {
                var bpt = new BrandProductType()
                              {
                                  Brand = data,
                                  ProductTypeId = productType.Id,
                              };
                DataWriterContext.BrandProductTypes.InsertOnSubmit(bpt);
            }

            DataWriterContext.SubmitChanges();
        }

        /// <summary>
        /// Updates the brand and syncs its product-type links. A logo containing "-upload" marks a
        /// staged file that replaces the current files on disk under the stored name (for a brand
        /// without a logo, the staged name without "-upload").
        /// </summary>
        public void Put(IBrand brand)
        {
            var item = DataWriterContext.Brands.Where(i => i.Id == brand.Id).FirstOrDefault();
            if (item == null)
                throw new System.Collections.Generic.KeyNotFoundException("Brand: " + brand.Id);
            item.Name = brand.Name;
            item.Description = brand.Description;
            // A logo without the marker, null included, is copied straight onto the row and no
            // file is touched.
            if (brand.Logo != null && brand.Logo.Contains("-upload"))
            {
                // A brand without a logo yet takes the staged name without "-upload".
                if (string.IsNullOrEmpty(item.Logo)) item.Logo = brand.Logo.Replace("-upload", "");
                // Needs a current HTTP request, because the folders are resolved against the web
                // application's root with Server.MapPath.
                string thumbnailPath = HttpContext.Current.Server.MapPath("~/images/brand/thumbnails/");
                string originalPath = HttpContext.Current.Server.MapPath("~/images/brand/");

                // Both paths go through ResolveImagePath. A null result for either one skips that
                // folder's file move.
                string thumbnailSource = ResolveImagePath(thumbnailPath, brand.Logo);
                string thumbnailTarget = ResolveImagePath(thumbnailPath, item.Logo);

                if (thumbnailSource != null && thumbnailTarget != null && File.Exists(thumbnailSource))
                {

                    // The order matters. The existing target is removed first because File.Move
                    // does not overwrite, and File.Delete raises no error when the target does not
                    // exist. The final delete of the source finds nothing left after a successful
                    // move.
                    File.Delete(thumbnailTarget);
                    File.Move(thumbnailSource, thumbnailTarget);
                    File.Delete(thumbnailSource);

                }

                // Same replace sequence for the full-size image. The thumbnail and the original
                // are handled independently, so one may be moved while the other is not.
                string originalSource = ResolveImagePath(originalPath, brand.Logo);
                string originalTarget = ResolveImagePath(originalPath, item.Logo);

                if (originalSource != null && originalTarget != null && File.Exists(originalSource))
                {
                    File.Delete(originalTarget);
                    File.Move(originalSource, originalTarget);
                    File.Delete(originalSource);
                }

            }
            else
            {
                item.Logo = brand.Logo;
            }

            // Syncs the product-type links by hand. Each incoming type either consumes its
            // matching stored link from this list or gets a new link, and whatever stays in the
            // list is deleted. Example: stored {1, 2} and incoming {2, 3}: a link to 3 is
            // inserted, 2 is kept and 1 is deleted. An incoming {3, 3} against stored {3} keeps
            // the first link and inserts a second.
            var existingProductTypes = DataWriterContext.BrandProductTypes.Where(i => i.BrandId == brand.Id).ToList();

            foreach (var pt in brand.ProductTypes)
            {
                var exist = existingProductTypes.Where(i => i.ProductTypeId == pt.Id).FirstOrDefault();
                if (exist == null)
                {
                    var bpt = new BrandProductType() { BrandId = brand.Id, ProductTypeId = pt.Id };
                    DataWriterContext.BrandProductTypes.InsertOnSubmit(bpt);
                }
                else
                {
                    existingProductTypes.Remove(exist);
                }
            }
            DataWriterContext.BrandProductTypes.DeleteAllOnSubmit(existingProductTypes);

            DataWriterContext.SubmitChanges();
        }

        /// <summary>
        /// Combines a folder and a file name and returns the full path only if it stays inside the
        /// folder; otherwise it returns null. Example: with base C:\web\images\brand\, logo.png
        /// gives C:\web\images\brand\logo.png. ..\x.png resolves to C:\web\images\x.png, so it
        /// returns null. The prefix comparison ignores case.
        /// </summary>
        private static string ResolveImagePath(string baseFolder, string fileName)
        {
            string fullBase = Path.GetFullPath(baseFolder);
            // The trailing separator makes the prefix test stop at a folder boundary, so a sibling
            // folder such as brand2 does not pass as being inside brand.
            if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
                fullBase += Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(baseFolder + fileName);
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase) ? fullPath : null;
        }

        /// <summary>
        /// Link rows are queued before the brand so both go in one submit. Logo files on disk are
        /// left where they are.
        /// </summary>
        public void Delete(IBrand brand)
        {
            if (brand != null)
            {
                var item = DataWriterContext.Brands.Where(i => i.Id == brand.Id).FirstOrDefault();
                if (item != null)
                {

                    var brandProductTypes = DataWriterContext.BrandProductTypes.Where(i => i.BrandId == item.Id);
                    DataWriterContext.BrandProductTypes.DeleteAllOnSubmit(brandProductTypes);

                    DataWriterContext.Brands.DeleteOnSubmit(item);
                    DataWriterContext.SubmitChanges();

                }
            }
        }

        /// <summary>
        /// Removes the single link between this brand and this product type, if there is one.
        /// </summary>
        public void Exclude(IBrand brand, IProductType productType)
        {
            var entity = DataWriterContext.BrandProductTypes.Where(i => i.BrandId == brand.Id && i.ProductTypeId == productType.Id).FirstOrDefault();
            if (entity != null)
                DataWriterContext.BrandProductTypes.DeleteOnSubmit(entity);
            // Submits even when no link was found, which still writes any changes pending on this
            // context.
            DataWriterContext.SubmitChanges();
        }

        /// <summary>
        /// Inserts a link without checking for an existing one. Calling it twice for the same pair
        /// queues a second row with the same keys.
        /// </summary>
        public void Include(IBrand brand, IProductType productType)
        {
            var entity = new BrandProductType { BrandId = brand.Id, ProductTypeId = productType.Id };
            DataWriterContext.BrandProductTypes.InsertOnSubmit(entity);
            DataWriterContext.SubmitChanges();
        }

        #endregion

        #region Accounts

        /// <summary>
        /// Implemented explicitly, so it is reachable only through an IAccountRepository reference.
        /// </summary>
        IQueryable<IAdministrator> IAccountRepository.Administrators
        {
            get { return DataReaderContext.Administrators; }
        }

        /// <summary>
        /// Stores only the user name. Administrators are keyed by UserName, as Delete shows.
        /// </summary>
        public void Post(IAdministrator administrator)
        {
            if (administrator == null)
            {
                throw new ArgumentNullException("Post(IAdministrator administrator)");
            }

            var data = new Administrator();
            data.UserName = administrator.UserName;
            DataWriterContext.Administrators.InsertOnSubmit(data);
            DataWriterContext.SubmitChanges();
        }


        /// <summary>
        /// Finds the row by UserName, not by an Id. A null argument or an unknown name does
        /// nothing.
        /// </summary>
        public void Delete(IAdministrator administrator)
        {
            if (administrator != null)
            {
                var data = DataWriterContext.Administrators.Where(i => i.UserName == administrator.UserName).FirstOrDefault();


                if (data != null)
                {
                    DataWriterContext.Administrators.DeleteOnSubmit(data);
                    DataWriterContext.SubmitChanges();
                }
            }
        }

        #endregion

        #region Carts

        public IQueryable<ICart> Carts
        {
            get { return DataReaderContext.Carts; }
        }

        /// <summary>
        /// Inserts the cart and submits at once so its Id is known, then inserts each item with
        /// that CartId. Each item is submitted on its own so its Id is written back. Payment is
        /// stored by MethodName, and Shipping and Customer by Id, each null when absent. Every item
        /// needs a SaleItem and a Product. IsOrdered is not set here; only Put copies it.
        /// </summary>
        public void Post(ICart cart)
        {
            var data = new Cart()
                           {
                               CreateDate = cart.CreateDate,
                               Address1 = cart.Address1,
                               Address2 = cart.Address2,
                               City = cart.City,
                               Country = cart.Country,
                               Coupon = cart.Coupon,
                               FirstName = cart.FirstName,
                               InsuredAmount = cart.InsuredAmount,
                               InvoiceAddress1 = cart.InvoiceAddress1,
                               InvoiceAddress2 = cart.InvoiceAddress2,
                               InvoiceCity = cart.InvoiceCity,
                               InvoiceCountry = cart.InvoiceCountry,
                               InvoiceFirstName = cart.InvoiceFirstName,
                               InvoiceLastName = cart.InvoiceLastName,
                               InvoicePhone = cart.InvoicePhone,
                               InvoicePostcode = cart.InvoicePostcode,
                               InvoiceState = cart.InvoiceState,
                               UseInvoiceAddress = cart.UseInvoiceAddress,
                               LastName = cart.LastName,
                               Discount = cart.Discount,
                               PaymentMethodCost = cart.PaymentMethodCost,
                               PaymentName = cart.Payment == null ? null : cart.Payment.MethodName,
                               Phone = cart.Phone,
                               Postcode = cart.Postcode,
                               Remark = cart.Remark,
                               ShippingId = cart.Shipping == null ? default(int?) : cart.Shipping.Id,
                               ShippingCost = cart.ShippingCost,
                               State = cart.State,
                               SubTotal = cart.SubTotal,
                               Total = cart.Total,
                               TotalDiscount = cart.TotalDiscount,
                               TotalTaxCost = cart.TotalTaxCost,
                               CustomerId = cart.Customer == null ? default(int?) : cart.Customer.Id
                           };

            DataWriterContext.Carts.InsertOnSubmit(data);
            DataWriterContext.SubmitChanges();
            cart.Id = data.Id;
            foreach (var item in cart.CartItems)
            {
                var cartItemData = new CartItem()
                                       {
                                           Discount = item.Discount,
                                           ProductName = item.ProductName,
                                           Quantity = item.Quantity,
                                           SKU = item.SKU,
                                           SubTotal = item.SubTotal,
                                           TaxCost = item.TaxCost,
                                           SaleItemId = item.SaleItem.Id,
                                           ProductId = item.Product.Id,
                                           Total = item.Total,
                                           CartId = data.Id,
                                           UnitPrice = item.UnitPrice
                                       };

                DataWriterContext.CartItems.InsertOnSubmit(cartItemData);
                DataWriterContext.SubmitChanges();
                item.Id = cartItemData.Id;
            }

            // In the normal case nothing remains queued after the loop, so this writes only
            // changes left pending by earlier calls on the context.
            DataWriterContext.SubmitChanges();
        }

        /// <summary>
        /// Overwrites every cart field, IsOrdered included, then reconciles the items by Id. Stored
        /// items matched by an incoming item take its values. Unmatched stored items are deleted
        /// and submitted first, and then new items are inserted one at a time with CartId set, so
        /// their Ids can be copied back.
        /// </summary>
        public void Put(ICart cart)
        {
            var data = DataWriterContext.Carts.Where(i => i.Id == cart.Id).FirstOrDefault();

            if (data == null)
                throw new System.Collections.Generic.KeyNotFoundException("Cart: " + cart.Id);

            data.Address1 = cart.Address1;
            data.Address2 = cart.Address2;
            data.City = cart.City;
            data.Country = cart.Country;
            data.Coupon = cart.Coupon;
            data.FirstName = cart.FirstName;
            data.InsuredAmount = cart.InsuredAmount;
            data.InvoiceAddress1 = cart.InvoiceAddress1;
            data.InvoiceAddress2 = cart.InvoiceAddress2;
            data.InvoiceCity = cart.InvoiceCity;
            data.InvoiceCountry = cart.InvoiceCountry;
            data.InvoiceFirstName = cart.InvoiceFirstName;
            data.InvoiceLastName = cart.InvoiceLastName;
            data.InvoicePhone = cart.InvoicePhone;
            data.InvoicePostcode = cart.InvoicePostcode;
            data.InvoiceState = cart.InvoiceState;
            data.LastName = cart.LastName;
            data.Discount = cart.Discount;
            data.PaymentMethodCost = cart.PaymentMethodCost;
            data.PaymentName = cart.Payment == null ? null : cart.Payment.MethodName;
            data.Phone = cart.Phone;
            data.Postcode = cart.Postcode;
            data.Remark = cart.Remark;
            data.ShippingId = cart.Shipping == null ? default(int?) : cart.Shipping.Id;
            data.ShippingCost = cart.ShippingCost;
            data.State = cart.State;
            data.SubTotal = cart.SubTotal;
            data.Total = cart.Total;
            data.TotalDiscount = cart.TotalDiscount;
            data.TotalTaxCost = cart.TotalTaxCost;
            data.CustomerId = cart.Customer == null ? default(int?) : cart.Customer.Id;
            data.IsOrdered = cart.IsOrdered;
            data.UseInvoiceAddress = cart.UseInvoiceAddress;

            var itemsInCartTable = DataWriterContext.CartItems.Where(i => i.CartId == cart.Id);

            // Runs directly on the CartItems query for this cart. Matched items take Product and
            // SaleItem as objects through the ICartItem interface, while new items store only
            // their Ids.
            var comparedItems = itemsInCartTable.Compare(cart.CartItems, (stored, incoming) => stored.Id == incoming.Id, (stored, incoming) =>
                                                                                                     {
                                                                                                         stored.Discount = incoming.Discount;
                                                                                                         stored.Product = incoming.Product;
                                                                                                         stored.ProductName = incoming.ProductName;
                                                                                                         stored.Quantity = incoming.Quantity;
                                                                                                         stored.SaleItem = incoming.SaleItem;
                                                                                                         stored.SKU = incoming.SKU;
                                                                                                         stored.SubTotal = incoming.SubTotal;
                                                                                                         stored.TaxCost = incoming.TaxCost;
                                                                                                         stored.UnitPrice = incoming.UnitPrice;
                                                                                                         stored.Total = incoming.Total;
                                                                                                     });

            foreach (var deleted in comparedItems.Deleted)
            {
                DataWriterContext.CartItems.DeleteOnSubmit((CartItem)deleted);
            }
            // Deletes are written before any insert, together with the cart and item field updates
            // made above.
            DataWriterContext.SubmitChanges();
            foreach (var item in comparedItems.Added)
            {
                var cartItem = new CartItem()
                                   {
                                       Discount = item.Discount,
                                       ProductName = item.ProductName,
                                       Quantity = item.Quantity,
                                       SKU = item.SKU,
                                       SubTotal = item.SubTotal,
                                       TaxCost = item.TaxCost,
                                       SaleItemId = item.SaleItem.Id,
                                       ProductId = item.Product.Id,
                                       Total = item.Total,
                                       UnitPrice = item.UnitPrice,
                                   };
                cartItem.CartId = cart.Id;
                DataWriterContext.CartItems.InsertOnSubmit(cartItem);
                DataWriterContext.SubmitChanges();
                item.Id = cartItem.Id;
            }
            DataWriterContext.SubmitChanges();

        }

        /// <summary>
        /// Items are queued before the cart so both are removed in one submit.
        /// </summary>
        public void Delete(ICart cart)
        {
            if (cart != null)
            {
                var item = DataWriterContext.Carts.Where(i => i.Id == cart.Id).FirstOrDefault();
                if (item != null)
                {

                    DataWriterContext.CartItems.DeleteAllOnSubmit(DataWriterContext.CartItems.Where(i => i.CartId == item.Id));
                    DataWriterContext.Carts.DeleteOnSubmit(item);
                    DataWriterContext.SubmitChanges();
                }
            }
        }

        #endregion

        #region Orders

        public IQueryable<IOrder> Orders
        {
            get { return DataReaderContext.Orders; }
        }

        /// <summary>
        /// Inserts the order, then its items one by one. CopyTo needs order.Customer; after the
        /// copy, the caller's order has Customer set to null while the row keeps CustomerId. Each
        /// item row is inserted and submitted, linked to the order, before CopyTo fills it. Its Id
        /// therefore exists when CopyTo looks up custom fields and variations by OrderItemId, and
        /// CopyTo's own submits then write the item's values.
        /// </summary>
        public void Post(IOrder order)
        {
            var data = new Order();
            CopyTo(order, data);

            order.Customer = null;

            DataWriterContext.Orders.InsertOnSubmit(data);
            DataWriterContext.SubmitChanges();

            foreach (var item in order.OrderItems)
            {
                var orderItem = new OrderItem();
                orderItem.Order = data;
                DataWriterContext.OrderItems.InsertOnSubmit(orderItem);
                DataWriterContext.SubmitChanges();

                // Written back before CopyTo runs. CopyTo in turn writes Ids onto the item's
                // custom fields and variations.
                item.Id = orderItem.Id;

                CopyTo(item, data, orderItem);
            }

            order.Id = data.Id;
        }

        /// <summary>
        /// Copies the order fields, then reconciles items by Id. Matched items are refilled through
        /// CopyTo during Compare, removed items are queued for delete, and new items are queued and
        /// then filled by CopyTo. Because CopyTo calls SubmitChanges, the order changes and queued
        /// deletes are written during those calls, before the final submit. Throws
        /// KeyNotFoundException for an unknown Id.
        /// </summary>
        public void Put(IOrder order)
        {
            var item = DataWriterContext.Orders.Where(i => i.Id == order.Id).FirstOrDefault();

            if (item == null)
                throw new System.Collections.Generic.KeyNotFoundException("Order: " + order.Id);

            CopyTo(order, item);

            var items = DataWriterContext.OrderItems.Where(i => i.OrderId == item.Id).ToList();

            var compare = items.Compare(order.OrderItems, (stored, incoming) => stored.Id == incoming.Id, (stored, incoming) => CopyTo(incoming, item, (OrderItem)stored));

            foreach (var deleted in compare.Deleted)
            {
                DataWriterContext.OrderItems.DeleteOnSubmit((OrderItem)deleted);
            }

            foreach (var added in compare.Added)
            {
                var orderItem = new OrderItem();
                DataWriterContext.OrderItems.InsertOnSubmit(orderItem);
                CopyTo(added, item, orderItem);
                // Read after CopyTo, whose SubmitChanges has by then inserted the row and set its
                // Id.
                added.Id = orderItem.Id;
            }

            DataWriterContext.SubmitChanges();
        }

        public void Delete(IOrder order)
        {
            if (order != null)
            {
                var item = DataWriterContext.Orders.Where(i => i.Id == order.Id).FirstOrDefault();

                if (item != null)
                {
                    DataWriterContext.Orders.DeleteOnSubmit(item);

                    // The order and its items are queued together and written in one submit. The
                    // items' custom fields and variations are not queried here.
                    DataWriterContext.OrderItems.DeleteAllOnSubmit(DataWriterContext.OrderItems.Where(i => i.OrderId == item.Id));
                    DataWriterContext.SubmitChanges();
                }
            }
        }

        /// <summary>
        /// Copies one item's values onto the entity and replaces its custom fields and variations
        /// wholesale. Existing rows for the item are deleted, each incoming entry becomes a new
        /// row, and its generated Id is copied back. Example: stored fields {Color, Size} and
        /// incoming {Color}: both stored rows are deleted and a new Color row is inserted with a
        /// new Id. The submit after the field deletes also writes the item's own values, even when
        /// no fields come in.
        /// </summary>
        private void CopyTo(IOrderItem data, Order order, OrderItem orderItem)
        {
            orderItem.Discount = data.Discount;
            orderItem.Order = order;
            orderItem.ProductId = data.ProductId;
            orderItem.ProductName = data.ProductName;
            orderItem.Quantity = data.Quantity;

            orderItem.SaleItemId = data.SaleItemId;
            orderItem.SKU = data.SKU;

            orderItem.SubTotal = data.SubTotal;
            orderItem.TaxCost = data.TaxCost;
            orderItem.Total = data.Total;
            orderItem.UnitPrice = data.UnitPrice;

            var customFields = DataWriterContext.OrderItemCustomFields.Where(i => i.OrderItemId == orderItem.Id);
            DataWriterContext.OrderItemCustomFields.DeleteAllOnSubmit(customFields);
            DataWriterContext.SubmitChanges();
            foreach (var field in data.OrderItemCustomFields)
            {
                var entity = new OrderItemCustomField();

                entity.Name = field.Name;
                entity.OrderItem = orderItem;
                entity.Value = field.Value;

                DataWriterContext.OrderItemCustomFields.InsertOnSubmit(entity);
                DataWriterContext.SubmitChanges();

                field.Id = entity.Id;
            }

            var variations = DataWriterContext.OrderItemVariations.Where(i => i.OrderItemId == orderItem.Id);
            // Variation deletes are only queued here. They are written by the first submit in the
            // loop below, or by a later submit on the context when the item has no variations.
            DataWriterContext.OrderItemVariations.DeleteAllOnSubmit(variations);
            foreach (var variation in data.OrderItemVariations)
            {
                var entity = new OrderItemVariation();

                entity.Name = variation.Name;
                entity.OrderItem = orderItem;
                entity.Value = variation.Value;

                DataWriterContext.OrderItemVariations.InsertOnSubmit(entity);
                DataWriterContext.SubmitChanges();

                variation.Id = entity.Id;
            }
        }
        /// <summary>
        /// Copies the order's scalar fields onto the row without submitting, leaving Id and items
        /// alone. order.Customer must not be null, Cart may be null, and OrderStatus is stored as
        /// its int value.
        /// </summary>
        private void CopyTo(IOrder order, Order item)
        {

            item.Address1 = order.Address1;
            item.Address2 = order.Address2;
            item.CartId = order.Cart == null ? default(int?) : order.Cart.Id;
            item.City = order.City;
            item.Country = order.Country;
            item.Coupon = order.Coupon;
            item.CustomerId = order.Customer.Id;
            item.Discount = order.Discount;
            item.FirstName = order.FirstName;
            item.InsuredAmount = order.InsuredAmount;
            item.InvoiceAddress1 = order.InvoiceAddress1;
            item.InvoiceAddress2 = order.InvoiceAddress2;
            item.InvoiceCity = order.InvoiceCity;
            item.InvoiceCountry = order.InvoiceCountry;
            item.InvoiceFirstName = order.InvoiceFirstName;
            item.InvoiceLastName = order.InvoiceLastName;
            item.InvoicePhone = order.InvoicePhone;
            item.InvoicePostcode = order.InvoicePostcode;
            item.InvoiceState = order.InvoiceState;
            item.IsCompleted = order.IsCompleted;
            item.LastName = order.LastName;
            item.OrderDate = order.OrderDate;
            item.OrderStatus = (int)order.OrderStatus;
            item.PaymentMethodCost = order.PaymentMethodCost;
            item.PaymentName = order.PaymentName;
            item.Phone = order.Phone;
            item.Postcode = order.Postcode;
            item.Remark = order.Remark;
            item.ShippingCost = order.ShippingCost;
            item.ShippingId = order.ShippingId;
            item.ShippingTrackingCode = order.ShippingTrackingCode;
            item.State = order.State;
            item.SubTotal = order.SubTotal;
            item.Total = order.Total;
            item.TotalDiscount = order.TotalDiscount;
            item.TotalTaxCost = order.TotalTaxCost;
            item.TotalWeight = order.TotalWeight;
        }

        #endregion

        #region Addresses

        /// <summary>
        /// Implemented explicitly, so it is reachable only through an IAddressRepository reference.
        /// </summary>
        IQueryable<IAddress> IAddressRepository.Addresses
        {
            get { return DataReaderContext.Addresses; }
        }

        /// <summary>
        /// Inserts an address owned by customerId and writes the generated Id back. A null Country
        /// stores a null CountryCode.
        /// </summary>
        public void Post(int customerId, IAddress address)
        {
            var data = new Address();
            data.CustomerId = customerId;
            data.Address1 = address.Address1;
            data.Address2 = address.Address2;
            data.City = address.City;
            data.CountryCode = address.Country == null ? null : address.Country.CountryCode;
            data.FirstName = address.FirstName;
            data.LastName = address.LastName;
            data.Phone = address.Phone;
            data.Postcode = address.Postcode;
            data.State = address.State;
            DataWriterContext.Addresses.InsertOnSubmit(data);
            DataWriterContext.SubmitChanges();
            address.Id = data.Id;
        }

        /// <summary>
        /// Finds the address by its own Id and sets its owner to customerId, so an address can move
        /// between customers. Throws KeyNotFoundException for an unknown Id.
        /// </summary>
        public void Put(int customerId, IAddress address)
        {
            var data = DataWriterContext.Addresses.Where(i => i.Id == address.Id).FirstOrDefault();

            if (data == null)
                throw new System.Collections.Generic.KeyNotFoundException("Address:" + address.Id);
            data.CustomerId = customerId;
            data.Address1 = address.Address1;
            data.Address2 = address.Address2;
            data.City = address.City;
            data.CountryCode = address.Country == null ? null : address.Country.CountryCode;
            data.FirstName = address.FirstName;
            data.LastName = address.LastName;
            data.Phone = address.Phone;
            data.Postcode = address.Postcode;
            data.State = address.State;

            DataWriterContext.SubmitChanges();
        }

        /// <summary>
        /// customerId is not part of the lookup; the row is found by address.Id alone.
        /// </summary>
        public void Delete(int customerId, IAddress address)
        {
            if (address != null)
            {
                var data = DataWriterContext.Addresses.Where(i => i.Id == address.Id).FirstOrDefault();

                if (data != null)
                {
                    DataWriterContext.Addresses.DeleteOnSubmit(data);
                    DataWriterContext.SubmitChanges();
                }
            }
        }

        #endregion

        #region ProductReviews

        public IQueryable<IProductReview> ProductReviews
        {
            get { return DataReaderContext.ProductReviews; }
        }

        /// <summary>
        /// Order, Product and Customer are required, since their Ids are read without checks. Rate
        /// is stored as its int value, and the generated Id is not copied back.
        /// </summary>
        public void Post(IProductReview productReview)
        {
            var data = new ProductReview()
                           {
                               CreateDate = productReview.CreateDate,
                               IsPublished = productReview.IsPublished,
                               OrderId = productReview.Order.Id,
                               ProductId = productReview.Product.Id,
                               Rate = (int)productReview.Rate,
                               Remark = productReview.Remark,
                               CustomerId = productReview.Customer.Id,


                           };

            DataWriterContext.ProductReviews.InsertOnSubmit(data);
            DataWriterContext.SubmitChanges();
        }

        /// <summary>
        /// Updates the review but keeps the stored CustomerId, which only Post sets.
        /// </summary>
        public void Put(IProductReview productReview)
        {
            var data = DataWriterContext.ProductReviews.Where(i => i.Id == productReview.Id).FirstOrDefault();
            if (data == null)
                throw new System.Collections.Generic.KeyNotFoundException("ProductReview: " + productReview.Id);

            data.CreateDate = productReview.CreateDate;
            data.IsPublished = productReview.IsPublished;
            data.OrderId = productReview.Order.Id;
            data.ProductId = productReview.Product.Id;
            data.Rate = (int)productReview.Rate;
            data.Remark = productReview.Remark;

            DataWriterContext.SubmitChanges();
        }

        public void Delete(IProductReview productReview)
        {
            if (productReview != null)
            {
                var data = DataWriterContext.ProductReviews.Where(i => i.Id == productReview.Id).FirstOrDefault();

                if (data != null)
                {
                    DataWriterContext.ProductReviews.DeleteOnSubmit(data);
                    DataWriterContext.SubmitChanges();
                }
            }
        }
        #endregion

        #region SupportTickets

        public IQueryable<ISupportTicket> SupportTickets
        {
            get { return DataReaderContext.SupportTickets; }
        }

        /// <summary>
        /// Inserts the ticket and submits to get its Id, then inserts each reply linked through the
        /// SupportTicket association. Each reply is submitted on its own so its Id is copied back.
        /// Customer is required, and Status is stored as its int value.
        /// </summary>
        public void Post(ISupportTicket supportTicket)
        {
            var data = new SupportTicket()
                           {
                               Body = supportTicket.Body,
                               CreateDate = supportTicket.CreateDate,
                               Email = supportTicket.Email,
                               Status = (int)supportTicket.Status,
                               Subject = supportTicket.Subject,
                               CustomerId = supportTicket.Customer.Id
                           };
            DataWriterContext.SupportTickets.InsertOnSubmit(data);
            DataWriterContext.SubmitChanges();
            supportTicket.Id = data.Id;
            foreach (var reply in supportTicket.SupportReplies)
            {
                var replyData = new SupportReply
                                    {

                                        Body = reply.Body,
                                        CreateDate = reply.CreateDate,
                                        Email = reply.Email,
                                        IsAdminReply = reply.IsAdminReply,
                                        Subject = reply.Subject,
                                        SupportTicket = data,
                                        UserName = reply.UserName
                                    };
                DataWriterContext.SupportReplies.InsertOnSubmit(replyData);
                DataWriterContext.SubmitChanges();
                reply.Id = replyData.Id;
            }
        }

        /// <summary>
        /// Updates the ticket and reconciles its replies by Id. New replies are inserted and
        /// submitted one at a time, and the first such submit also writes the ticket changes.
        /// Removed replies are queued and written by the final submit, together with anything else
        /// still pending. Throws KeyNotFoundException for an unknown Id.
        /// </summary>
        public void Put(ISupportTicket supportTicket)
        {
            var item = DataWriterContext.SupportTickets.Where(i => i.Id == supportTicket.Id).FirstOrDefault();

            if (item == null)
                throw new System.Collections.Generic.KeyNotFoundException("SupportTicket: " + supportTicket.Id);

            item.Body = supportTicket.Body;
            item.CreateDate = supportTicket.CreateDate;
            item.Email = supportTicket.Email;
            item.Status = (int)supportTicket.Status;
            item.Subject = supportTicket.Subject;
            item.CustomerId = supportTicket.Customer.Id;

            var replies = DataWriterContext.SupportReplies.Where(i => i.SupportTicketId == item.Id).ToList();

            var comparedReplies = replies.Compare(supportTicket.SupportReplies, (stored, incoming) => stored.Id == incoming.Id, (stored, incoming) =>
                                                                                                                {
                                                                                                                    stored.Body = incoming.Body;
                                                                                                                    stored.CreateDate = incoming.CreateDate;
                                                                                                                    stored.Email = incoming.Email;
                                                                                                                    stored.IsAdminReply = incoming.IsAdminReply;
                                                                                                                    stored.Subject = incoming.Subject;
                                                                                                                    stored.UserName = incoming.UserName;
                                                                                                                });

            foreach (var reply in comparedReplies.Added)
            {
                var replyData = new SupportReply
                                    {

                                        Body = reply.Body,
                                        CreateDate = reply.CreateDate,
                                        Email = reply.Email,
                                        IsAdminReply = reply.IsAdminReply,
                                        Subject = reply.Subject,
                                        SupportTicket = item,
                                        UserName = reply.UserName
                                    };

                DataWriterContext.SupportReplies.InsertOnSubmit(replyData);
                DataWriterContext.SubmitChanges();
                reply.Id = replyData.Id;
            }
            foreach (var deleted in comparedReplies.Deleted)
            {
                DataWriterContext.SupportReplies.DeleteOnSubmit((SupportReply)deleted);
            }
            DataWriterContext.SubmitChanges();
        }

        public void Delete(ISupportTicket supportTicket)
        {
            if (supportTicket != null)
            {
                var item = DataWriterContext.SupportTickets.Where(i => i.Id == supportTicket.Id).FirstOrDefault();
                if (item != null)
                {

                    // Replies are queued before the ticket so both are removed in one submit.
                    DataWriterContext.SupportReplies.DeleteAllOnSubmit(DataWriterContext.SupportReplies.Where(i => i.SupportTicketId == item.Id));
                    DataWriterContext.SupportTickets.DeleteOnSubmit(item);
                    DataWriterContext.SubmitChanges();
                }
            }
        }

        #endregion

        #region Shippings

        public IQueryable<IShipping> Shippings
        {
            get { return DataReaderContext.Shippings; }
        }

        /// <summary>
        /// Inserts the shipping method first so its Id can be set directly as ShippingId on each
        /// cost rule. Each rule is then submitted on its own so its Id is written back.
        /// </summary>
        public void Post(IShipping shipping)
        {
            var data = new Shipping { Name = shipping.Name };
            DataWriterContext.Shippings.InsertOnSubmit(data);
            DataWriterContext.SubmitChanges();

            shipping.Id = data.Id;

            foreach (var costRule in shipping.ShippingCostRules)
            {
                var entity = new ShippingCostRule { From = costRule.From, To = costRule.To, ShippingId = data.Id, Cost = costRule.Cost };
                DataWriterContext.ShippingCostRules.InsertOnSubmit(entity);
                DataWriterContext.SubmitChanges();
                costRule.Id = entity.Id;
            }
        }

        /// <summary>
        /// The not-found message names the shipping, not its Id. Cost rules are reconciled by Id:
        /// matched rules take From, To and Cost, and removed rules are deleted and submitted
        /// together with the name change. New rules are then inserted one by one, with their Ids
        /// copied back.
        /// </summary>
        public void Put(IShipping shipping)
        {
            var item = DataWriterContext.Shippings.Where(i => i.Id == shipping.Id).FirstOrDefault();

            if (item == null)
                throw new System.Collections.Generic.KeyNotFoundException(string.Format("Shipping [{0}] has not been found.", shipping.Name));

            item.Name = shipping.Name;

            var items = DataWriterContext.ShippingCostRules.Where(i => i.ShippingId == item.Id);

            var compare = items.Compare(shipping.ShippingCostRules, (stored, incoming) => stored.Id == incoming.Id, (stored, incoming) =>
                                                                                                {
                                                                                                    stored.From = incoming.From;
                                                                                                    stored.To = incoming.To;
                                                                                                    stored.Cost = incoming.Cost;
                                                                                                });
            foreach (var deleted in compare.Deleted)
            {
                DataWriterContext.ShippingCostRules.DeleteOnSubmit((ShippingCostRule)deleted);
            }
            DataWriterContext.SubmitChanges();
            foreach (var costRule in compare.Added)
            {
                var cost = new ShippingCostRule { From = costRule.From, To = costRule.To, ShippingId = item.Id, Cost = costRule.Cost };
                DataWriterContext.ShippingCostRules.InsertOnSubmit(cost);
                DataWriterContext.SubmitChanges();

                costRule.Id = cost.Id;
            }
        }

        public void Delete(IShipping shipping)
        {
            if (shipping != null)
            {
                var item = DataWriterContext.Shippings.Where(i => i.Id == shipping.Id).FirstOrDefault();
                if (item != null)
                {
                    // Cost rules are queued before the shipping method so both are removed in one
                    // submit.
                    DataWriterContext.ShippingCostRules.DeleteAllOnSubmit(DataWriterContext.ShippingCostRules.Where(i => i.ShippingId == item.Id));
                    DataWriterContext.Shippings.DeleteOnSubmit(item);
                    DataWriterContext.SubmitChanges();
                }
            }
        }
        #endregion

        #region Products

        public IQueryable<IProduct> Products
        {
            get { return DataReaderContext.Products; }
        }

        /// <summary>
        /// Builds the whole product graph on one unsaved Product. Custom fields, sale items with
        /// their variations, images and category links all hang off it through associations, so
        /// their foreign keys are filled in at insert. Brand and ProductType are set through the
        /// entity's IProduct interface. A null product throws NoNullAllowedException, and every
        /// collection on it must be non-null.
        /// </summary>
        public void Post(IProduct product)
        {
            if (product == null)
            {
                throw new System.Data.NoNullAllowedException("Post(IProduct product)");
            }
            var data = new Product();
            ((IProduct)data).Brand = product.Brand;
            data.Description = product.Description;
            data.Name = product.Name;
            ((IProduct)data).ProductType = product.ProductType;
            data.PackageSize = product.PackageSize;
            data.Summary = product.Summary;
            data.Weight = product.Weight;
            data.TaxId = product.Tax == null ? default(int?) : product.Tax.Id;

            DataWriterContext.Products.InsertOnSubmit(data);

            foreach (var customField in product.ProductCustomFields)
            {
                var entity = new ProductCustomField()
                                 {
                                     CustomFieldId = customField.CustomField.Id,
                                     DateTimeValue = customField.DateTimeValue,
                                     NumberValue = customField.NumberValue,
                                     Product = data,
                                     Value = customField.Value
                                 };

                DataWriterContext.ProductCustomFields.InsertOnSubmit(entity);
            }

            foreach (var saleItem in product.SaleItems)
            {
                var si = new SaleItem()
                             {
                                 DeliveryDays = saleItem.DeliveryDays,
                                 Product = data,
                                 PurchasePrice = saleItem.PurchasePrice,
                                 RetailPrice = saleItem.RetailPrice,
                                 SKU = saleItem.SKU,
                                 Stock = saleItem.Stock
                             };

                DataWriterContext.SaleItems.InsertOnSubmit(si);

                foreach (var variation in saleItem.ProductVariations)
                {
                    var pv = new ProductVariation()
                                {
                                    DateTimeValue = variation.DateTimeValue,
                                    NumberValue = variation.NumberValue,
                                    SaleItem = si,
                                    Value = variation.Value,
                                    VariationId = variation.Variation.Id
                                };

                    DataWriterContext.ProductVariations.InsertOnSubmit(pv);
                    // Submits once per variation. The first such submit writes the product and
                    // everything queued before it; a product with no variations is written only by
                    // the final submit.
                    DataWriterContext.SubmitChanges();
                }
            }

            foreach (var productImage in product.ProductImages)
            {
                var img = new ProductImage
                              {
                                  Name = productImage.Name,
                                  CoverImage = productImage.CoverImage,
                                  Product = data
                              };
                DataWriterContext.ProductImages.InsertOnSubmit(img);
            }

            foreach (var category in product.Categories)
            {
                // Category links take the category's Id but reach the product through the
                // association.
                var cp = new CategoryProduct()
                             {
                                 CategoryId = category.Id,
                                 Product = data
                             };

                DataWriterContext.CategoryProducts.InsertOnSubmit(cp);
            }
            DataWriterContext.SubmitChanges();
            // Copied after the final submit, when the product's key has been assigned.
            product.Id = data.Id;
        }

        /// <summary>
        /// Updates the product and reconciles four collections against the stored rows, writing
        /// everything in the single submit at the end. A null Brand or Tax clears that key. Throws
        /// KeyNotFoundException for an unknown Id.
        /// </summary>
        public void Put(IProduct product)
        {
            var item = DataWriterContext.Products.Where(i => i.Id == product.Id).FirstOrDefault();

            if (item == null)
                throw new System.Collections.Generic.KeyNotFoundException("Product:" + product.Id.ToString());

            if(product.Brand!=null)item.BrandId = product.Brand.Id;else item.BrandId=default(int?);
            item.Description = product.Description;
            item.Name = product.Name;
            ((IProduct)item).ProductType = product.ProductType;
            item.PackageSize = product.PackageSize;
            item.Summary = product.Summary;
            item.Weight = product.Weight;
            item.TaxId = product.Tax == null ? default(int?) : product.Tax.Id;

            var customFields = DataWriterContext.ProductCustomFields.Where(i => i.ProductId == item.Id).ToList();

            // Custom fields: matched rows take the incoming CustomField and values, new ones are
            // linked to this product, and removed ones are deleted.
            var compareCustomFields = customFields.Compare(product.ProductCustomFields, (stored, incoming) => stored.Id == incoming.Id, (stored, incoming) =>
                                                                                                               {
                                                                                                                   stored.CustomField = incoming.CustomField;
                                                                                                                   stored.DateTimeValue = incoming.DateTimeValue;
                                                                                                                   stored.NumberValue = incoming.NumberValue;
                                                                                                                   stored.Value = incoming.Value;
                                                                                                               });

            foreach (var customField in compareCustomFields.Added)
            {
                var pcf = new ProductCustomField()
                              {
                                  CustomFieldId = customField.CustomField.Id,
                                  DateTimeValue = customField.DateTimeValue,
                                  NumberValue = customField.NumberValue,
                                  Product = item,
                                  Value = customField.Value,
                              };

                DataWriterContext.ProductCustomFields.InsertOnSubmit(pcf);
            }
            foreach (var customField in compareCustomFields.Deleted)
            {
                DataWriterContext.ProductCustomFields.DeleteOnSubmit(customField as ProductCustomField);
            }

            var saleItems = DataWriterContext.SaleItems.Where(i => i.ProductId == item.Id).ToList();

            // Sale items: a matched item takes the incoming prices, SKU, stock and delivery days,
            // and its variations are reconciled inside this update step in the same way. New
            // variations for an existing sale item take its Id directly, because that row already
            // exists.
            var comparedSaleItems = saleItems.Compare(product.SaleItems, (stored, incoming) => stored.Id == incoming.Id, (stored, incoming) =>
                                                                                                         {
                                                                                                             stored.DeliveryDays = incoming.DeliveryDays;
                                                                                                             stored.PurchasePrice = incoming.PurchasePrice;
                                                                                                             stored.RetailPrice = incoming.RetailPrice;
                                                                                                             stored.SKU = incoming.SKU;
                                                                                                             stored.Stock = incoming.Stock;
                                                                                                             var compareProductVariations = stored.ProductVariations.Compare(incoming.ProductVariations, (storedVariation, incomingVariation) => storedVariation.Id == incomingVariation.Id, (storedVariation, incomingVariation) =>
                                                                                                                                                                                                                              {
                                                                                                                                                                                                                                  storedVariation.DateTimeValue = incomingVariation.DateTimeValue;
                                                                                                                                                                                                                                  storedVariation.NumberValue = incomingVariation.NumberValue;
                                                                                                                                                                                                                                  storedVariation.Value = incomingVariation.Value;
                                                                                                                                                                                                                                  storedVariation.Variation = incomingVariation.Variation;
                                                                                                                                                                                                                              });

                                                                                                             foreach (var variation in compareProductVariations.Added)
                                                                                                             {
                                                                                                                 var pv = new ProductVariation()
                                                                                                                              {
                                                                                                                                  DateTimeValue = variation.DateTimeValue,
                                                                                                                                  NumberValue = variation.NumberValue,
                                                                                                                                  Value = variation.Value,
                                                                                                                                  VariationId = variation.Variation.Id,
                                                                                                                                  SaleItemId = stored.Id
                                                                                                                              };

                                                                                                                 DataWriterContext.ProductVariations.InsertOnSubmit(pv);
                                                                                                             }
                                                                                                             foreach (var variation in compareProductVariations.Deleted)
                                                                                                             {
                                                                                                                 DataWriterContext.ProductVariations.DeleteOnSubmit(variation as ProductVariation);
                                                                                                             }
                                                                                                         });

            // New sale items and their variations are linked through associations, so their keys
            // are filled in by the final submit.
            foreach (var saleItem in comparedSaleItems.Added)
            {
                var si = new SaleItem()
                             {
                                 DeliveryDays = saleItem.DeliveryDays,
                                 Product = item,
                                 PurchasePrice = saleItem.PurchasePrice,
                                 RetailPrice = saleItem.RetailPrice,
                                 SKU = saleItem.SKU,
                                 Stock = saleItem.Stock
                             };

                DataWriterContext.SaleItems.InsertOnSubmit(si);

                foreach (var variation in saleItem.ProductVariations)
                {
                    var pv = new ProductVariation()
                                {
                                    DateTimeValue = variation.DateTimeValue,
                                    NumberValue = variation.NumberValue,
                                    SaleItem = si,
                                    Value = variation.Value,
                                    VariationId = variation.Variation.Id
                                };

                    DataWriterContext.ProductVariations.InsertOnSubmit(pv);
                }
            }
            // A removed sale item's variations are queued before it, so both go in the same
            // submit.
            foreach (var deleted in comparedSaleItems.Deleted)
            {
                var si = (SaleItem)deleted;
                DataWriterContext.ProductVariations.DeleteAllOnSubmit(si.ProductVariations);
                DataWriterContext.SaleItems.DeleteOnSubmit(si);
            }

            // Images are compared against the product's own ProductImages, read through the
            // IProduct interface. Matched images take the new name and cover flag.
            var compareProductImages = (item as IProduct).ProductImages.Compare(product.ProductImages, (stored, incoming) => stored.Id == incoming.Id, (stored, incoming) =>
                                                                                                                                    {
                                                                                                                                        stored.Name = incoming.Name;
                                                                                                                                        stored.CoverImage = incoming.CoverImage;
                                                                                                                                    });
            foreach (var productImage in compareProductImages.Deleted)
            {
                DataWriterContext.ProductImages.DeleteOnSubmit((ProductImage)productImage);
            }
            foreach (var productImage in compareProductImages.Added)
            {
                var img = new ProductImage
                              {
                                  Name = productImage.Name,
                                  CoverImage = productImage.CoverImage,
                                  Product = item
                              };
                DataWriterContext.ProductImages.InsertOnSubmit(img);
            }

            // Category links are compared as plain Ids. Example: stored {4, 7} and incoming {7,
            // 9}: every link to 4 is deleted, a link to 9 is inserted, and 7 is kept.
            var existingCategories = (from p in DataWriterContext.CategoryProducts
                                      where p.ProductId == product.Id
                                      select p.CategoryId);



            var compareCategories = existingCategories.Compare(product.Categories.Select(i => i.Id), (storedId, incomingId) => storedId == incomingId);
            foreach (var categoryId in compareCategories.Deleted)
            {
                // Deletes every link row for the pair, so duplicate links to a removed category
                // all go.
                var cps = (from m in DataWriterContext.CategoryProducts
                           where m.CategoryId == categoryId
                                 && m.ProductId == product.Id
                           select m);

                DataWriterContext.CategoryProducts.DeleteAllOnSubmit(cps);
            }

            foreach (var categoryId in compareCategories.Added)
            {
                var cp = new CategoryProduct
                {
                    CategoryId = categoryId,
                    ProductId = product.Id
                };
                DataWriterContext.CategoryProducts.InsertOnSubmit(cp);
            }

            DataWriterContext.SubmitChanges();
        }

        /// <summary>
        /// Deletes only the product row. Custom fields, sale items, images and category links are
        /// not queued here.
        /// </summary>
        public void Delete(IProduct product)
        {
            if (product != null)
            {
                var item = DataWriterContext.Products.Where(i => i.Id == product.Id).FirstOrDefault();
                if (item != null)
                {
                    DataWriterContext.Products.DeleteOnSubmit(item);
                    DataWriterContext.SubmitChanges();
                }
            }
        }

        #endregion

        #region ProductQuestions
        public IQueryable<IProductQuestion> ProductQuestions
        {
            get { return DataReaderContext.ProductQuestions; }
        }

        /// <summary>
        /// Product is required, since its Id is read without a check. The generated Id is not
        /// copied back.
        /// </summary>
        public void Post(IProductQuestion productQuestion)
        {
            var data = new ProductQuestion()
                           {
                               Answer = productQuestion.Answer,
                               AnswerDate = productQuestion.AnswerDate,
                               AnsweredBy = productQuestion.AnsweredBy,
                               ProductId = productQuestion.Product.Id,
                               Question = productQuestion.Question,
                               QuestionBy = productQuestion.QuestionBy,
                               QuestionDate = productQuestion.QuestionDate,
                               QuestionEmail = productQuestion.QuestionEmail
                           };
            DataWriterContext.ProductQuestions.InsertOnSubmit(data);
            DataWriterContext.SubmitChanges();
        }

        /// <summary>
        /// Overwrites question and answer fields alike, so an answer can be added or cleared
        /// through Put. Throws KeyNotFoundException for an unknown Id.
        /// </summary>
        public void Put(IProductQuestion productQuestion)
        {
            var data = DataWriterContext.ProductQuestions.Where(i => i.Id == productQuestion.Id).FirstOrDefault();

            if (data == null)
                throw new System.Collections.Generic.KeyNotFoundException("ProductQuestion: " + productQuestion.Id);

            data.Answer = productQuestion.Answer;
            data.AnswerDate = productQuestion.AnswerDate;
            data.AnsweredBy = productQuestion.AnsweredBy;
            data.ProductId = productQuestion.Product.Id;
            data.Question = productQuestion.Question;
            data.QuestionBy = productQuestion.QuestionBy;
            data.QuestionDate = productQuestion.QuestionDate;
            data.QuestionEmail = productQuestion.QuestionEmail;

            DataWriterContext.SubmitChanges();
        }

        public void Delete(IProductQuestion productQuestion)
        {
            if (productQuestion != null)
            {
                var data = DataWriterContext.ProductQuestions.Where(i => i.Id == productQuestion.Id).FirstOrDefault();

                if (data != null)
                {
                    DataWriterContext.ProductQuestions.DeleteOnSubmit(data);
                    DataWriterContext.SubmitChanges();
                }
            }
        }

        #endregion

        #region Countries
        public IQueryable<ICountry> Countries
        {
            get { return DataReaderContext.Countries; }
        }

        /// <summary>
        /// Countries are keyed by CountryCode, which the caller supplies; it is not generated.
        /// </summary>
        public void Post(ICountry country)
        {
            var data = new Country()
                           {
                               CountryCode = country.CountryCode,
                               CountryName = country.CountryName
                           };
            DataWriterContext.Countries.InsertOnSubmit(data);
            DataWriterContext.SubmitChanges();
        }

        public void Put(ICountry country)
        {
            // The lookup and the write use the same CountryCode, so Put can only rename a country.
            // A new code would not match any row and would throw KeyNotFoundException.
            var data = DataWriterContext.Countries.Where(i => i.CountryCode == country.CountryCode).FirstOrDefault();

            if (data == null)
                throw new System.Collections.Generic.KeyNotFoundException("Country:" + country.CountryCode);

            data.CountryCode = country.CountryCode;
            data.CountryName = country.CountryName;
            DataWriterContext.SubmitChanges();
        }

        public void Delete(ICountry country)
        {
            if (country != null)
            {
                var data = DataWriterContext.Countries.Where(i => i.CountryCode == country.CountryCode).FirstOrDefault();

                if (data != null)
                {
                    DataWriterContext.Countries.DeleteOnSubmit(data);
                    DataWriterContext.SubmitChanges();
                }
            }
        }
        #endregion

        #region Categories
        public IQueryable<ICategory> Categories
        {
            // OfType<ICategory> turns the table of Category entities into a query typed by the
            // interface.
            get { return DataReaderContext.Categories.OfType<ICategory>(); }
        }

        /// <summary>
        /// A null Parent stores a null ParentId, which makes a top-level category. The generated Id
        /// is not copied back.
        /// </summary>
        public void Post(ICategory category)
        {
            var data = new Category();
            data.Name = category.Name;
            if (category.Parent != null) data.ParentId = category.Parent.Id;else data.ParentId=default(int?);
            data.Photo = category.Photo;
            data.Description = category.Description;
            DataWriterContext.Categories.InsertOnSubmit(data);
            DataWriterContext.SubmitChanges();
        }

        /// <summary>
        /// Through Parent, a category can be moved under another parent or up to the top level.
        /// Throws KeyNotFoundException for an unknown Id.
        /// </summary>
        public void Put(ICategory category)
        {
            var item = DataWriterContext.Categories.Where(i => i.Id == category.Id).FirstOrDefault();

            if (item == null)
                throw new System.Collections.Generic.KeyNotFoundException("Category:" + category.Id.ToString());

            item.Name = category.Name;
            item.Photo = category.Photo;
            item.Description = category.Description;
            if (category.Parent != null) item.ParentId = category.Parent.Id;else item.ParentId=default(int?);
            DataWriterContext.SubmitChanges();
        }

        /// <summary>
        /// There is no null check here, unlike the other Delete methods, so category must not be
        /// null. The category and its product links go in one submit. Child categories that point
        /// at it through ParentId are not touched.
        /// </summary>
        public void Delete(ICategory category)
        {
            var item = DataWriterContext.Categories.Where(i => i.Id == category.Id).FirstOrDefault();

            if (item != null)
            {
                DataWriterContext.Categories.DeleteOnSubmit(item);
                var cps = (from p in DataWriterContext.CategoryProducts
                           where p.CategoryId == item.Id
                           select p);

                DataWriterContext.CategoryProducts.DeleteAllOnSubmit(cps);
                DataWriterContext.SubmitChanges();
            }

        }

        /// <summary>
        /// Inserts a link without checking whether the pair is already linked.
        /// </summary>
        public void Include(ICategory category, IProduct product)
        {
            var data = new CategoryProduct()
                           {
                               CategoryId = category.Id,
                               ProductId = product.Id
                           };
            DataWriterContext.CategoryProducts.InsertOnSubmit(data);
            DataWriterContext.SubmitChanges();
        }

        public void Exclude(ICategory category, IProduct product)
        {
            // Matches the link through its Category and Product associations against the passed
            // objects, where the other lookups compare Id columns.
            var data = DataWriterContext.CategoryProducts.Where(i => i.Category == category && i.Product == product).FirstOrDefault();
            if (data != null)
            {
                DataWriterContext.CategoryProducts.DeleteOnSubmit(data);
                DataWriterContext.SubmitChanges();
            }
        }
        #endregion

        #region ProductTypes

        public IQueryable<IProductType> ProductTypes
        {
            get { return DataReaderContext.ProductTypes; }
        }

        /// <summary>
        /// Inserts the product type, its custom fields and variations as ProductAttribute rows, and
        /// their validation rules, all in one submit. CustomFields and Variations must not be null.
        /// The generated Id is not copied back.
        /// </summary>
        public void Post(IProductType productType)
        {
            var data = new ProductType();
            data.Name = productType.Name;
            data.SkuAlias = productType.SkuAlias;
            data.IsEnable = productType.IsEnable;
            data.HasDescription = productType.HasDescription;
            data.HasPackageSize = productType.HasPackageSize;
            data.HasSummary = productType.HasSummary;
            data.HasWeight = productType.HasWeight;
            DataWriterContext.ProductTypes.InsertOnSubmit(data);

            foreach (var customField in productType.CustomFields)
            {
                AddCustomField(data, customField);
            }

            foreach (var variation in productType.Variations)
            {
                AddVariation(data, variation);
            }

            DataWriterContext.SubmitChanges();
        }

        public void Put(IProductType productType)
        {
            var item = DataWriterContext.ProductTypes.Where(i => i.Id == productType.Id).FirstOrDefault();

            if (item == null)
                throw new System.Collections.Generic.KeyNotFoundException("ProductType:" + productType.Id.ToString());

            item.Name = productType.Name;
            item.SkuAlias = productType.SkuAlias;
            item.IsEnable = productType.IsEnable;
            item.HasDescription = productType.HasDescription;
            item.HasPackageSize = productType.HasPackageSize;
            item.HasSummary = productType.HasSummary;
            item.HasWeight = productType.HasWeight;
            // Custom fields and variations share the ProductAttributes table and are told apart by
            // EntityType, so each group is loaded and reconciled separately. Matched rows are
            // updated by UpdateProductAttribute, new ones are added through AddCustomField or
            // AddVariation, and removed ones are deleted.
            var customFields = DataWriterContext.ProductAttributes.Where(i => i.ProductTypeId == item.Id && i.EntityType == (int)ProductAttributeEntityType.CustomField).ToList();

            var comparedCustomFields = customFields.Compare(productType.CustomFields, (stored, incoming) => stored.Id == incoming.Id, UpdateProductAttribute);

            foreach (var customField in comparedCustomFields.Added)
            {
                AddCustomField(item, customField);
            }
            foreach (var customField in comparedCustomFields.Deleted)
            {
                DataWriterContext.ProductAttributes.DeleteOnSubmit(customField as ProductAttribute);
            }

            var variations = DataWriterContext.ProductAttributes.Where(i => i.ProductTypeId == item.Id && i.EntityType == (int)ProductAttributeEntityType.Variation).ToList();

            var comparedVariations = variations.Compare(productType.Variations, (stored, incoming) => stored.Id == incoming.Id, UpdateProductAttribute);

            foreach (var variation in comparedVariations.Added)
            {
                AddVariation(item, variation);
            }
            foreach (var variation in comparedVariations.Deleted)
            {
                DataWriterContext.ProductAttributes.DeleteOnSubmit(variation as ProductAttribute);
            }

            DataWriterContext.SubmitChanges();
        }

        /// <summary>
        /// Deletes only the product type row. Its attributes and validation rules are not queued
        /// here.
        /// </summary>
        public void Delete(IProductType productType)
        {
            if (productType != null)
            {
                var data = DataWriterContext.ProductTypes.Where(i => i.Id == productType.Id).FirstOrDefault();
                if (data != null)
                {
                    DataWriterContext.ProductTypes.DeleteOnSubmit(data);
                    DataWriterContext.SubmitChanges();
                }
            }
        }

        /// <summary>
        /// Queues one ProductAttribute row marked as a variation, plus one ValidationRule per rule,
        /// linked through associations so keys are filled in at submit; nothing is submitted here.
        /// Selections are joined with Environment.NewLine, so {S, M, L} is stored as three lines.
        /// Rule parameters are stored as JSON from the shared serializer, and the web control and
        /// validator are stored by Name.
        /// </summary>
        private void AddVariation(ProductType productType, IVariation variation)
        {
            var pa = new ProductAttribute()
                         {
                             DataFormat = (int)variation.DataFormat,
                             DefaultValues = variation.DefaultValues,
                             EntityType = (int)ProductAttributeEntityType.Variation,
                             Name = variation.Name,
                             ProductType = productType,
                             Selections = string.Join(Environment.NewLine, variation.Selections.ToArray()),
                             Sequence = variation.Sequence,
                             WebControlName = variation.WebControl.Name
                         };

            DataWriterContext.ProductAttributes.InsertOnSubmit(pa);

            foreach (var rule in variation.ValidationRules)
            {
                var validationRule = new ValidationRule()
                             {
                                 ErrorMessage = rule.ErrorMessage,
                                 Parameters = serializer.Serialize(rule.Parameters),
                                 ProductAttribute = pa,
                                 ValidatorName = rule.Validator.Name
                             };
                DataWriterContext.ValidationRules.InsertOnSubmit(validationRule);
            }
        }

        /// <summary>
        /// Same as AddVariation, except that EntityType marks the row as a custom field.
        /// </summary>
        private void AddCustomField(ProductType productType, ICustomField customField)
        {
            var pa = new ProductAttribute()
                         {
                             DataFormat = (int)customField.DataFormat,
                             DefaultValues = customField.DefaultValues,
                             EntityType = (int)ProductAttributeEntityType.CustomField,
                             Name = customField.Name,
                             ProductType = productType,
                             Selections = string.Join(Environment.NewLine, customField.Selections.ToArray()),
                             Sequence = customField.Sequence,
                             WebControlName = customField.WebControl.Name
                         };

            DataWriterContext.ProductAttributes.InsertOnSubmit(pa);
            foreach (var rule in customField.ValidationRules)
            {
                var validationRule = new ValidationRule()
                             {
                                 ErrorMessage = rule.ErrorMessage,
                                 Parameters = serializer.Serialize(rule.Parameters),
                                 ProductAttribute = pa,
                                 ValidatorName = rule.Validator.Name
                             };
                DataWriterContext.ValidationRules.InsertOnSubmit(validationRule);
            }
        }

        /// <summary>
        /// Shared by AddVariation, AddCustomField and UpdateProductAttribute to turn rule
        /// parameters into JSON text.
        /// </summary>
        private JavaScriptSerializer serializer = new JavaScriptSerializer();

        /// <summary>
        /// Serves as the Compare update step in Put(IProductType). It copies the attribute's
        /// settings through the IProductAttribute interface and reconciles its validation rules by
        /// Id. Added rules store serialized JSON parameters and the validator's Name, while matched
        /// rules receive Parameters and Validator as objects through the interface.
        /// </summary>
        private void UpdateProductAttribute(IProductAttribute dataRow, IProductAttribute entity)
        {
            dataRow.DataFormat = entity.DataFormat;
            dataRow.DefaultValues = entity.DefaultValues;
            dataRow.Name = entity.Name;
            dataRow.Selections = entity.Selections;
            dataRow.Sequence = entity.Sequence;
            dataRow.WebControl = entity.WebControl;
            var ruleCompare = dataRow.ValidationRules.Compare(entity.ValidationRules, (stored, incoming) => stored.Id == incoming.Id, (stored, incoming) =>
                                                                                                                  {
                                                                                                                      stored.ErrorMessage = incoming.ErrorMessage;
                                                                                                                      stored.Parameters = incoming.Parameters;
                                                                                                                      stored.Validator = incoming.Validator;
                                                                                                                  });

            foreach (var added in ruleCompare.Added)
            {
                var rule = new ValidationRule()
                               {
                                   ErrorMessage = added.ErrorMessage,
                                   Parameters = serializer.Serialize(added.Parameters),
                                   ProductAttribute = dataRow as ProductAttribute,
                                   ValidatorName = added.Validator.Name,
                               };
                DataWriterContext.ValidationRules.InsertOnSubmit(rule);
            }
            foreach (var deleted in ruleCompare.Deleted)
            {
                DataWriterContext.ValidationRules.DeleteOnSubmit(deleted as ValidationRule);
            }
        }
        #endregion

        #region Payments
        public IQueryable<IPayment> Payments
        {
            get { return DataReaderContext.Payments; }
        }

        /// <summary>
        /// Inserts a payment method, storing PaymentMode as a short. Payments are keyed by
        /// MethodName, as Put and Delete show.
        /// </summary>
        public void Post(IPayment payment)
        {
            var data = new Payment()
                           {
                               AmountChange = payment.AmountChange,
                               HeadLine = payment.HeadLine,
                               IsEnable = payment.IsEnable,
                               IsRedirect = payment.IsRedirect,
                               MethodName = payment.MethodName,
                               PercentChange = payment.PercentChange,
                               PaymentMode = (short)payment.PaymentMode
                           };
            DataWriterContext.Payments.InsertOnSubmit(data);
            DataWriterContext.SubmitChanges();
        }

        public void Put(IPayment payment)
        {
            // Looked up by MethodName, so the MethodName assignment below writes the same value
            // back. A method cannot be renamed through Put.
            var data = DataWriterContext.Payments.Where(i => i.MethodName == payment.MethodName).FirstOrDefault();

            if (data == null)
                throw new System.Collections.Generic.KeyNotFoundException("Payment: " + payment.MethodName);

            data.AmountChange = payment.AmountChange;
            data.HeadLine = payment.HeadLine;
            data.IsEnable = payment.IsEnable;
            data.IsRedirect = payment.IsRedirect;
            data.MethodName = payment.MethodName;
            data.PercentChange = payment.PercentChange;
            data.PaymentMode = (short)payment.PaymentMode;

            DataWriterContext.SubmitChanges();
        }

        public void Delete(IPayment payment)
        {
            if (payment != null)
            {
                // Found by MethodName. A null argument or an unknown name does nothing.
                var data = DataWriterContext.Payments.Where(i => i.MethodName == payment.MethodName).FirstOrDefault();

                if (data != null)
                {
                    DataWriterContext.Payments.DeleteOnSubmit(data);
                    DataWriterContext.SubmitChanges();
                }
            }
        }
        #endregion
    }
}
