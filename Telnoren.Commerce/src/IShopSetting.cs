/*
 * Shop-wide settings whose string lengths are capped by data annotations, for example a currency
 * ISO code of at most three characters and a thread culture of at most 50.
 */
using System.ComponentModel.DataAnnotations;

namespace Telnoren.Commerce
{
    public interface IShopSetting
    {
        int Id { get; set; }

        decimal PriceIndex { get; set; }

        [StringLength(50)]
        string ThreadCulture { get; set; }

        [StringLength(3)]
        string CurrencyISOCode { get; set; }

        [StringLength(10)]
        string SizeUnit { get; set; }

        [StringLength(10)]
        string WeightUnit { get; set; }

        bool EnableStock { get; set; }

        /// <summary>
        /// The pattern admits only digit strings, so a negative value such as -3 fails validation.
        /// </summary>
        [RegularExpression("^\\d+$")]
        int DefaultDeliveryDays { get; set; }

        IImageSettings ImageSettings { get; set; }
    }
}
