/*
 * Maps a rule row with LINQ to SQL and serves it through IValidationRule, exported for MEF. The
 * Validator and Parameters views are caches over the ValidatorName and Parameters columns: each
 * getter builds its cache on first read, and each setter writes the cache and its column together.
 * Setting either column directly after that read leaves the cache unchanged.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Web.Script.Serialization;
using Telnoren.Commerce.AddIn;

namespace Telnoren.Commerce.Repositories
{
    /// <summary>
    /// Row of dbo.ValidationRule: a check of a product attribute's value by the IValidator named
    /// ValidatorName, with its parameters stored as JSON.
    /// </summary>
    [Table(Name = "dbo.ValidationRule")]
    [Export(typeof(IValidationRule))]
    public class ValidationRule : IValidationRule
    {
        private EntityRef<ProductAttribute> _ProductAttribute;

        private IValidator _Validator;

        private List<ValidatorParameter> _Parameters;

        [Column(DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true, AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int ProductAttributeId { get; set; }

        [Column(DbType = "NVarChar(255) NOT NULL", CanBeNull = false)]
        public string ValidatorName { get; set; }

        /// <summary>
        /// The parameters as JSON (a list of ValidatorParameter).
        /// </summary>
        [Column(DbType = "NVarChar(MAX)")]
        public string Parameters { get; set; }

        [Column(DbType = "NVarChar(500)")]
        public string ErrorMessage { get; set; }

        [Association(Name = "ProductAttribute_ValidationRule", Storage = "_ProductAttribute", ThisKey = "ProductAttributeId", OtherKey = "Id", IsForeignKey = true)]
        public ProductAttribute ProductAttribute
        {
            get { return _ProductAttribute.Entity; }
            set
            {
                _ProductAttribute.Entity = value;
                // A null attribute sets ProductAttributeId to 0, because the column is NOT NULL.
                ProductAttributeId = value == null ? default(int) : value.Id;
            }
        }

        /// <summary>
        /// The installed IValidator of ValidatorName, found like ProductAttribute.WebControl.
        /// </summary>
        IValidator IValidationRule.Validator
        {
            get
            {
                // If no installed validator has this name, the cache stays null and the lookup
                // runs again on every read.
                if (_Validator == null)
                {
                    // Makes an instance of every registered IValidator and keeps the first whose
                    // Name equals ValidatorName, so a duplicate name resolves to whichever comes
                    // first.
                    _Validator = Telnoren.IoC.ObjectContainer.CreateInstances<IValidator>()
                        .Where(i => i.Name == this.ValidatorName).FirstOrDefault();
                }
                return _Validator;
            }
            set
            {
                _Validator = value;
                ValidatorName = value == null ? null : value.Name;
            }
        }

        List<ValidatorParameter> IValidationRule.Parameters
        {
            get
            {
                if (_Parameters == null)
                {
                    // A null or empty column gives an empty list rather than null, so callers can
                    // add parameters straight away.
                    _Parameters = string.IsNullOrEmpty(Parameters)
                        ? new List<ValidatorParameter>()
                        : new JavaScriptSerializer().Deserialize<List<ValidatorParameter>>(Parameters);
                }
                return _Parameters;
            }
            set
            {
                _Parameters = value;
                // Null clears the column, while an empty list is stored as "[]".
                Parameters = value == null ? null : new JavaScriptSerializer().Serialize(value);
            }
        }
    }
}
